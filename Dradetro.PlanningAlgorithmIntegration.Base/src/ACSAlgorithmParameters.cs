/*
 * Holds the settings for the ACS planning algorithm as a bindable, serializable parameter object
 * with a name-based field registry. The static constructor builds one shared EntityType that
 * registers seven of the ten fields. It also adds a "default" view over those seven and caches
 * their integer indices, and every instance relies on that shared registry. Each property setter
 * stores the value and then raises PropertyChanged, while the Enterprise Library validation
 * attributes only describe allowed ranges. Get and Set accept a dotted field path, walk it through
 * nested IFieldValues elements, then read or write the last segment by its registered index.
 */
using Dradetro.FieldValues;
using Dradetro.FieldValues.Base;
using Dradetro.PlanningAlgorithmIntegration.Interfaces;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ComponentModel;
using Microsoft.Practices.EnterpriseLibrary.Validation.Validators;

namespace Dradetro.PlanningAlgorithmIntegration.Base
{
    [DataContract(Name = "ACSAlgorithmParameter", Namespace = "Dradetro.PlanningAlgorithmIntegration.Base")]
    public partial class ACSAlgorithmParameter :AlgorithmParameters, INotifyPropertyChanged, IFieldValues
    {
        #region static constructor
        /// <summary>
        /// Declared here, this field hides the static EntityType on AlgorithmParameters, so
        /// ACSAlgorithmParameter.EntityType reads this class's own registry.
        /// </summary>
        public static EntityType EntityType;

        /// <summary>
        /// Runs once, before the first instance is created or any static member is used, so the
        /// registry and cached indices are ready before the instance constructor, Get or Set run.
        /// </summary>
        static ACSAlgorithmParameter()
        {
            EntityType = new EntityType();

            // Only seven of the ten backing fields are registered; MaxDepotStop, MaxStop and
            // LineChangePenalty are serialized members but have no part in the registry, the view
            // or the cached indices.
            EntityType.AddField(
                new Field("WaitingTimePenalty", "WaitingTimePenalty", FT.Int(), "s-", "WaitingTimePenalty*", "Parameters_WaitingTimePenalty"));

            EntityType.AddField(
                new Field("EmptyTravelPenalty", "EmptyTravelPenalty", FT.Int(), "s-", "EmptyTravelPenalty*", "Parameters_EmptyTravelPenalty"));

            EntityType.AddField(
                new Field("DutyCost", "DutyCost", FT.Int(), "s-", "DutyCost*", "Parameters_DutyCost"));

            EntityType.AddField(
                   new Field("AllowEmptyTripsBetweenTerminus", "AllowEmptyTripsBetweenTerminus", FT.Int(), "s-", "AllowEmptyTripsBetweenTerminus*", "Parameters_AllowEmptyTripsBetweenTerminus"));

            EntityType.AddField(
                   new Field("AllowDutyCompletion", "AllowDutyCompletion", FT.Bool(), "s-", "AllowDutyCompletion*", "Parameters_AllowDutyCompletion"));

            EntityType.AddField(
                   new Field("Iterations", "Iterations", FT.Int(), "s-", "Iterations*", "Parameters_Iterations"));

            EntityType.AddField(
                  new Field("ColonySize", "ColonySize", FT.Int(), "s-", "ColonySize*", "Parameters_ColonySize"));

            // The view names the same seven fields in the same order as the AddField calls, so the
            // "default" view covers every registered field.
            List<String> fieldPathList = new List<string>();
            fieldPathList.Add("WaitingTimePenalty");
            fieldPathList.Add("EmptyTravelPenalty");
            fieldPathList.Add("DutyCost");
            fieldPathList.Add("AllowEmptyTripsBetweenTerminus");
            fieldPathList.Add("AllowDutyCompletion");
            fieldPathList.Add("Iterations");
            fieldPathList.Add("ColonySize");

            EntityType.AddView("default", fieldPathList);


            #region indizes
            // The lookups come after every AddField call, so each name is already registered when
            // its index is cached.
            WaitingTimePenaltyFieldIndex = EntityType.GetIndex("WaitingTimePenalty");
            EmptyTravelPenaltyFieldIndex = EntityType.GetIndex("EmptyTravelPenalty");
            DutyCostFieldIndex = EntityType.GetIndex("DutyCost");
            AllowEmptyTripsBetweenTerminusFieldIndex = EntityType.GetIndex("AllowEmptyTripsBetweenTerminus");
            AllowDutyCompletionFieldIndex = EntityType.GetIndex("AllowDutyCompletion");
            IterationsFieldIndex = EntityType.GetIndex("Iterations");
            ColonySizeFieldIndex = EntityType.GetIndex("ColonySize");
            #endregion indizes

        }
        #endregion static constructor

        #region constructor
        /// <summary>
        /// Sets the defaults, for example 15 iterations over a colony of 10 and a duty cost of
        /// 1000000; MaxDepotStop, MaxStop and LineChangePenalty keep the int default of 0.
        /// DataContractSerializer creates instances without running this constructor, so members
        /// absent from serialized data stay 0 or false instead of taking these defaults.
        /// </summary>
        public ACSAlgorithmParameter()
        {
            _waitingTimePenalty = 10;
            _emptyTravelPenalty = 10;
            _dutyCost = 1000000;
            _allowEmptyTripsBetweenTerminus = 1;
            _allowDutyCompletion = false;
            _iterations = 15;
            _colonySize = 10;
        }
        #endregion constructor

