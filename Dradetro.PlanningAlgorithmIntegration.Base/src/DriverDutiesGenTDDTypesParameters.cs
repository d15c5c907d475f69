using System.ComponentModel;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Dradetro.FieldValues.Base;
using Dradetro.FieldValues;
using System;
namespace Dradetro.PlanningAlgorithmIntegration.Base
{
    [DataContract(Name = "DriverDutiesGenTDDTypesParameters", Namespace = "Dradetro.PlanningAlgorithmIntegration.Base")]
    public partial class DriverDutiesGenTDDTypesParameters: AlgorithmParameters, INotifyPropertyChanged, IFieldValues
    {

        #region Fields
        private int _id;
        private string _name;
        /// <summary>
        /// -1 is the sentinel meaning the value is not to be used. It is the initial value of most
        /// duration, count and penalty fields below.
        /// </summary>
        private int _durMinEfect=-1; // -1 indicates it's not to be used
        private int _durMaxEfect=-1;
        private int _durMinGlobal=-1;
        private int _durMaxGlobal=-1;
        /// <summary>
        /// These two fields start at 0, not -1, so they are in use unless set otherwise.
        /// </summary>
        private int _durMinPeqInt;
        private int _durMinAntesMudViat;
        private int _numMaxMudViat = -1;
        /// <summary>
        /// Both flags start true in every instance, whether or not it was built empty.
        /// </summary>
        private bool _terminarRecolha = true;
        private bool _comecarRecolha = true;
        private int _durDesej = -1;
        private int _durDesejComExtra = -1;
        /// <summary>
        /// Each DfVal field holds the default that SetupDefaultValues copies into its paired field.
        /// Until then, the paired field keeps its C# type default.
        /// </summary>
        private int _penaltyDfVal = 0;
        private int _penalty;
        private int _priorityDfVal = 1;
        private int _priority;
        /// <summary>
        /// The percentage defaults are min 0, average 16 and max 100.
        /// </summary>
        private int _avgPercDfVal = 16;
        private int _avgPerc;
        private int _minPercDfVal = 0;
        private int _minPerc;
        private int _maxPercDfVal = 100;
        private int _maxPerc;
        private int _avgWantedDurationDfVal = 0;
        private int _avgWantedDuration;
        private int _generatedDutiesNoDfVal = 0;
        private int _generatedDutiesNo;
        private int _avgGeneratedDutiesDurationDfVal = 0;
        private int _avgGeneratedDutiesDuration;
        private int _avgDurPenaltyIndexDfVal = 1;
        private int _avgDurPenaltyIndex;
        private List<string> _avgDurPenaltyItemsList;
        private int _numMaxPeqInts = -1;
        private int _numMaxPeqIntsEtapa = -1;
        /// <summary>
        /// Default "LD". The characters "L" and "D" are the rules described on ValidarRefeicoes.
        /// </summary>
        private string _validarRefeicoes = "LD";
        private int _numIntNaoIni = 0;
        private int _numIntNaoFim = 0;
        private int _penalizacao = -1;
        private int _penalPeqInt = -1;
        private int _runsNo;
        private int _penalAfastDurDesej = -1;
        private int _penalRendForaEst = -1;
        private int _penalAfastDurExtra = -1;
        private int _penalMudViat = -1;
        private bool _isActive;
        private bool _isLeftover;


        #endregion

        #region Constructor
        /// <summary>
        /// With isEmpty true, Penalty, Priority and the percentages stay 0, the list stays null and
        /// IsActive stays false. Id is always -1 after construction.
        /// </summary>
        public DriverDutiesGenTDDTypesParameters(bool isEmpty)
        {
            this._id = -1;
            if (!isEmpty)
            {
                SetupDefaultValues();
            }
        }
        #endregion

        #region Entity Type
        public static EntityType EntityType;
        /// <summary>
        /// No fields are registered, so the "default" view is empty. This also assigns the shared
        /// AlgorithmParameters.EntityType, so once this class initializes, that static refers to
        /// this type's entity type.
        /// </summary>
        static DriverDutiesGenTDDTypesParameters()
        {
            EntityType = new EntityType();


            List<string> viewfields = new List<string>();
            // The view is added with an empty list, so GetIndex has nothing to find through it.
            EntityType.AddView("default", viewfields);
            AlgorithmParameters.EntityType = EntityType;
        }
        #endregion

