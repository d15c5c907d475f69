/*
 * Wraps a trip line style entity whose TripId and Value are kept in the base element's indexed
 * field storage. The static constructor looks up each field's index by name from
 * Model.TripLineStyleType once, and the Get and Set calls then use those indexes. Each setter
 * stores the value first and then raises a change notification under the property's name.
 */
using System;
using Dradetro.FieldValues;
using Dradetro.FieldValues.Changes;
using System.Windows;
using Dradetro.FieldValues.Gui;
using Dradetro.FieldValues.Base;
using Microsoft.Practices.EnterpriseLibrary.Validation.Validators;

namespace LanvoLor.Domain.Graphic
{
    [Serializable]
    public class TripLineStyle : GLElement
    {        
        /// <summary>
        /// Set by the static constructor before any instance exists, and used as TripId's slot in
        /// the field storage.
        /// </summary>
        public static int TripIdFieldIndex;
        public static int ValueFieldIndex;
      
        public static EntityType EntityType;
      
      
        [NotNullValidator(MessageTemplate = Model.RESOURCES + "Domain_TripLineStyle_TripNull")]
        public int TripId
        {
            get { return Get<int>(TripIdFieldIndex); }
            set
            {
                Set<int>(TripIdFieldIndex, value);
                OnPropertyChanged("TripId");
            }
        }
    
        public bool Value
        {
            get { return Get<bool>(ValueFieldIndex); }
            set
            {
                Set(ValueFieldIndex, value);
                OnPropertyChanged("Value");
            }
        }
        

        /// <summary>
        /// This is a plain auto-property, so unlike TripId and Value it does not go through Get or
        /// Set.
        /// </summary>
        public bool IsCopy { set; get; }
        
        static TripLineStyle()
        {
            EntityType = Model.TripLineStyleType;
            TripIdFieldIndex = EntityType.GetIndex("TripId");
            ValueFieldIndex = EntityType.GetIndex("Value");
        }

        public TripLineStyle(int id)
            : base(Model.TripLineStyleType, id ) { }

        public TripLineStyle(IDomainWorld world)
            : base(world, Model.TripLineStyleType) { }
    }
}
