/*
 * Holds the cost and penalty weights for a vehicle-duty planning run as a bindable, serializable
 * parameter object with a name-based field registry. The static constructor registers eight of the
 * fourteen backing fields in one shared EntityType, adds a "default" view over them and caches
 * their indices. It also publishes that registry as AlgorithmParameters.EntityType. Each setter
 * stores its value and raises PropertyChanged, and the range attributes on the eight registered
 * properties are left to Enterprise Library validation. Get and Set walk a dotted field path
 * through nested IFieldValues elements and read or write the last segment by its registered index.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Dradetro.FieldValues.Base;
using System.ComponentModel;
using System.Xml.Serialization;

using Microsoft.Practices.EnterpriseLibrary.Validation.Validators;
using Dradetro.FieldValues;
using Dradetro.PlanningAlgorithmIntegration.Interfaces;

namespace Dradetro.PlanningAlgorithmIntegration.Base
{
    [DataContract(Name = "VehicleDutiesBasicAlgorithmParameters", Namespace = "Dradetro.PlanningAlgorithmAdapter.Base")]
    public partial class VehicleDutiesBasicAlgorithmParameters :AlgorithmParameters, INotifyPropertyChanged, IFieldValues
    {
        #region member variables
        /// <summary>
        /// The six time and duration fields, _maxShiftDuration through _maxDelayTime, are
        /// serialized properties without defaults, validators or registry entries, so they start at
        /// 0.
        /// </summary>
        private int _maxShiftDuration;
        private int _minTerminusStopTime;
        private int _maxTerminusStopTime;
        private int _minDepotStopTime;
        private int _maxDepotStopTime;
        private int _maxDelayTime;
        private int _shiftCost;
        private int _lineChangePenalty;
        private int _emptyTripPenalty;
        private int _terminusStopTimePenalty;
        private int _depotStopTimePenalty;
        private int _delayTimePenalty;
        private int _droppedTripPenalty;
        private int _maxSubPaths;
        #endregion member variables

        #region fieldindizes
        /// <summary>
        /// Assigned once by the static constructor, so callers can address fields by integer
        /// instead of by name; each holds whatever GetIndex returned at that time.
        /// </summary>
        public static int ShiftCostFieldIndex;
        public static int LineChangePenaltyFieldIndex;
        public static int EmptyTripPenaltyFieldIndex;
        public static int TerminusStopTimePenaltyFieldIndex;
        public static int DepotStopTimePenaltyFieldIndex;
        public static int DelayTimePenaltyFieldIndex;
        public static int DroppedTripPenaltyFieldIndex;
        public static int MaxSubPathsFieldIndex;
        #endregion fieldindizes

        #region static constructor
        /// <summary>
        /// Declared here, this field hides the static EntityType on AlgorithmParameters; the static
        /// constructor points both at the same instance.
        /// </summary>
        public static EntityType EntityType;

        /// <summary>
        /// Runs once, on first use of this class, before any instance exists.
        /// </summary>
        static VehicleDutiesBasicAlgorithmParameters()
        {
            EntityType = new EntityType();

            // Only the eight cost and penalty fields are registered; MaxShiftDuration through
            // MaxDelayTime stay outside the registry, the view and the cached indices.
            EntityType.AddField(
                new Field("ShiftCost", "ShiftCost", FT.Int(), "s-", "ShiftCost*", "Parameters_ShiftCost"));
            EntityType.AddField(
                new Field("LineChangePenalty", "LineChangePenalty", FT.Int(), "s-", "LineChangePenalty*", "Parameters_LineChangePenalty"));
            EntityType.AddField(
                new Field("EmptyTripPenalty", "EmptyTripPenalty", FT.Int(), "s-", "EmptyTripPenalty*", "Parameters_EmptyTripPenalty"));
            EntityType.AddField(
                new Field("TerminusStopTimePenalty", "TerminusStopTimePenalty", FT.Int(), "s-", "TerminusStopTimePenalty*", "Parameters_TerminusStopTimePenalty"));
            EntityType.AddField(
                new Field("DepotStopTimePenalty", "DepotStopTimePenalty", FT.Int(), "s-", "DepotStopTimePenalty*", "Parameters_DepotStopTimePenalty"));
            EntityType.AddField(
                new Field("DelayTimePenalty", "DelayTimePenalty", FT.Int(), "s-", "DelayTimePenalty*", "Parameters_DelayTimePenalty"));
            EntityType.AddField(
                new Field("DroppedTripPenalty", "DroppedTripPenalty", FT.Int(), "s-", "DroppedTripPenalty*", "Parameters_DroppedTripPenalty"));
            EntityType.AddField(
                new Field("MaxSubPaths", "MaxSubPaths", FT.Int(), "s-", "MaxSubPaths*", "Parameters_MaxSubPaths"));


            // Lists the same eight names in the same order as the AddField calls, so the "default"
            // view covers every registered field.
            List<String> fieldPathList = new List<string>();
            fieldPathList.Add("ShiftCost");
            fieldPathList.Add("LineChangePenalty");
            fieldPathList.Add("EmptyTripPenalty");
            fieldPathList.Add("TerminusStopTimePenalty");
            fieldPathList.Add("DepotStopTimePenalty");
            fieldPathList.Add("DelayTimePenalty");
            fieldPathList.Add("DroppedTripPenalty");
            fieldPathList.Add("MaxSubPaths");

            EntityType.AddView("default", fieldPathList);


            #region indizes
            // Indices are looked up only after all fields are added, so every name is present when
            // it is queried.
            ShiftCostFieldIndex = EntityType.GetIndex("ShiftCost");
            LineChangePenaltyFieldIndex = EntityType.GetIndex("LineChangePenalty");
            EmptyTripPenaltyFieldIndex = EntityType.GetIndex("EmptyTripPenalty");
            TerminusStopTimePenaltyFieldIndex = EntityType.GetIndex("TerminusStopTimePenalty");
            DepotStopTimePenaltyFieldIndex = EntityType.GetIndex("DepotStopTimePenalty");
            DelayTimePenaltyFieldIndex = EntityType.GetIndex("DelayTimePenalty");
            DroppedTripPenaltyFieldIndex = EntityType.GetIndex("DroppedTripPenalty");
            MaxSubPathsFieldIndex = EntityType.GetIndex("MaxSubPaths");
            #endregion indizes

            // This writes the base class's static, so AlgorithmParameters.EntityType refers to
            // this registry only after this class has first been used. Code that reads it earlier
            // sees whatever it held before.
            AlgorithmParameters.EntityType = EntityType;

        }
        #endregion static constructor

        #region constructor
        /// <summary>
        /// The base constructor runs first, then these defaults, e.g. a shift cost of 10000 and a
        /// dropped-trip penalty of 5000; the six unregistered time fields stay 0.
        /// DataContractSerializer creates instances without running this constructor, so members
        /// missing from serialized data stay 0 rather than taking these defaults.
        /// </summary>
        public VehicleDutiesBasicAlgorithmParameters()
            : base()
        {
            // default values added here
            _shiftCost = 10000;
            _lineChangePenalty = 10;
            _emptyTripPenalty = 20;
            _terminusStopTimePenalty = 1;
            _depotStopTimePenalty = 3;
            _delayTimePenalty = 1;
            _droppedTripPenalty = 5000;
            _maxSubPaths = 1;
        }
        #endregion constructor

        #region public properties

        /// <summary>
        /// DataMember puts each property into the contract named by the class's DataContract
        /// attribute, whose namespace is Dradetro.PlanningAlgorithmAdapter.Base rather than the CLR
        /// namespace. Renaming a property or that namespace changes the serialized names.
        /// </summary>
        [DataMember]
        public int MaxShiftDuration
        {
            get { return _maxShiftDuration; }
            set
            {
                _maxShiftDuration = value;
                OnPropertyChanged("MaxShiftDuration");
            }
        }
        [DataMember]
        public int MinTerminusStopTime
        {
            get { return _minTerminusStopTime; }
            set
            {
                _minTerminusStopTime = value;
                OnPropertyChanged("MinTerminusStopTime");
            }
        }
        [DataMember]
        public int MaxTerminusStopTime
        {
            get { return _maxTerminusStopTime; }
            set
            {
                _maxTerminusStopTime = value;
                OnPropertyChanged("MaxTerminusStopTime");
            }
        }
        [DataMember]
        public int MinDepotStopTime
        {
            get { return _minDepotStopTime; }
            set
            {
                _minDepotStopTime = value;
                OnPropertyChanged("MinDepotStopTime");
            }
        }
        [DataMember]
        public int MaxDepotStopTime
        {
            get { return _maxDepotStopTime; }
            set
            {
                _maxDepotStopTime = value;
                OnPropertyChanged("MaxDepotStopTime");
            }
        }
        [DataMember]
        public int MaxDelayTime
        {
            get { return _maxDelayTime; }
            set
            {
                _maxDelayTime = value;
                OnPropertyChanged("MaxDelayTime");
            }
        }

        /// <summary>
        /// Range is 0 to Int32.MaxValue inclusive: ShiftCost = 0 passes and -1 fails, but only when
        /// Enterprise Library validation runs, because the setter accepts any int.
        /// </summary>
        [RangeValidator(0, RangeBoundaryType.Inclusive, Int32.MaxValue, RangeBoundaryType.Inclusive, MessageTemplate = "1$Parameters_ShiftCostRangeError")]
        [NotNullValidator(MessageTemplate = "0$Parameters_ShiftCostEmptyError")]
        [DataMember]
        public int ShiftCost
        {
            get { return _shiftCost; }
            set
            {
                _shiftCost = value;
                OnPropertyChanged("ShiftCost");
            }
        }
        [NotNullValidator(MessageTemplate = "0$Parameters_LineChangePenaltyEmptyError")]
        [RangeValidator(0, RangeBoundaryType.Inclusive, Int32.MaxValue, RangeBoundaryType.Inclusive, MessageTemplate = "1$Parameters_LineChangePenaltyRangeError")]
        [DataMember]
        public int LineChangePenalty
        {
            get { return _lineChangePenalty; }
            set
            {
                _lineChangePenalty = value;
                OnPropertyChanged("LineChangePenalty");
            }
        }
        [RangeValidator(0, RangeBoundaryType.Inclusive, Int32.MaxValue, RangeBoundaryType.Inclusive, MessageTemplate = "1$Parameters_EmptyTripPenaltyRangeError")]
        [NotNullValidator(MessageTemplate = "0$Parameters_EmptyTripPenaltyEmptyError")]
        [DataMember]
        public int EmptyTripPenalty
        {
            get { return _emptyTripPenalty; }
            set
            {
                _emptyTripPenalty = value;
                OnPropertyChanged("EmptyTripPenalty");
            }
        }
        [RangeValidator(0, RangeBoundaryType.Inclusive, Int32.MaxValue, RangeBoundaryType.Inclusive, MessageTemplate = "1$Parameters_TerminusStopTimePenaltyRangeError")]
        [NotNullValidator(MessageTemplate = "0$Parameters_TerminusStopTimePenaltyEmptyError")]
        [DataMember]
        public int TerminusStopTimePenalty
        {
            get { return _terminusStopTimePenalty; }
            set
            {
                _terminusStopTimePenalty = value;
                OnPropertyChanged("TerminusStopTimePenalty");
            }
        }
        [NotNullValidator(MessageTemplate = "0$Parameters_DepotStopTimePenaltyEmptyError")]
        [RangeValidator(0, RangeBoundaryType.Inclusive, Int32.MaxValue, RangeBoundaryType.Inclusive, MessageTemplate = "1$Parameters_DepotStopTimePenaltyRangeError")]
        [DataMember]
        public int DepotStopTimePenalty
        {
            get { return _depotStopTimePenalty; }
            set
            {
                _depotStopTimePenalty = value;
                OnPropertyChanged("DepotStopTimePenalty");
            }
        }
        [DataMember]
        [RangeValidator(0, RangeBoundaryType.Inclusive, Int32.MaxValue, RangeBoundaryType.Inclusive, MessageTemplate = "1$Parameters_DelayTimePenaltyRangeError")]
        [NotNullValidator(MessageTemplate = "0$Parameters_DelayTimePenaltyEmptyError")]
        public int DelayTimePenalty
        {
            get { return _delayTimePenalty; }
            set
            {
                _delayTimePenalty = value;
                OnPropertyChanged("DelayTimePenalty");
            }
        }
        [NotNullValidator(MessageTemplate = "0$Parameters_DroppedTripPenaltyEmptyError")]
        [RangeValidator(0, RangeBoundaryType.Inclusive, Int32.MaxValue, RangeBoundaryType.Inclusive, MessageTemplate = "1$Parameters_DroppedTripPenaltyRangeError")]
        [DataMember]
        public int DroppedTripPenalty
        {
            get { return _droppedTripPenalty; }
            set
            {
                _droppedTripPenalty = value;
                OnPropertyChanged("DroppedTripPenalty");
            }
        }
        /// <summary>
        /// Uses the same inclusive range from 0 as the penalties above, so MaxSubPaths = 0 is valid
        /// under these attributes.
        /// </summary>
        [RangeValidator(0, RangeBoundaryType.Inclusive, Int32.MaxValue, RangeBoundaryType.Inclusive, MessageTemplate = "1$Parameters_MaxSubPathsRangeError")]
        [DataMember]
        [NotNullValidator(MessageTemplate = "0$Parameters_MaxSubPathsEmptyError")]
        public int MaxSubPaths
        {
            get { return _maxSubPaths; }
            set
            {
                _maxSubPaths = value;
                OnPropertyChanged("MaxSubPaths");
            }
        }
        #endregion public properties



        /* INotifyPropertyChanged Members */

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public virtual event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Called when a property value has changed.
        /// </summary>
        /// <param name="propertyName">The name of the property which value has changed.</param>
        protected void OnPropertyChanged(string propertyName)
        {
            // Every setter calls this unconditionally, so listeners are notified even when a value
            // is reassigned unchanged; without subscribers the call is skipped.
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }



        #region IFieldValues
        // Implementierung des Interfaces IFieldValues

        private IFieldValues GetPath(IFieldValues element, string fieldPath, out string fieldName)
        {
            // For "A.B", the first segment "A" is read from this element and the rest recurses as
            // "B", which has no dot and so becomes fieldName with the current element returned. A
            // dot at index 0 is not a separator, so ".B" is used whole as the field name.
            int index = fieldPath.IndexOf('.');

            if (index > 0)
            {
                // Each intermediate segment must resolve, through the element's own Get, to a
                // value usable as IFieldValues.
                IFieldValues containedElement = element.Get<IFieldValues>(fieldPath.Substring(0, index));
                return GetPath(containedElement, fieldPath.Substring(index + 1), out fieldName);
            }
            else
            {
                fieldName = fieldPath;
                return element;
            }
        }

        public virtual T Get<T>(string fieldPath)
        {
            string fieldName;
            IFieldValues element = GetPath(this, fieldPath, out fieldName);

            // Null arrives here only when the element meant to hold the final segment is null; Get
            // then returns default(T), e.g. 0 for int or null for a reference type. Otherwise the
            // cast below requires that element to be a VehicleDutiesBasicAlgorithmParameters and
            // throws InvalidCastException for any other IFieldValues.
            if (element == null)
                return default(T);
            else
                return element.Get<T>(((VehicleDutiesBasicAlgorithmParameters)element).GetEntityType().GetIndex(fieldName));
        }

        public virtual void Set<T>(string fieldPath, T value)
        {
            string fieldName;
            IFieldValues element = GetPath(this, fieldPath, out fieldName);

            // As in Get, a path ending in a null element is skipped.
            if (element == null)
                return;
            // Resolves the name to an index through the element's entity type and writes by index,
            // with the same cast requirement as Get.
            element.Set<T>(((VehicleDutiesBasicAlgorithmParameters)element).GetEntityType().GetIndex(fieldName), value);
        }

        #endregion
    }
}