        #region Properties
        [DataMember]
        public int Id
        {
            get { return this._id; }
            set
            {
                this._id = value;
                this.OnPropertyChanged("Id");
            }
        }

        [DataMember]
        public string Name
        {
            get { return this._name; }
            set
            {
                this._name = value;
                this.OnPropertyChanged("Name");
            }
        }

        /// <summary>
        /// The DataMember properties from here to IsLeftover are serialized and raise
        /// PropertyChanged on every set, even when the value is unchanged.
        /// </summary>
        [DataMember]
        public int Penalty
        {
            get
            {
                return this._penalty;
            }
            set
            {
                this._penalty= value;
                this.OnPropertyChanged("Penalty");
            }
        }

        [DataMember]
        public int Priority
        {
            get { return this._priority; }
            set
            {
                this._priority = value;
                this.OnPropertyChanged("Priority");
            }
        }
        [DataMember]
        public int AvgPerc
        {
            get { return this._avgPerc; }
            set
            {
                this._avgPerc = value;
                this.OnPropertyChanged("AvgPerc");
            }
        }
        [DataMember]
        public int MinPerc
        {
            get { return this._minPerc; }
            set
            {
                this._minPerc = value;
                this.OnPropertyChanged("MinPerc");
            }
        }
        [DataMember]
        public int MaxPerc
        {
            get { return this._maxPerc; }
            set
            {
                this._maxPerc = value;
                this.OnPropertyChanged("MaxPerc");
            }
        }
        [DataMember]
        public int AvgWantedDuration
        {
            get { return this._avgWantedDuration; }
            set
            {
                this._avgWantedDuration = value;
                this.OnPropertyChanged("AvgWantedDuration");
            }
        }
        [DataMember]
        public int AvgDurPenaltyIndex
        {
            get { return this._avgDurPenaltyIndex; }
            set
            {
                this._avgDurPenaltyIndex = value;
                this.OnPropertyChanged("AvgDurPenaltyIndex");
            }
        }
        [DataMember]
        public int GeneratedDutiesNo
        {
            get { return this._generatedDutiesNo; }
            set
            {
                this._generatedDutiesNo = value;
                this.OnPropertyChanged("GeneratedDutiesNo");
            }
        }
        [DataMember]
        public int AvgGeneratedDutiesDuration
        {
            get { return this._avgGeneratedDutiesDuration; }
            set
            {
                this._avgGeneratedDutiesDuration = value;
                this.OnPropertyChanged("AvgGeneratedDutiesDuration");
            }
        }
        /// <summary>
        /// This is null on an instance built empty, until SetupDefaultValues or a setter assigns a
        /// list. The setter stores the caller's list itself.
        /// </summary>
        [DataMember]
        public List<string> AvgDurPenaltyItemsList
        {
            get { return this._avgDurPenaltyItemsList; }
            set
            {
                this._avgDurPenaltyItemsList = value;
                this.OnPropertyChanged("AvgDurPenaltyItemsList");
            }
        }
        /// <summary>
        /// number of runs the generated duties graph had
        /// </summary>
        [DataMember]
        public int RunsNo
        {
            get { return this._runsNo; }
            set
            {
                this._runsNo = value;
                this.OnPropertyChanged("RunsNo");
            }
        }
        [DataMember]
        public bool IsActive
        {
            get { return this._isActive; }
            set
            {
                this._isActive = value;
                this.OnPropertyChanged("IsActive");
            }
        }
        [DataMember]
        public bool IsLeftover
        {
            get { return this._isLeftover; }
            set
            {
                this._isLeftover = value;
                this.OnPropertyChanged("IsLeftover");
            }
        }

        /// <summary>
        /// setups the default values which are different from their C# type values
        /// </summary>
        public void SetupDefaultValues()
        {
            this._penalty = this._penaltyDfVal;
            this._priority = this._priorityDfVal;
            this._avgPerc = this._avgPercDfVal;
            this._minPerc = this._minPercDfVal;
            this._maxPerc = this._maxPercDfVal;
            this._avgWantedDuration = this._avgWantedDurationDfVal;
            this._avgDurPenaltyIndex = this._avgDurPenaltyIndexDfVal;
            this._generatedDutiesNo = this._generatedDutiesNoDfVal;
            this._avgGeneratedDutiesDuration = this._avgGeneratedDutiesDurationDfVal;
            this._avgDurPenaltyItemsList = new List<string>();
            // IsActive has no DfVal field; it is set true here only.
            this._isActive = true;
        }