        #region variables
        private int _waitingTimePenalty;
        private int _emptyTravelPenalty;
        private int _maxDepotStop;
        private int _maxStop;
        private int _lineChangePenalty;
        private int _dutyCost;
        private int _allowEmptyTripsBetweenTerminus;
        private bool _allowDutyCompletion;
        private int _iterations;
        private int _colonySize;
        #endregion variables
        #region public properties
        /// <summary>
        /// The range attributes are only evaluated when an Enterprise Library validator runs. The
        /// setter itself stores any int, so WaitingTimePenalty = 0 is kept and raises
        /// PropertyChanged, and is reported as outside 1 to Int32.MaxValue only on validation.
        /// </summary>
        [DataMember]
        [RangeValidator(1, RangeBoundaryType.Inclusive, Int32.MaxValue, RangeBoundaryType.Inclusive, MessageTemplate = "1$Parameters_WaitingTimePenaltyRangeError")]
        [NotNullValidator(MessageTemplate = "0$Parameters_WaitingTimePenaltyEmptyError")]
        public int WaitingTimePenalty
        {
            get { return _waitingTimePenalty; }
            set
            {
                _waitingTimePenalty = value;
                OnPropertyChanged("WaitingTimePenalty");
            }
        }
        [RangeValidator(1, RangeBoundaryType.Inclusive, Int32.MaxValue, RangeBoundaryType.Inclusive, MessageTemplate = "1$Parameters_EmptyTravelPenaltyRangeError")]
        [DataMember]
        [NotNullValidator(MessageTemplate = "0$Parameters_EmptyTravelPenaltyEmptyError")]
        public int EmptyTravelPenalty
        {
            get { return _emptyTravelPenalty; }
            set
            {
                _emptyTravelPenalty = value;
                OnPropertyChanged("EmptyTravelPenalty");
            }
        }
        /// <summary>
        /// An exclusive lower bound of 0 on an int accepts the same values as an inclusive bound of
        /// 1: DutyCost = 0 fails and DutyCost = 1 passes.
        /// </summary>
        [RangeValidator(0, RangeBoundaryType.Exclusive, Int32.MaxValue, RangeBoundaryType.Inclusive, MessageTemplate = "1$Parameters_DutyCostRangeError")]
        [DataMember]
        [NotNullValidator(MessageTemplate = "0$Parameters_DutyCostEmptyError")]
        public int DutyCost
        {
            get { return _dutyCost; }
            set
            {
                _dutyCost = value;
                OnPropertyChanged("DutyCost");
            }
        }
        /// <summary>
        /// No validation attribute restricts this value, so negatives are accepted; the same holds
        /// for Iterations, ColonySize, AllowDutyCompletion and the three unregistered properties
        /// below.
        /// </summary>
        [DataMember]
        public int AllowEmptyTripsBetweenTerminus
        {
            get { return _allowEmptyTripsBetweenTerminus; }
            set
            {
                _allowEmptyTripsBetweenTerminus = value;
                OnPropertyChanged("AllowEmptyTripsBetweenTerminus");
            }
        }



        [DataMember]
        public int Iterations
        {
            get { return _iterations; }
            set
            {
                _iterations = value;
                OnPropertyChanged("Iterations");
            }
        }
        [DataMember]
        public int ColonySize
        {
            get { return _colonySize; }
            set
            {
                _colonySize = value;
                OnPropertyChanged("ColonySize");
            }
        }

        [DataMember]
        public bool AllowDutyCompletion
        {
            get { return _allowDutyCompletion; }
            set
            {
                _allowDutyCompletion = value;
                OnPropertyChanged("AllowDutyCompletion");
            }
        }
        [DataMember]
        public int MaxDepotStop
        {
            get { return _maxDepotStop; }
            set
            {
                _maxDepotStop = value;
                OnPropertyChanged("MaxDepotStop");
            }
        }
        [DataMember]
        public int MaxStop
        {
            get { return _maxStop; }
            set
            {
                _maxStop = value;
                OnPropertyChanged("MaxStop");
            }
        }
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
            // Every setter calls this unconditionally, so listeners hear about reassignments of an
            // unchanged value; with no subscribers nothing is raised.
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #region member indizes
        //feldindizes
        public static int WaitingTimePenaltyFieldIndex;
        public static int EmptyTravelPenaltyFieldIndex;
        public static int DutyCostFieldIndex;
        public static int AllowEmptyTripsBetweenTerminusFieldIndex;
        public static int AllowDutyCompletionFieldIndex;
        public static int IterationsFieldIndex;
        public static int ColonySizeFieldIndex;
        #endregion member indizes

        #region IFieldValues
        // Implementierung des Interfaces IFieldValues

        private IFieldValues GetPath(IFieldValues element, string fieldPath, out string fieldName)
        {
            // Splits off the first dotted segment and recurses. For "A.B.C" it reads "A" from this
            // element and "B" from A, then returns B with fieldName set to "C". A path with no
            // dot, or with a dot at index 0, is taken whole as the field name on the current
            // element.
            int index = fieldPath.IndexOf('.');

            if (index > 0)
            {
                // Each intermediate segment is read through the element's own Get, so it must name
                // a field whose value is an IFieldValues.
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

            // Null arrives here only when the element meant to hold the final segment is null, and
            // Get then returns default(T), e.g. 0 for Get<int>. Otherwise the cast below requires
            // that element to be an ACSAlgorithmParameter and throws InvalidCastException for any
            // other IFieldValues.
            if (element == null)
                return default(T);
            else
                return element.Get<T>(((ACSAlgorithmParameter)element).GetEntityType().GetIndex(fieldName));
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
            element.Set<T>(((ACSAlgorithmParameter)element).GetEntityType().GetIndex(fieldName), value);
        }

        #endregion
    }
}
