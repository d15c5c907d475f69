/*
 * Represents a capacity value tied to a vehicle type as a GLElement entity. Value and VehicleType
 * live in the field store at indexes that the static constructor resolves once by name from
 * GL.Model.NodeCapacityType. Each setter stores through Set<T> and then raises OnPropertyChanged,
 * so listeners see the new value. VehicleType must be non-null to pass validation. IsCopy is a
 * plain flag outside the store, and instances are built either by id or within a domain world.
 */
using System;
using Dradetro.FieldValues.Base;
using Dradetro.FieldValues.Changes;

using Microsoft.Practices.EnterpriseLibrary.Validation;
using Microsoft.Practices.EnterpriseLibrary.Validation.Validators;

namespace LanvoLor.Domain.Network
{
    [Serializable]
    public class NodeCapacity : GLElement
    {
        public static int ValueFieldIndex;
        public static int VehicleTypeFieldIndex;

        /// <summary>
        /// Initialized before the static constructor body runs, so the index lookups can read it.
        /// </summary>
        public static EntityType EntityType = GL.Model.NodeCapacityType;

        static NodeCapacity()
        {
            ValueFieldIndex = EntityType.GetIndex("Value");
            VehicleTypeFieldIndex = EntityType.GetIndex("VehicleType");
        }

        [NotNullValidator(MessageTemplate = "0$Domain_NodeCapacity_Value_Empty")]
        public int Value
        {
            get
            {
                return Get<int>(ValueFieldIndex);
            }
            set
            {
                Set<int>(ValueFieldIndex, value);
                OnPropertyChanged("Value");
            }
        }

        [NotNullValidator(MessageTemplate = "0$Domain_NodeCapacity_VehicleType_Empty")]
        public VehicleType VehicleType
        {
            get
            {
                return Get<VehicleType>(VehicleTypeFieldIndex);
            }
            set
            {
                Set<VehicleType>(VehicleTypeFieldIndex, value);
                OnPropertyChanged("VehicleType");
            }
        }

        public bool IsCopy { get; set; }
        
        public NodeCapacity(int id)
            : base(GL.Model.NodeCapacityType, id)
        {
        }
        
        public NodeCapacity(IDomainWorld world)
            : base(world, GL.Model.NodeCapacityType)
        {
        }
    }
}
