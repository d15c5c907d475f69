#region namespaces

using Dradetro.FieldValues.Base;
using Microsoft.Practices.EnterpriseLibrary.Validation.Validators;
using Dradetro.FieldValues.Changes;

#endregion

namespace LanvoLor.Domain.Config
{
    /// <summary>
    /// Represents a parameter enumerator in the domain model of the GL module
    /// </summary>
    public sealed class ParameterEnumerator : GLElement
    {
        #region Constants
        #endregion

        #region Constructors
        /// <summary>
        /// Creates a new elementin a new domain world
        /// </summary>
        public ParameterEnumerator(int id)
            : base(Model.ParameterEnumeratorType, id)
        {
        }
        /// <summary>
        /// Creates a new element in the passed domain world
        /// </summary>
        /// <param name="world">The world that will contain the element created</param>
        public ParameterEnumerator(IDomainWorld world)
            : base(world, Model.ParameterEnumeratorType)
        {
        }
        #endregion

        #region FieldIndexes
        /// <summary>
        /// Gets a value indicating the name of the parameter enumerator
        /// </summary>
        public static readonly int NameFieldIndex;
        /// <summary>
        /// Gets a value indicating the value of the parameter enumerator
        /// </summary>
        public static readonly int ValueFieldIndex;
        /// <summary>
        /// Gets a value indicating if the enumerator value ias the default value
        /// </summary>
        public static readonly int IsDefaultValueFieldIndex;
        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets a value indicating the name of the parameter enumerator
        /// </summary>
        [NotNullValidator(MessageTemplate = "0$Domain_ParameterEnumerator_Name_Empty")]
        [StringLengthValidator(0, 0, Negated = true, MessageTemplate = "1$Domain_ParameterEnumerator_Name_Empty")]
        public string Name
        {
            get { return Get<string>(NameFieldIndex); }
            set { 
                    Set(NameFieldIndex, value);
                    OnPropertyChanged("Name");
                }
        }
        /// <summary>
        /// Gets or sets a value indicating the value of the parameter enumerator
        /// </summary>
        [NotNullValidator(MessageTemplate = "0$Domain_ParameterEnumerator_Value_Empty")]
        public int? Value
        {
            get { return Get<int?>(ValueFieldIndex); }
            set { 
                    Set(ValueFieldIndex, value);
                    OnPropertyChanged("Value");
                }
        }
        /// <summary>
        /// Gets or sets a value indicating if this value is the default value
        /// </summary>
        public bool IsDefaultValue
        {
            get
            {
                // With no parent there is no default to compare against, so an unattached
                // enumerator never reports itself as default.
                if (Parent != null)
                {
                    // Default-ness is derived rather than stored: the value matches when it equals
                    // the parent Parameter's DefaultValue after int-to-double lifting, so two
                    // enumerators with the same Value both report true.
                    return Value == ((Parameter)Parent).DefaultValue;
                }
                else
                {
                    return false;
                }
            }
            set
            {
                // Setting true writes this Value as the parent's default; setting false clears the
                // parent's default when it currently matches this Value, and without a parent only
                // the change notice is raised.
                if (Parent != null)
                {
                    if (value)
                        ((Parameter)Parent).DefaultValue = Value;
                    else if (IsDefaultValue)
                        ((Parameter)Parent).DefaultValue = null;
                }
                OnPropertyChanged("IsDefaultValue");
            }
        }
        public bool IsCopy { get; set; }
        #endregion

        #region IElement Members

        /// <summary>
        /// Gets the value for the field index indicated
        /// </summary>
        /// <typeparam name="T">Value type expected</typeparam>
        /// <param name="fieldIndex">Field index, or a value contained in the
        /// FieldIndexes interface</param>
        /// <returns>Value requested by index as a T instance</returns>
        public override T Get<T>(int fieldIndex)
        {
            // IsDefaultValue is routed through the computed property so field-index readers see
            // the same answer as the property getter.
            if (fieldIndex == IsDefaultValueFieldIndex)
                return (T)(object)IsDefaultValue;

            return base.Get<T>(fieldIndex);
        }

        /// <summary>
        /// Sets the value for the field index given
        /// </summary>
        /// <typeparam name="T">Value type expected</typeparam>
        /// <param name="fieldIndex">Field index, or a value contained in the
        /// FieldIndexes interface</param>
        /// <param name="value">Value to be assigned to the field</param>
        public override void Set<T>(int fieldIndex, T value)
        {
            // The computed setter runs first to update the parent, then the base store still
            // records the raw value; a non-bool value throws on the cast.
            if (fieldIndex == IsDefaultValueFieldIndex)
                IsDefaultValue = (bool)(object)value;

            base.Set<T>(fieldIndex, value);
        }
        #endregion
        #region EntityType
        public static EntityType EntityType;
        /// <summary>
        /// Field indexes are resolved once from the entity type by name, so these names must match
        /// the model's field names exactly.
        /// </summary>
        static ParameterEnumerator()
        {
            EntityType = Model.ParameterEnumeratorType;

            NameFieldIndex = EntityType.GetIndex("Name");
            ValueFieldIndex = EntityType.GetIndex("Value");
            IsDefaultValueFieldIndex = EntityType.GetIndex("IsDefaultValue");
        }
        #endregion
    }
}
