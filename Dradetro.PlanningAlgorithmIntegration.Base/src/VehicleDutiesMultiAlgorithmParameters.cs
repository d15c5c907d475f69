/*
 * Holds integer penalty and cost settings and one flag for an algorithm run, starting from fixed
 * defaults in the constructor. A static constructor runs before any instance or static member is
 * used; it registers four of the settings as named fields in a shared EntityType, adds them to a
 * "default" view and caches their indexes. Every property setter raises PropertyChanged. Get and
 * Set accept a dotted field path, walk it to the element that owns the last segment, and read or
 * write that field by the index its entity type reports.
 */
using System.ComponentModel;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Microsoft.Practices.EnterpriseLibrary.Validation.Validators;
using Dradetro.FieldValues;
using Dradetro.PlanningAlgorithmIntegration.Base;
using Dradetro.FieldValues.Base;
using System;

namespace Dradetro.PlanningAlgorithmIntegration.Base
{
    [DataContract(Name = "VehicleDutiesMultiAlgorithmParameters", Namespace = "Dradetro.PlanningAlgorithmIntegration.Base")]
    public partial class VehicleDutiesMultiAlgorithmParameters:AlgorithmParameters, INotifyPropertyChanged, IFieldValues
    {
        #region Fields
        /// <summary>
        /// _maxDepotStop and _maxStop are not set in the constructor, so they start at 0.
        /// </summary>
        private int _waitingTimePenalty, _emptyTravelPenalty, _maxDepotStop, _maxStop, _dutyCost;
        private bool _allowEmptyTripsBetweenTerminus;
        #endregion

        #region Constructor
        /// <summary>
        /// Defaults: both penalties 10, duty cost 1000000 and empty trips allowed; each lies inside
        /// the range its validator declares.
        /// </summary>
        public VehicleDutiesMultiAlgorithmParameters()
        {
            this._waitingTimePenalty = 10;
            this._emptyTravelPenalty = 10;
            this._dutyCost = 1000000;
            this._allowEmptyTripsBetweenTerminus = true;
        }
        #endregion

        #region Field Indexes

        /// <summary>
        /// Filled once by the static constructor, from the position the entity type reports for
        /// each field name.
        /// </summary>
        public static int
            WaitingTimePenaltyFieldIndex,
            EmptyTravelPenaltyFieldIndex,
            DutyCostFieldIndex,
            AllowEmptyTripsBetweenTerminusFieldIndex;

        #endregion

        #region Entity Type
        public static EntityType EntityType;
        /// <summary>
        /// The four AddField calls run before the GetIndex calls, so every name is registered when
        /// its index is looked up.
        /// </summary>
        static VehicleDutiesMultiAlgorithmParameters()
        {
            EntityType = new EntityType();
            EntityType.AddField(new Field("WaitingTimePenalty", "WaitingTimePenalty", FT.Int(), "s-", "WaitingTimePenalty*", "Parameters_WaitingTimePenalty"));
            EntityType.AddField(new Field("EmptyTravelPenalty", "EmptyTravelPenalty", FT.Int(), "s-", "EmptyTravelPenalty*", "Parameters_EmptyTravelPenalty"));
            EntityType.AddField(new Field("DutyCost", "DutyCost", FT.Int(), "s-", "DutyCost*", "Parameters_DutyCost"));
            EntityType.AddField(new Field("AllowEmptyTripsBetweenTerminus", "AllowEmptyTripsBetweenTerminus", FT.Bool(), "s-", "AllowEmptyTripsBetweenTerminus*", "Parameters_AllowEmptyTripsBetweenTerminus"));

            // The view lists the same four field names in the order they were added.
            List<string> viewfields = new List<string>();
            viewfields.Add("WaitingTimePenalty");
            viewfields.Add("EmptyTravelPenalty");
            viewfields.Add("DutyCost");
            viewfields.Add("AllowEmptyTripsBetweenTerminus");
            EntityType.AddView("default", viewfields);
            WaitingTimePenaltyFieldIndex = EntityType.GetIndex("WaitingTimePenalty");
            EmptyTravelPenaltyFieldIndex = EntityType.GetIndex("EmptyTravelPenalty");
            DutyCostFieldIndex = EntityType.GetIndex("DutyCost");
            AllowEmptyTripsBetweenTerminusFieldIndex = EntityType.GetIndex("AllowEmptyTripsBetweenTerminus");
        }
        #endregion

        #region Properties

