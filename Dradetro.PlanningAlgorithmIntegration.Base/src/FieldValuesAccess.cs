/*
 * Gives each algorithm parameter class Get and Set by field index. The index is turned into a
 * field name through the class's EntityType, and the public property of that name is then read or
 * written by reflection. The partial classes only forward to ParameterFieldAccess, passing
 * themselves and their EntityType. An index works only if the entity type has a field there and
 * the class has a public property with the same name.
 */
using System.Reflection;
using Dradetro.FieldValues.Base;

namespace Dradetro.PlanningAlgorithmIntegration.Base
{
    /// <summary>
    /// Field access by index for the parameter sets: each field registered in a class's entity
    /// type is backed by the property of the same name, so reads and writes go through that
    /// property (and its change notification).
    /// </summary>
    internal static class ParameterFieldAccess
    {
        internal static T Get<T>(object parameters, EntityType entityType, int fieldIndex)
        {
            // GetProperty returns null when no public property has the field's name. The lookup is
            // repeated on every call.
            PropertyInfo property = parameters.GetType().GetProperty(entityType.GetField(fieldIndex).Name);
            // The cast only unboxes or converts references, so for value types T must equal the
            // property type: reading an int property as long throws InvalidCastException.
            return (T)property.GetValue(parameters, null);
        }

        internal static void Set<T>(object parameters, EntityType entityType, int fieldIndex, T value)
        {
            PropertyInfo property = parameters.GetType().GetProperty(entityType.GetField(fieldIndex).Name);
            // SetValue goes through the property's setter, so any change notification in it runs.
            // A value of a type the property cannot take throws ArgumentException.
            property.SetValue(parameters, value, null);
        }
    }

    public partial class ACSAlgorithmParameter
    {
        /// <summary>
        /// Every parameter class below exposes the same three members. Get and Set are virtual so a
        /// subclass can replace the reflection path.
        /// </summary>
        public EntityType GetEntityType() { return EntityType; }
        public virtual T Get<T>(int fieldIndex) { return ParameterFieldAccess.Get<T>(this, EntityType, fieldIndex); }
        public virtual void Set<T>(int fieldIndex, T value) { ParameterFieldAccess.Set<T>(this, EntityType, fieldIndex, value); }
    }

    public partial class DriverDutiesBasicAlgorithmParameters
    {
        public EntityType GetEntityType() { return EntityType; }
        public virtual T Get<T>(int fieldIndex) { return ParameterFieldAccess.Get<T>(this, EntityType, fieldIndex); }
        public virtual void Set<T>(int fieldIndex, T value) { ParameterFieldAccess.Set<T>(this, EntityType, fieldIndex, value); }
    }

    public partial class DriverDutiesGenTAlgorithmParameters
    {
        public EntityType GetEntityType() { return EntityType; }
        public virtual T Get<T>(int fieldIndex) { return ParameterFieldAccess.Get<T>(this, EntityType, fieldIndex); }
        public virtual void Set<T>(int fieldIndex, T value) { ParameterFieldAccess.Set<T>(this, EntityType, fieldIndex, value); }
    }

    public partial class DriverDutiesGenTDDTypesParameters
    {
        public EntityType GetEntityType() { return EntityType; }
        public virtual T Get<T>(int fieldIndex) { return ParameterFieldAccess.Get<T>(this, EntityType, fieldIndex); }
        public virtual void Set<T>(int fieldIndex, T value) { ParameterFieldAccess.Set<T>(this, EntityType, fieldIndex, value); }
    }

    public partial class VehicleDutiesBasicAlgorithmParameters
    {
        public EntityType GetEntityType() { return EntityType; }
        public virtual T Get<T>(int fieldIndex) { return ParameterFieldAccess.Get<T>(this, EntityType, fieldIndex); }
        public virtual void Set<T>(int fieldIndex, T value) { ParameterFieldAccess.Set<T>(this, EntityType, fieldIndex, value); }
    }

    public partial class VehicleDutiesMultiAlgorithmParameters
    {
        public EntityType GetEntityType() { return EntityType; }
        public virtual T Get<T>(int fieldIndex) { return ParameterFieldAccess.Get<T>(this, EntityType, fieldIndex); }
        public virtual void Set<T>(int fieldIndex, T value) { ParameterFieldAccess.Set<T>(this, EntityType, fieldIndex, value); }
    }
}