        /// <summary>
        /// min efective duration (minimum value between the ones in the type trip and general tab);
        /// -1 indicates it's not to be used
        /// </summary>
        public int DurMinEfect
        {
            get { return this._durMinEfect; }
            set { this._durMinEfect = value; }
        }

        /// <summary>
        /// max efective duration (maximum value between the ones in the type trip and general tab);
        /// -1 indicates it's not to be used
        /// </summary>
        public int DurMaxEfect
        {
            get { return this._durMaxEfect; }
            set { this._durMaxEfect = value; }
        }
        /// <summary>
        /// global min duration (defined in general tab)
        /// -1 indicates it's not to be used
        /// </summary>
        public int DurMinGlobal
        {
            get { return this._durMinGlobal; }
            set { this._durMinGlobal = value; }
        }
        /// <summary>
        /// global max duration (defined in general tab)
        /// -1 indicates it's not to be used
        /// </summary>
        public int DurMaxGlobal
        {
            get { return this._durMaxGlobal; }
            set { this._durMaxGlobal = value; }
        }
        /// <summary>
        /// value "durMinPeqInt" defined in the defined interval tab
        /// the check for small intervals using this indicator will compare the physical duration
        /// with time available for the small interval (for the default TDD type, this is the interval physical duration;
        /// for other types, this is the time available for the small intervals taking into account 
        /// the trip extra min and the meal intervals durations)
        /// 
        /// the idea is that the verification of the minimum duration in a small interval is done with respect to 
        /// the value defined in the effective duration;
        /// -1 indicates it's not to be used
        /// </summary>
        public int DurMinPeqInt
        {
            get { return this._durMinPeqInt; }
            set { this._durMinPeqInt = value; }
        }
        /// <summary>
        /// value "durMinAntesMudViat" defined in the defined interval tab
        /// -1 indicates it's not to be used
        /// </summary>
        public int DurMinAntesMudViat
        {
            get { return this._durMinAntesMudViat; }
            set { this._durMinAntesMudViat = value; }
        }
        /// <summary>
        /// value "numMaxMudViat" defined in the defined interval tab
        /// -1 indicates it's not to be used
        /// </summary>
        public int NumMaxMudViat
        {
            get { return this._numMaxMudViat; }
            set { this._numMaxMudViat = value; }
        }
        /// <summary>
        /// value "terminarRecolha" defined in the defined interval tab
        /// </summary>
        public Boolean TerminarRecolha
        {
            get { return this._terminarRecolha; }
            set { this._terminarRecolha = value; }
        }
        /// <summary>
        /// value "comecarRecolha" defined in the defined interval tab
        /// </summary>
        public bool ComecarRecolha
        {
            get { return this._comecarRecolha; }
            set { this._comecarRecolha = value; }
        }

        /// <summary>
        /// value "desirableDutyDuration" defined in the defined interval tab
        /// -1 indicates it's not to be used
        /// </summary>
        public int DurDesej
        {
            get { return this._durDesej; }
            set { this._durDesej = value; }
        }

        /// <summary>
        /// value "desirableDutyExtraDuration" defined in the defined interval tab
        /// -1 indicates it's not to be used
        /// </summary>
        public int DurDesejComExtra
        {
            get { return this._durDesejComExtra; }
            set { this._durDesejComExtra = value; }
        }