        /// <summary>
        /// The validator attributes only declare rules and take effect when validation is run on
        /// the object; the setter stores any value. Here the range is 1 to int.MaxValue inclusive,
        /// so 0 fails and 1 passes.
        /// </summary>
        [NotNullValidator(MessageTemplate = "0$Parameters_WaitingTimePenaltyEmptyError")]
        [RangeValidator(1, RangeBoundaryType.Inclusive, int.MaxValue, RangeBoundaryType.Inclusive, MessageTemplate = "1$Parameters_WaitingTimePenaltyRangeError")]
        [DataMember]
        public int WaitingTimePenalty
        {
            get { return this._waitingTimePenalty; }
            set
            {
                this._waitingTimePenalty = value;
                this.OnPropertyChanged("WaitingTimePenalty");
            }
        }

        [NotNullValidator(MessageTemplate = "0$Parameters_EmptyTravelPenaltyEmptyError")]
        [RangeValidator(1, RangeBoundaryType.Inclusive, int.MaxValue, RangeBoundaryType.Inclusive, MessageTemplate = "1$Parameters_EmptyTravelPenaltyRangeError")]
        [DataMember]
        public int EmptyTravelPenalty
        {
            get { return this._emptyTravelPenalty; }
            set
            {
                this._emptyTravelPenalty = value;
                this.OnPropertyChanged("EmptyTravelPenalty");
            }
        }

        /// <summary>
        /// The lower bound is exclusive: a duty cost of 0 fails and 1 passes.
        /// </summary>
        [NotNullValidator(MessageTemplate = "0$Parameters_DutyCostEmptyError")]
        [RangeValidator(0, RangeBoundaryType.Exclusive, int.MaxValue, RangeBoundaryType.Inclusive, MessageTemplate = "1$Parameters_DutyCostRangeError")]
        [DataMember]
        public int DutyCost
        {
            get { return this._dutyCost; }
            set
            {
                this._dutyCost = value;
                this.OnPropertyChanged("DutyCost");
            }
        }

        [DataMember]
        public bool AllowEmptyTripsBetweenTerminus
        {
            get { return this._allowEmptyTripsBetweenTerminus; }
            set
            {
                this._allowEmptyTripsBetweenTerminus = value;
                this.OnPropertyChanged("AllowEmptyTripsBetweenTerminus");
            }
        }

        /// <summary>
        /// MaxDepotStop and MaxStop are not added to the entity type or its view, so they are set
        /// only through their properties.
        /// </summary>
        [DataMember]
        public int MaxDepotStop
        {
            get { return this._maxDepotStop; }
            set
            {
                this._maxDepotStop = value;
                this.OnPropertyChanged("MaxDepotStop");
            }
        }

        [DataMember]
        public int MaxStop
        {
            get { return this._maxStop; }
            set
            {
                this._maxStop = value;
                this.OnPropertyChanged("MaxStop");
            }
        }
        #endregion

        #region INotifyPropertyChanged Members
        public virtual event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// With no subscribers the event is null, so the check skips raising it; every setter calls
        /// this even when the value is unchanged.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        #region IFieldValues Members

        /// <summary>
        /// Splits at the first dot, takes the part before it as a field of the current element and
        /// recurses on the rest. For "A.B", it fetches field A as an IFieldValues and returns it
        /// with fieldName "B". A path with no dot, or with a dot at position 0, returns the current
        /// element and the whole path as fieldName.
        /// </summary>
        private IFieldValues GetPath(IFieldValues element, string fieldPath, out string fieldName)
        {
            int dotPos = fieldPath.IndexOf('.');
            if (dotPos > 0)
            {
                IFieldValues subElement = element.Get<IFieldValues>(fieldPath.Substring(0, dotPos));
                return GetPath(subElement, fieldPath.Substring(dotPos + 1), out fieldName);
            }
            else
            {
                fieldName = fieldPath;
                return element;
            }
        }

        /// <summary>
        /// Returns default(T) when the path resolves to a null element; otherwise it reads by the
        /// index of the final segment.
        /// </summary>
        public virtual T Get<T>(string fieldPath)
        {
            string fieldName;
            IFieldValues element = GetPath(this, fieldPath, out fieldName);
            if (element == null) return default(T);
            return element.Get<T>(((VehicleDutiesMultiAlgorithmParameters)element).GetEntityType().GetIndex(fieldName));
        }

        public virtual void Set<T>(string fieldPath, T value)
        {
            string fieldName;
            IFieldValues element = GetPath(this, fieldPath, out fieldName);
            // As in Get, the index comes from the entity type of the element the path resolved to,
            // and a null element is skipped.
            if (element == null) return;
            element.Set<T>(((VehicleDutiesMultiAlgorithmParameters)element).GetEntityType().GetIndex(fieldName), value);
        }

        #endregion

    }
}
