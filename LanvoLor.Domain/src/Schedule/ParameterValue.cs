/*
 * Model entity that links a Config Parameter to a numeric Value, with an Index and a Procedure
 * string. Values are stored in indexed entity fields that the static constructor resolves by name
 * from the ParameterValue model type. Each setter writes through Set and raises a change
 * notification named after the property.
 */
using System;
using Dradetro.FieldValues.Changes;
using Dradetro.FieldValues.Base;
using LanvoLor.Domain.Config;
using LanvoLor.Domain.Schedule;

namespace LanvoLor.Domain.Schedule
{
    [Serializable]
    public sealed class ParameterValue : GLElement
    {
        public static Int32 ValueFieldIndex;
        public static Int32 IndexFieldIndex;
        public static Int32 ProcedureFieldIndex;
        public static Int32 ParameterFieldIndex;
        /// <summary>
        /// Assigned first in the static constructor, because all four index lookups read from it.
        /// </summary>
        public static EntityType EntityType;

        static ParameterValue()
        {
            EntityType = LanvoLor.Domain.GL.Model.ParameterValueType;
            ValueFieldIndex = EntityType.GetIndex("Value");
            IndexFieldIndex = EntityType.GetIndex("Index");
            ProcedureFieldIndex = EntityType.GetIndex("Procedure");
            ParameterFieldIndex = EntityType.GetIndex("Parameter");
        }

        public ParameterValue(Int32 id)
            : base(LanvoLor.Domain.GL.Model.ParameterValueType, id)
        {
        }

        public ParameterValue(IDomainWorld world)
            : base(world, LanvoLor.Domain.GL.Model.ParameterValueType)
        {
        }

        #region Properties
        /// <summary>
        /// Stored as a nullable double, so a missing value stays null instead of defaulting to 0.
        /// </summary>
        public double? Value
        {
            get { return Get<double?>(ValueFieldIndex); }
            set
            {
                Set(ValueFieldIndex, value);
                OnPropertyChanged("Value");
            }
        }

        /// <summary>
        /// Nullable integer with no range check here, so any value or null is accepted.
        /// </summary>
        public Int32? Index
        {
            get { return Get<Int32?>(IndexFieldIndex); }
            set
            {
                Set(IndexFieldIndex, value);
                OnPropertyChanged("Index");
            }
        }

        public String Procedure
        {
            get { return Get<String>(ProcedureFieldIndex); }
            set
            {
                Set(ProcedureFieldIndex, value);
                OnPropertyChanged("Procedure");
            }
        }

        /// <summary>
        /// Uses the fully qualified Config type name to make clear which Parameter type the field
        /// holds.
        /// </summary>
        public LanvoLor.Domain.Config.Parameter Parameter
        {
            get { return Get<LanvoLor.Domain.Config.Parameter>(ParameterFieldIndex); }
            set
            {
                Set(ParameterFieldIndex, value);
                OnPropertyChanged("Parameter");
            }
        }

        /// <summary>
        /// Plain auto-property outside the entity field table, so it is not handled by Get and Set.
        /// </summary>
        public Boolean IsCopy
        {
            get;
            set;
        }
        #endregion

        #region Methods
        #endregion

    }
}
