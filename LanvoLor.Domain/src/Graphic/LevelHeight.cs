/*
 * Domain element that pairs a level id with a height value. Both properties read and write the
 * base element's indexed field storage, and each setter raises a property-change notification
 * named after the property. The field indices are resolved once per type by the static constructor
 * from the entity type's field names.
 */
using System;
using System.Xml.Serialization;
using Microsoft.Practices.EnterpriseLibrary.Validation.Validators;
using Dradetro.FieldValues;
using Dradetro.FieldValues.Base;
using Dradetro.FieldValues.Changes;

namespace LanvoLor.Domain.Graphic
{
    /// <summary>
    /// Represents the domain entity for "Graphic.LevelHeight".
    /// </summary>
    [System.Serializable]
    public class LevelHeight : GLElement
    {
        /// <summary>
        /// Positions of the fields in the entity type's storage, filled by the static constructor
        /// before any instance uses them.
        /// </summary>
        public static int LevelIdFieldIndex;
        public static int ValueFieldIndex;

        /// <summary>
        /// Static field initializers run before the static constructor body, so EntityType is
        /// already assigned when GetIndex is called on it.
        /// </summary>
        public static EntityType EntityType = GL.Model.LevelHeightType;

        [NotNullValidator(MessageTemplate = "0$Domain_LevelHeight_NodeNull")]
        public int LevelId
        {
            get { return Get<int>(LevelIdFieldIndex); }
            set
            {
                Set(LevelIdFieldIndex, value);
                OnPropertyChanged("LevelId");
            }
        }

        [NotNullValidator(MessageTemplate = "0$Domain_LevelHeight_ValueNull")]
        public double Value
        {
            get { return Get<double>(ValueFieldIndex); }
            // Stores the value first, then notifies, so listeners that read Value see the new
            // number.
            set
            {
                Set(ValueFieldIndex, value);
                OnPropertyChanged("Value");
            }
        }

        /// <summary>
        /// Plain auto-property outside the keyed storage, so the base element's field storage does
        /// not track it.
        /// </summary>
        public bool IsCopy { get; set; }

        static LevelHeight()
        {
            LevelIdFieldIndex = EntityType.GetIndex("LevelId");
            ValueFieldIndex = EntityType.GetIndex("Value");
        }

        public LevelHeight(int id)
            : base(GL.Model.LevelHeightType, id)
        {
        }

        public LevelHeight(IDomainWorld world)
            : base(world, GL.Model.LevelHeightType)
        {
        }
    }
}