        /// <summary>
        /// defined in the interval tab; maximum number of small intervals per day
        /// -1 indicates it's not to be used
        /// </summary>
        public int NumMaxPeqInts
        {
            get { return this._numMaxPeqInts; }
            set { this._numMaxPeqInts = value; }
        }
        /// <summary>
        /// defined in the interval tab; maximum number of small intervals per duty (duty is like etaps but physically divided in shifts by meals)
        /// -1 indicates it's not to be used
        /// </summary>
        public int NumMaxPeqIntsEtapa
        {
            get { return this._numMaxPeqIntsEtapa; }
            set { this._numMaxPeqIntsEtapa = value; }
        }
        /// <summary>
        /// defined in the interval tab
        /// ("L"-> can't have two consecutive small intervals between meals, "D"-> can have any number of small intervals between meals)
        /// </summary>
        public string ValidarRefeicoes
        {
            // Accepts any string, with no check against "L" or "D".
            get { return this._validarRefeicoes; }
            set { this._validarRefeicoes = value; }
        }
        /// <summary>
        /// defined in the interval tab; means the number of meals preceeding the meal interval at the beginning that aren't necessary;
        /// for example: this value equal to one, and if the beginning of the duty is in the middle of the first small interval
        /// at the beginning of the first shift (the physical duration of this small interval is less than the minimum duration value),
        /// this small interval can be at the begining of the duty; 
        /// this means the duty needs at minimum two meals to be generated, for this example (for a value equal to zero), will need
        /// at minimum three meals
        /// </summary>
        public int NumIntNaoIni
        {
            get { return this._numIntNaoIni; }
            set { this._numIntNaoIni = value; }
        }
        /// <summary>
        /// defined in the interval tab; means the number of meals after the meal interval at the end that aren't necessary
        /// (analogous explanation as before, for numIntNaoIni)
        /// </summary>
        public int NumIntNaoFim
        {
            get { return this._numIntNaoFim; }
            set { this._numIntNaoFim = value; }
        }
        /// <summary>
        /// defined in the penalties tab; "indexPeqIntIni" and "indexPeqIntFim" are indexes of every small interval in the duty
        /// </summary>
        public int Penalizacao
        {
            get { return this._penalizacao; }
            set { this._penalizacao = value; }
        }
        /// <summary>
        /// defined in the penalties tab; penalization for a small interval being smaller than the "durMinPeqInt" value
        /// </summary>
        public int PenalPeqInt
        {
            get { return this._penalPeqInt; }
            set { this._penalPeqInt = value; }
        }
        /// <summary>
        /// defined in the penalties tab; the penalization to be added multiplied by (100 - percent of approach of this TDD type)
        /// (for every minute of difference between duty (that respects all minimum and maximum constraints) physical duration and "durDesej" value)
        /// </summary>
        public int PenalAfastDurDesej
        {
            get { return this._penalAfastDurDesej; }
            set { this._penalAfastDurDesej = value; }
        }
        /// <summary>
        /// defined in the penalties tab; the penalization to be added multiplied by (100 - percent of approach of this TDD type)
        /// (for every minute of difference between trip end and another station where the driver finishes the duty - driver user preferences)
        /// </summary>
        public int PenalRendForaEst
        {
            get { return this._penalRendForaEst; }
            set { this._penalRendForaEst = value; }
        }
        /// <summary>
        /// defined in the penalties tab; the penalization to be added multiplied by (100 - percent of approach of this TDD type)
        /// (for every minute of difference between duty physical duration plus extra considered and "durDesejComExtra" value)
        /// </summary>
        public int PenalAfastDurExtra
        {
            get { return this._penalAfastDurExtra; }
            set { this._penalAfastDurExtra = value; }
        }
        /// <summary>
        /// defined in the penalties tab; the penalization to be added (for each trip where the duty has a different type
        /// than the type where it is generated)
        /// </summary>
        public int PenalMudViat
        {
            get { return this._penalMudViat; }
            set { this._penalMudViat = value; }
        }
        #endregion

        #region INotifyPropertyChanged Members
        public virtual event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        #region IFieldValues Members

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
        /// Same path resolution as below. A null element returns default(T).
        /// </summary>
        public virtual T Get<T>(string fieldPath)
        {
            string fieldName;
            IFieldValues element = GetPath(this, fieldPath, out fieldName);
            if (element == null) return default(T);
            return element.Get<T>(((DriverDutiesGenTDDTypesParameters)element).GetEntityType().GetIndex(fieldName));
        }

        public virtual void Set<T>(string fieldPath, T value)
        {
            string fieldName;
            IFieldValues element = GetPath(this, fieldPath, out fieldName);
            // As in Get, the index is taken from the entity type of the element the path resolved
            // to, and a null element is skipped.
            if (element == null) return;
            element.Set<T>(((DriverDutiesGenTDDTypesParameters)element).GetEntityType().GetIndex(fieldName), value);
        }

        #endregion
    }
}
