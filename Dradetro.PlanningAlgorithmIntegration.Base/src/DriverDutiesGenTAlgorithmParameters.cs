using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Collections.ObjectModel;
using Microsoft.Practices.EnterpriseLibrary.Validation;
using Microsoft.Practices.EnterpriseLibrary.Validation.Validators;
using Dradetro.FieldValues;
using Dradetro.FieldValues.Base;

namespace Dradetro.PlanningAlgorithmIntegration.Base
{
    /// <summary>
    /// A class to store the parameters used by the algorithm engine.
    /// </summary>
    [HasSelfValidation]
    [DataContract(Name = "DriverDutiesGenTAlgorithmParameters", Namespace = "Dradetro.PlanningAlgorithmIntegration.Base")]
    public partial class DriverDutiesGenTAlgorithmParameters : AlgorithmParameters, INotifyPropertyChanged, IFieldValues
    {
        #region Fields

        private int _generations;
        private int _runs;
        /// <summary>
        /// A null seed is allowed and passes validation; only non-null values of zero or below are
        /// rejected.
        /// </summary>
        private int? _seed;
        private bool _aggregatedModelIsActive;
        private bool _nonDominatedSolutionsModelIsActive;
        private bool _allowOvercoversIsActive;
        private double? _ovProbability;
        private int? _ovMaxIndDur;
        private int? _ovMaxTotalDur;
        private int? _ovMaxNumber;

        /// <summary>
        /// Cached views of the duty type list split by IsActive, filled by SetupGenerateParameters.
        /// </summary>
        private ObservableCollection<DriverDutiesGenTDDTypesParameters> _activeDDTs = new ObservableCollection<DriverDutiesGenTDDTypesParameters>();
        private ObservableCollection<DriverDutiesGenTDDTypesParameters> _inactiveDDTs = new ObservableCollection<DriverDutiesGenTDDTypesParameters>();

        private int _generationsDfVal = 100;
        private int _runsDfVal = 1;
        private int? _seedDfVal = null;

        private bool _aggregatedModelIsActiveDfVal = false;
        private bool _nonDominatedSolutionsModelIsActiveDfVal = true;
        private bool _allowOvercoversIsActiveDfVal = false;
        private double _ovProbabilityDfVal = 0.01;
        private int _ovMaxIndDurDfVal = 60;
        private int _ovMaxTotalDurDfVal = 60;
        private int _ovMaxNumberDfVal = 1;

        private int _populationDimension;
        private int _individualsPerRunPerc;
        private double _elementsExtPopPerc;
        private double _tempDecreaseRate;
        private double _gapBetweenGenerations;
        private double _popMinDistance;
        private double _popMinEntropy;
        private int _generationsNoWithConstantTemp;
        private double _unionCrossingProb;
        private double _twoPointsCrossingProb;
        private double _swapCrossingProb;
        private int _unionCrossingProbUnit;
        private int _twoPointsCrossingProbUnit;
        private int _swapCrossingProbUnit;
        private string[] _crossingProbabilitiesUnits;
        private double _improveMutationProb;
        private double _destroyMutationProb;
        private double _destRateMutationProb;
        private double _emptyMutationProb;
        private double _shiftsMutationProb;
        private bool _dynamicCrossingIsActive;
        private bool _duplicatesIsActive;
        private bool _dutyDeslTimeIsActive;
        private bool _minimizeShiftsIsActive;
        private bool _useClustering;
        private int _solutionSelection;
        private int _distanceBetweenSolutions;
        private int _driverDutyTypes;
        private string[] _solutionSelectionVals;
        private string[] _distanceBetweenSolutionVals;
        private string[] _driverDutyTypesVals;
        private List<DriverDutiesGenTDDTypesParameters> _driverDutyTypesList;

        private int _populationDimensionDfVal = 100;
        private int _individualsPerRunPercDfVal = 0;
        private double _elementsExtPopPercDfVal = 0.05;
        private double _tempDecreaseRateDfVal = 0.99;
        private double _gapBetweenGenerationsDfVal = 0.5;
        private double _popMinDistanceDfVal = 0.25;
        private double _popMinEntropyDfVal = 0.25;
        private int _generationsNoWithConstantTempDfVal = 10;
        private double _unionCrossingProbDfVal = 0.4;
        private double _twoPointsCrossingProbDfVal = 0.4;
        private double _swapCrossingProbDfVal = 0.6;
        private int _unionCrossingProbUnitDfVal = 0;
        private int _twoPointsCrossingProbUnitDfVal = 0;
        private int _swapCrossingProbUnitDfVal = 0;
        private double _improveMutationProbDfVal = 0.01;
        private double _destroyMutationProbDfVal = 0.01;
        private double _destRateMutationProbDfVal = 0.2;
        private double _emptyMutationProbDfVal = 0.5;
        private double _shiftsMutationProbDfVal = 0.5;

        private bool _dynamicCrossingIsActiveDfVal = true;
        private bool _duplicatesIsActiveDfVal = true;
        private bool _dutyDeslTimeIsActiveDfVal = true;
        private bool _minimizeShiftsIsActiveDfVal = false;

        private int _solutionSelectionDfVal = 0;
        private int _distanceBetweenSolutionsDfVal = 0;
        private int _driverDutyTypesDfVal = 2;

        private bool _leftoversNoIsActive;
        private bool _dutiesNoIsActive;
        private bool _uncoveredScheduleDurIsActive;
        private bool _avgWantedDurationDeviationPercIsActive;
        private bool _dutyCostIsActive;
        private bool _runsNoIsActive;
        private bool _dutyTypeDurationIsActive;
        private bool _dutyTypePenaltyIsActive;
        private bool _leftoversDurationIsActive;

        private int _leftoversNoVal;
        private int _dutiesNoVal;
        private int _uncoveredScheduleDurVal;
        private int _avgWantedDurationDeviationPercVal;
        private int _dutyCostVal;
        private int _runsNoVal;
        private int _dutyTypeDurationVal;
        private int _dutyTypePenaltyVal;
        private int _leftoversDurationVal;
        private int _maxDutyCost;
        private int _maxDutyPen;
        private int _wantedAvgDur;
        private int _penaltyPerLeftOv;
        private int _penaltyRatePerLeft;
        private int _costPerDutyMin;
        private int _costPerLeftOvMin;
        private int _fixedLeftOvCost;
        private bool _addPenaltyToDutyCostIsActive;
        private int _maxLeftovDur;

        private bool _leftoversNoIsActiveDfVal = true;
        private bool _dutiesNoIsActiveDfVal = false;
        private bool _uncoveredScheduleDurIsActiveDfVal = true;
        private bool _avgWantedDurationDeviationPercIsActiveDfVal = false;
        private bool _dutyCostIsActiveDfVal = false;
        private bool _runsNoIsActiveDfVal = false;
        private bool _dutyTypeDurationIsActiveDfVal = false;
        private bool _dutyTypePenaltyIsActiveDfVal = false;
        private bool _leftoversDurationIsActiveDfVal = false;
        private int _leftoversNoValDfVal = 0;
        /// <summary>
        /// A default of -1 is used for every criterion that starts inactive. LeftoversNo and
        /// UncoveredScheduleDur, which start active, default to 0.
        /// </summary>
        private int _dutiesNoValDfVal = -1;
        private int _uncoveredScheduleDurValDfVal = 0;
        private int _avgWantedDurationDeviationPercValDfVal = -1;
        private int _dutyCostValDfVal = -1;
        private int _runsNoValDfVal = -1;
        private int _dutyTypeDurationValDfVal = -1;
        private int _dutyTypePenaltyValDfVal = -1;
        private int _leftoversDurationValDfVal = -1;

        private int _maxDutyCostDfVal = 0;
        private int _maxDutyPenDfVal = 0;
        /// <summary>
        /// This is in seconds, as the property summary states: 24000 s is 400 minutes, or 6 h 40
        /// min.
        /// </summary>
        private int _wantedAvgDurDfVal = 24000;
        private int _penaltyPerLeftOvDfVal = 10;
        private int _penaltyRatePerLeftDfVal = 1;
        private int _costPerDutyMinDfVal = 30;
        private int _costPerLeftOvMinDfVal = 60;
        private int _fixedLeftOvCostDfVal = 0;

        private bool _addPenaltyToDutyCostIsActiveDfVal = true;
        /// <summary>
        /// 18000 s is 5 hours. It is a time field, like the wanted average duration.
        /// </summary>
        private int _maxLeftovDurDfVal = 18000;

        private bool _minMaxDurationsIsActive;
        private bool _avgDurationIsActive;
        private int? _avgDurationVal;
        private int? _minDuration;
        private int _minDurationPenaltyLevel;
        private int? _maxDuration;
        private int _maxDurationPenaltyLevel;
        private int _deviationByExcessPenaltyLevel;
        private int _deviationByFaultPenaltyLevel;

        private int _lunchTimeMin;
        private int _lunchTimeMax;
        private int _dinnerTimeMin;
        private int _dinnerTimeMax;
        private int _nightPeriodMin;
        private int _nightPeriodMax;

        private int _maxDayOverTime;
        private int _maxNightOverTime;
        private int _firstDayOverTimeDur;

        private int _lunchCost;
        private int _dinnerCost;
        private int _additionalHourCostMealTime;
        private int _extraHourCostFirstOverTimeDayPeriod;
        private int _extraHourCostSecondOverTimeDayPeriod;
        private int _extraHourCostNormalNightPeriod;
        private int _extraHourCostOverTimeNightPeriod;

        private int _driverCost;

        private bool _minMaxDurationsIsActiveDfVal = true;
        private bool _avgDurationIsActiveDfVal = false;
        private int _avgDurationValDfVal = 0;
        private int _minDurationDfVal = 0;
        private int _minDurationPenaltyLevelDfVal = 0;
        private int _maxDurationDfVal = 0;
        private int _maxDurationPenaltyLevelDfVal = 0;
        private int _deviationByExcessPenaltyLevelDfVal = 0;
        private int _deviationByFaultPenaltyLevelDfVal = 0;

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor of the class.
        /// </summary>
        public DriverDutiesGenTAlgorithmParameters()
            : base()
        {
            // The defaults are applied through the property setters, so a PropertyChanged event is
            // raised for each one. No handler can be attached yet during construction.
            SetupAllParameters();
        }

        #endregion

        #region Properties

        #region General

        /// <summary>
        /// Number of generations for which the algorithm is applied.
        /// </summary>
        [NotNullValidator(MessageTemplate = "0$Parameters_DDAGenerationsEmptyError")]
        [RangeValidator(1, RangeBoundaryType.Inclusive, Int32.MaxValue, RangeBoundaryType.Inclusive, MessageTemplate = "1$Parameters_DDAGenerationsRangeError")]
        [DataMember]
        public int DDAGenerations
        {
            // The NotNull validator on a non-nullable int can never fail. The range validator
            // requires a value of at least 1.
            get { return _generations; }
            set { _generations = value; OnPropertyChanged("DDAGenerations"); }
        }

        /// <summary>
        /// Number of times to run the algorithm.
        /// </summary>
        [DataMember]
        [NotNullValidator(MessageTemplate = "0$Parameters_DDARunsEmptyError")]
        [RangeValidator(1, RangeBoundaryType.Inclusive, Int32.MaxValue, RangeBoundaryType.Inclusive, MessageTemplate = "1$Parameters_DDARunsRangeError")]
        public int DDARuns
        {
            get { return _runs; }
            set { _runs = value; OnPropertyChanged("DDARuns"); }
        }

        /// <summary>
        /// Seed used for the pseudorandom number generator.
        /// </summary>
        [DataMember]
        public int? DDASeed
        {
            get { return _seed; }
            set { _seed = value; OnPropertyChanged("DDASeed"); }
        }

        /// <summary>
        /// Whether the aggregated objectives model is active or not.
        /// </summary>
        [DataMember]
        public bool DDAAggregatedModelIsActive
        {
            get { return _aggregatedModelIsActive; }
            set { _aggregatedModelIsActive = value; OnPropertyChanged("DDAAggregatedModelIsActive"); }
        }

        /// <summary>
        /// Whether the non-dominated solutions model is active or not.
        /// </summary>
        [DataMember]
        public bool DDANonDominatedSolutionsModelIsActive
        {
            get { return _nonDominatedSolutionsModelIsActive; }
            set { _nonDominatedSolutionsModelIsActive = value; OnPropertyChanged("DDANonDominatedSolutionsModelIsActive"); }
        }

        /// <summary>
        /// Whether we allow overcovers or not.
        /// </summary>
        [DataMember]
        public bool DDAallowOvercoversIsActive
        {
            get { return _allowOvercoversIsActive; }
            set { _allowOvercoversIsActive = value; OnPropertyChanged("DDAallowOvercoversIsActive"); }
        }

        /// <summary>
        /// The probability of applying an overcover activity creator in each attempt 
        /// to generate a new driver duty.
        /// </summary>
        [DataMember]
        public double? DDAOvProbability
        {
            get { return _ovProbability; }
            set { _ovProbability = value; OnPropertyChanged("DDAOvProbability"); }
        }

        /// <summary>
        /// The maximum duration of an individual overcover activity.
        /// </summary>
        [DataMember]
        public int? DDAOvMaxIndDur
        {
            get { return _ovMaxIndDur; }
            set { _ovMaxIndDur = value; OnPropertyChanged("DDAOvMaxIndDur"); }
        }

        /// <summary>
        /// The maximum duration of an overcover activity.
        /// </summary>
        [DataMember]
        public int? DDAOvMaxTotalDur
        {
            get { return _ovMaxTotalDur; }
            set { _ovMaxTotalDur = value; OnPropertyChanged("DDAOvMaxTotalDur"); }
        }

        /// <summary>
        /// The maximum number of overcover activities.
        /// </summary>
        [DataMember]
        public int? DDAOvMaxNumber
        {
            get { return _ovMaxNumber; }
            set { _ovMaxNumber = value; OnPropertyChanged("DDAOvMaxNumber"); }
        }
        #endregion
        #region Algorithm Parameters

        /// <summary>
        /// The population dimension of driver duty .
        /// </summary>
        [DataMember]
        public int DDAPopulationDimension
        {
            get { return _populationDimension; }
            set
            {
                _populationDimension = value;

                OnPropertyChanged("DDAPopulationDimension");
            }
        }

        /// <summary>
        /// The percentage to fill the population.
        /// </summary>
        [DataMember]
        public int DDAIndividualsPerRunPerc
        {
            get { return _individualsPerRunPerc; }
            set { _individualsPerRunPerc = value; OnPropertyChanged("DDAIndividualsPerRunPerc"); }
        }

        /// <summary>
        /// The percentage for the raking of individuals.
        /// </summary>
        [DataMember]
        public double DDAElementsExtPopPerc
        {
            get { return _elementsExtPopPerc; }
            set { _elementsExtPopPerc = value; OnPropertyChanged("DDAElementsExtPopPerc"); }
        }

        /// <summary>
        /// The rate at which T decreases.
        /// </summary>
        [DataMember]
        public double DDATempDecreaseRate
        {
            get { return _tempDecreaseRate; }
            set { _tempDecreaseRate = value; OnPropertyChanged("DDATempDecreaseRate"); }
        }

        /// <summary>
        /// The percentage of population renewal between subsequent generations.
        /// </summary>
        [DataMember]
        public double DDAGapBetweenGenerations
        {
            get { return _gapBetweenGenerations; }
            set { _gapBetweenGenerations = value; OnPropertyChanged("DDAGapBetweenGenerations"); }
        }

        /// <summary>
        /// The value of the constant used to define if an individual is close to 
        /// any individual of the population.
        /// </summary>
        [DataMember]
        public double DDAPopMinDistance
        {
            get { return _popMinDistance; }
            set { _popMinDistance = value; OnPropertyChanged("DDAPopMinDistance"); }
        }

        /// <summary>
        /// The value of the constant used to define if an individual is close to 
        /// the population.
        /// </summary>
        [DataMember]
        public double DDAPopMinEntropy
        {
            get { return _popMinEntropy; }
            set { _popMinEntropy = value; OnPropertyChanged("DDAPopMinEntropy"); }
        }

        /// <summary>
        /// The number of generations with constant temperature.
        /// </summary>
        [DataMember]
        [NotNullValidator(MessageTemplate = "0$Parameters_DDAGenerationsNoWithConstantTempEmptyError")]
        [RangeValidator(0, RangeBoundaryType.Inclusive, Int32.MaxValue, RangeBoundaryType.Inclusive, MessageTemplate = "1$Parameters_DDAGenerationsNoWithConstantTempRangeError")]
        public int DDAGenerationsNoWithConstantTemp
        {
            // Zero is allowed here. Validate also requires this value to be no greater than the
            // number of generations.
            get { return _generationsNoWithConstantTemp; }
            set { _generationsNoWithConstantTemp = value; OnPropertyChanged("DDAGenerationsNoWithConstantTemp"); }
        }

        /// <summary>
        /// The probability of union crossing (given the dynamic crossing do not applied).
        /// </summary>
        [DataMember]
        public double DDAUnionCrossingProb
        {
            get { return _unionCrossingProb; }
            set { _unionCrossingProb = value; OnPropertyChanged("DDAUnionCrossingProb"); }
        }

        /// <summary>
        /// The probability of two points crossing (given the dynamic crossing do not applied).
        /// </summary>
        [DataMember]
        public double DDATwoPointsCrossingProb
        {
            get { return _twoPointsCrossingProb; }
            set { _twoPointsCrossingProb = value; OnPropertyChanged("DDATwoPointsCrossingProb"); }
        }

        /// <summary>
        /// The probability of swap crossing (given the dynamic crossing do not applied).
        /// </summary>
        [DataMember]
        public double DDASwapCrossingProb
        {
            get { return _swapCrossingProb; }
            set { _swapCrossingProb = value; OnPropertyChanged("DDASwapCrossingProb"); }
        }

        /// <summary>
        /// The union crossing probability unit.
        /// </summary>
        [DataMember]
        public int DDAUnionCrossingProbUnit
        {
            get { return _unionCrossingProbUnit; }
            set { _unionCrossingProbUnit = value; OnPropertyChanged("DDAUnionCrossingProbUnit"); }
        }

        /// <summary>
        /// The two points crossing probability unit.
        /// </summary>
        [DataMember]
        public int DDATwoPointsCrossingProbUnit
        {
            get { return _twoPointsCrossingProbUnit; }
            set { _twoPointsCrossingProbUnit = value; OnPropertyChanged("DDATwoPointsCrossingProbUnit"); }
        }

        /// <summary>
        /// The swap crossing probability unit.
        /// </summary>
        [DataMember]
        public int DDASwapCrossingProbUnit
        {
            get { return _swapCrossingProbUnit; }
            set { _swapCrossingProbUnit = value; OnPropertyChanged("DDASwapCrossingProbUnit"); }
        }

        [DataMember]
        public string[] DDACrossingProbabilitiesUnits
        {
            get { return _crossingProbabilitiesUnits; }
            set { _crossingProbabilitiesUnits = value; OnPropertyChanged("DDACrossingProbabilitiesUnits"); }
        }

        /// <summary>
        /// The improve mutation probability.
        /// </summary>
        [DataMember]
        public double DDAImproveMutationProb
        {
            get { return _improveMutationProb; }
            set { _improveMutationProb = value; OnPropertyChanged("DDAImproveMutationProb"); }
        }

        /// <summary>
        /// The destroy mutation probability.
        /// </summary>
        [DataMember]
        public double DDADestroyMutationProb
        {
            get { return _destroyMutationProb; }
            set { _destroyMutationProb = value; OnPropertyChanged("DDADestroyMutationProb"); }
        }

        /// <summary>
        /// The destruction rate mutation probability.
        /// </summary>
        [DataMember]
        public double DDADestRateMutationProb
        {
            get { return _destRateMutationProb; }
            set { _destRateMutationProb = value; OnPropertyChanged("DDADestRateMutationProb"); }
        }

        /// <summary>
        /// The empty mutation probability.
        /// </summary>
        [DataMember]
        public double DDAEmptyMutationProb
        {
            get { return _emptyMutationProb; }
            set { _emptyMutationProb = value; OnPropertyChanged("DDAEmptyMutationProb"); }
        }

        /// <summary>
        /// The shifts skimming probability.
        /// </summary>
        [DataMember]
        public double DDAShiftsMutationProb
        {
            get { return _shiftsMutationProb; }
            set { _shiftsMutationProb = value; OnPropertyChanged("DDAShiftsMutationProb"); }
        }

        /// <summary>
        /// The dynamic crossing is active.
        /// </summary>
        [DataMember]
        public bool DDADynamicCrossingIsActive
        {
            get { return _dynamicCrossingIsActive; }
            set { _dynamicCrossingIsActive = value; OnPropertyChanged("DDADynamicCrossingIsActive"); }
        }

        /// <summary>
        /// The duplicates are active (and thus, population with duplicates).
        /// </summary>
        [DataMember]
        public bool DDADuplicatesIsActive
        {
            get { return _duplicatesIsActive; }
            set { _duplicatesIsActive = value; OnPropertyChanged("DDADuplicatesIsActive"); }
        }

        /// <summary>
        /// Whether we use or not the minimal relief work component that a driver dutry may have.
        /// </summary>
        [DataMember]
        public bool DDADutyDeslTimeIsActive
        {
            get { return _dutyDeslTimeIsActive; }
            set { _dutyDeslTimeIsActive = value; OnPropertyChanged("DDADutyDeslTimeIsActive"); }
        }

        /// <summary>
        /// Whether we want to reduce the number of shifts when generating a driver duty.
        /// </summary>
        [DataMember]
        public bool DDAMinimizeShiftsIsActive
        {
            get { return _minimizeShiftsIsActive; }
            set { _minimizeShiftsIsActive = value; OnPropertyChanged("DDAMinimizeShiftsIsActive"); }
        }

        /// <summary>
        /// The solution selection.
        /// </summary>
        [DataMember]
        public int DDASolutionSelection
        {
            get { return _solutionSelection; }
            set { _solutionSelection = value; OnPropertyChanged("DDASolutionSelection"); }
        }

        /// <summary>
        /// The solution distance type.
        /// </summary>
        [DataMember]
        public int DDADistanceBetweenSolutions
        {
            get { return _distanceBetweenSolutions; }
            set { _distanceBetweenSolutions = value; OnPropertyChanged("DDADistanceBetweenSolutions"); }
        }

        /// <summary>
        /// The driver duty types to be considered.
        /// </summary>
        [DataMember]
        public int DDADriverDutyTypes
        {
            get { return _driverDutyTypes; }
            set { _driverDutyTypes = value; OnPropertyChanged("DDADriverDutyTypes"); }
        }

        /// <summary>
        /// The solution selection types.
        /// </summary>
        [DataMember]
        public string[] DDASolutionSelectionVals
        {
            get { return _solutionSelectionVals; }
            set { _solutionSelectionVals = value; OnPropertyChanged("DDASolutionSelectionVals"); }
        }

        /// <summary>
        /// The solution distance types.
        /// </summary>
        [DataMember]
        public string[] DDADistanceBetweenSolutionVals
        {
            get { return _distanceBetweenSolutionVals; }
            set { _distanceBetweenSolutionVals = value; OnPropertyChanged("DDADistanceBetweenSolutionVals"); }
        }

        /// <summary>
        /// The driver duty types to be considered.
        /// </summary>
        [DataMember]
        public string[] DDADriverDutyTypesVals
        {
            get { return _driverDutyTypesVals; }
            set { _driverDutyTypesVals = value; OnPropertyChanged("DDADriverDutyTypesVals"); }
        }

        [DataMember]
        public List<DriverDutiesGenTDDTypesParameters> DDADriverDutyTypesList
        {
            get
            {
                // Created lazily so that callers never see null, even after the list has been set
                // to null or a deserialized object has no list.
                if (_driverDutyTypesList == null)
                    _driverDutyTypesList = new List<DriverDutiesGenTDDTypesParameters>();

                return _driverDutyTypesList;
            }
            set { _driverDutyTypesList = value; OnPropertyChanged("DDADriverDutyTypesList"); }
        }
        #endregion
        #region Solution Evaluation Criteria

        /// <summary>
        /// Whether the "LeftoversNo" criterion is active or not.
        /// </summary>
        [DataMember]
        public bool DDALeftoversNoIsActive
        {
            get { return _leftoversNoIsActive; }
            set
            {
                _leftoversNoIsActive = value;

                OnPropertyChanged("DDALeftoversNoIsActive");
            }
        }

        /// <summary>
        /// Whether the "DutiesNo" criterion is active or not.
        /// </summary>
        [DataMember]
        public bool DDADutiesNoIsActive
        {
            get { return _dutiesNoIsActive; }
            set
            {
                _dutiesNoIsActive = value;

                OnPropertyChanged("DDADutiesNoIsActive");
            }
        }

        /// <summary>
        /// Whether the "UncoveredScheduleDur" criterion is active or not.
        /// </summary>
        [DataMember]
        public bool DDAUncoveredScheduleDurIsActive
        {
            get { return _uncoveredScheduleDurIsActive; }
            set
            {
                _uncoveredScheduleDurIsActive = value;

                OnPropertyChanged("DDAUncoveredScheduleDurIsActive");
            }
        }

        /// <summary>
        /// Whether the "AvgWantedDurationDeviation" criterion is active or not.
        /// </summary>
        [DataMember]
        public bool DDAAvgWantedDurationDeviationPercIsActive
        {
            get { return _avgWantedDurationDeviationPercIsActive; }
            set
            {
                _avgWantedDurationDeviationPercIsActive = value;

                OnPropertyChanged("DDAAvgWantedDurationDeviationPercIsActive");
            }
        }

        /// <summary>
        /// Whether the "DutyCost" criterion is active or not.
        /// </summary>
        [DataMember]
        public bool DDADutyCostIsActive
        {
            get { return _dutyCostIsActive; }
            set
            {
                _dutyCostIsActive = value;

                OnPropertyChanged("DDADutyCostIsActive");
            }
        }

        /// <summary>
        /// Whether the "RunsNo" criterion is active or not.
        /// </summary>
        [DataMember]
        public bool DDARunsNoIsActive
        {
            get { return _runsNoIsActive; }
            set
            {
                _runsNoIsActive = value;

                OnPropertyChanged("DDARunsNoIsActive");
            }
        }

        /// <summary>
        /// Whether the "DutyTypeDuration" criterion is active or not.
        /// </summary>
        [DataMember]
        public bool DDADutyTypeDurationIsActive
        {
            get { return _dutyTypeDurationIsActive; }
            set
            {
                _dutyTypeDurationIsActive = value;

                OnPropertyChanged("DDADutyTypeDurationIsActive");
            }
        }

        /// <summary>
        /// Whether the "DutyTypePenalty" criterion is active or not.
        /// </summary>
        [DataMember]
        public bool DDADutyTypePenaltyIsActive
        {
            get { return _dutyTypePenaltyIsActive; }
            set
            {
                _dutyTypePenaltyIsActive = value;

                OnPropertyChanged("DDADutyTypePenaltyIsActive");
            }
        }

        /// <summary>
        /// Whether the "LeftoversDuration" criterion is active or not.
        /// </summary>
        [DataMember]
        public bool DDALeftoversDurationIsActive
        {
            get { return _leftoversDurationIsActive; }
            set
            {
                _leftoversDurationIsActive = value;

                OnPropertyChanged("DDALeftoversDurationIsActive");
            }
        }

        /// <summary>
        /// The value for the "LeftoversNo" criterion.
        /// </summary>
        [DataMember]
        public int DDALeftoversNoVal
        {
            get { return _leftoversNoVal; }
            set
            {
                _leftoversNoVal = value;

                OnPropertyChanged("DDALeftoversNoVal");
            }
        }

        /// <summary>
        /// The value for the "DutiesNo" criterion.
        /// </summary>
        [DataMember]
        public int DDADutiesNoVal
        {
            get { return _dutiesNoVal; }
            set
            {
                _dutiesNoVal = value;

                OnPropertyChanged("DDADutiesNoVal");
            }
        }

        /// <summary>
        /// The value for the "UncoveredScheduleDur" criterion.
        /// </summary>
        [DataMember]
        public int DDAUncoveredScheduleDurVal
        {
            get { return _uncoveredScheduleDurVal; }
            set
            {
                _uncoveredScheduleDurVal = value;

                OnPropertyChanged("DDAUncoveredScheduleDurVal");
            }
        }

        /// <summary>
        /// The value for the "AvgWantedDurationDeviation" criterion.
        /// </summary>
        [DataMember]
        public int DDAAvgWantedDurationDeviationPercVal
        {
            get { return _avgWantedDurationDeviationPercVal; }
            set
            {
                _avgWantedDurationDeviationPercVal = value;

                OnPropertyChanged("DDAAvgWantedDurationDeviationPercVal");
            }
        }

        /// <summary>
        /// The value for the "DutyCost" criterion.
        /// </summary>
        [DataMember]
        public int DDADutyCostVal
        {
            get { return _dutyCostVal; }
            set
            {
                _dutyCostVal = value;

                OnPropertyChanged("DDADutyCostVal");
            }
        }

        /// <summary>
        /// The value for the "RunsNo" criterion.
        /// </summary>
        [DataMember]
        public int DDARunsNoVal
        {
            get { return _runsNoVal; }
            set
            {
                _runsNoVal = value;

                OnPropertyChanged("DDARunsNoVal");
            }
        }

        /// <summary>
        /// The value for the "DutyTypeDuration" criterion.
        /// </summary>
        [DataMember]
        public int DDADutyTypeDurationVal
        {
            get { return _dutyTypeDurationVal; }
            set
            {
                _dutyTypeDurationVal = value;

                OnPropertyChanged("DDADutyTypeDurationVal");
            }
        }

        /// <summary>
        /// The value for the "DutyTypePenalty" criterion.
        /// </summary>
        [DataMember]
        public int DDADutyTypePenaltyVal
        {
            get { return _dutyTypePenaltyVal; }
            set
            {
                _dutyTypePenaltyVal = value;

                OnPropertyChanged("DDADutyTypePenaltyVal");
            }
        }

        /// <summary>
        /// The value for the "LeftoversDuration" criterion.
        /// </summary>
        [DataMember]
        public int DDALeftoversDurationVal
        {
            get { return _leftoversDurationVal; }
            set
            {
                _leftoversDurationVal = value;

                OnPropertyChanged("DDALeftoversDurationVal");
            }
        }

        /// <summary>
        /// The maximum duty cost allowed.
        /// </summary>
        [NotNullValidator(MessageTemplate = "0$Parameters_DDACriteriaParamsMaxDutyCostEmptyError")]
        [DataMember]
        public int DDACriteriaParamsMaxDutyCost
        {
            get { return _maxDutyCost; }
            set { _maxDutyCost = value; OnPropertyChanged("DDACriteriaParamsMaxDutyCost"); }
        }

        /// <summary>
        /// The maximum penalty per duty allowed.
        /// </summary>
        [NotNullValidator(MessageTemplate = "0$Parameters_DDACriteriaParamsMaxDutyPenEmptyError")]
        [DataMember]
        public int DDACriteriaParamsMaxDutyPen
        {
            get { return _maxDutyPen; }
            set { _maxDutyPen = value; OnPropertyChanged("DDACriteriaParamsMaxDutyPen"); }
        }

        /// <summary>
        /// The value of the desired/wanted average duration (in seconds).
        /// </summary>
        [DataMember]
        [NotNullValidator(MessageTemplate = "0$Parameters_DDACriteriaParamsWantedAvgDurEmptyError")]
        public int DDACriteriaParamsWantedAvgDur
        {
            get { return _wantedAvgDur; }
            set { _wantedAvgDur = value; OnPropertyChanged("DDACriteriaParamsWantedAvgDur"); }
        }

        /// <summary>
        /// The penalty per each (uncovered) left over activity.
        /// </summary>
        [DataMember]
        [NotNullValidator(MessageTemplate = "0$Parameters_DDACriteriaParamsPenaltyPerLeftOvEmptyError")]
        public int DDACriteriaParamsPenaltyPerLeftOv
        {
            get { return _penaltyPerLeftOv; }
            set { _penaltyPerLeftOv = value; OnPropertyChanged("DDACriteriaParamsPenaltyPerLeftOv"); }
        }

        /// <summary>
        /// The penalty rate per left over activity.
        /// </summary>
        [NotNullValidator(MessageTemplate = "0$Parameters_DDACriteriaParamsPenaltyRatePerLeftEmptyError")]
        [DataMember]
        public int DDACriteriaParamsPenaltyRatePerLeft
        {
            get { return _penaltyRatePerLeft; }
            set { _penaltyRatePerLeft = value; OnPropertyChanged("DDACriteriaParamsPenaltyRatePerLeft"); }
        }

        /// <summary>
        /// The cost per driver duty in minute.
        /// </summary>
        [NotNullValidator(MessageTemplate = "0$Parameters_DDACriteriaParamsCostPerDutyMinEmptyError")]
        [DataMember]
        public int DDACriteriaParamsCostPerDutyMin
        {
            get { return _costPerDutyMin; }
            set { _costPerDutyMin = value; OnPropertyChanged("DDACriteriaParamsCostPerDutyMin"); }
        }

        /// <summary>
        /// The cost of a left over per minute.
        /// </summary>
        [NotNullValidator(MessageTemplate = "0$Parameters_DDACriteriaParamsCostPerLeftOvMinEmptyError")]
        [DataMember]
        public int DDACriteriaParamsCostPerLeftOvMin
        {
            get { return _costPerLeftOvMin; }
            set { _costPerLeftOvMin = value; OnPropertyChanged("DDACriteriaParamsCostPerLeftOvMin"); }
        }

        /// <summary>
        /// The fixed cost of each work block that remains as left over.
        /// </summary>
        [NotNullValidator(MessageTemplate = "0$Parameters_DDACriteriaParamsFixedLeftOvCostEmptyError")]
        [DataMember]
        public int DDACriteriaParamsFixedLeftOvCost
        {
            get { return _fixedLeftOvCost; }
            set { _fixedLeftOvCost = value; OnPropertyChanged("DDACriteriaParamsFixedLeftOvCost"); }
        }

        /// <summary>
        /// Whether we want to add the penalty to the duty cost or not.
        /// </summary>
        [DataMember]
        public bool DDAAddPenaltyToDutyCostIsActive
        {
            get { return _addPenaltyToDutyCostIsActive; }
            set { _addPenaltyToDutyCostIsActive = value; OnPropertyChanged("DDAAddPenaltyToDutyCostIsActive"); }
        }

        /// <summary>
        /// The maximum left over duration allowed.
        /// </summary>
        [DataMember]
        [NotNullValidator(MessageTemplate = "0$Parameters_DDACriteriaParamsMaxLeftovDurEmptyError")]
        public int DDACriteriaParamsMaxLeftovDur
        {
            get { return _maxLeftovDur; }
            set { _maxLeftovDur = value; OnPropertyChanged("DDACriteriaParamsMaxLeftovDur"); }
        }
        #endregion
        #region Restrictions Uncovered Work Blocks

        /// <summary>
        /// Whether the "MinMaxDurations" restriction is active or not.
        /// </summary>
        [DataMember]
        public bool DDAMinMaxDurationsIsActive
        {
            get { return _minMaxDurationsIsActive; }
            set
            {
                _minMaxDurationsIsActive = value;

                OnPropertyChanged("DDAMinMaxDurationsIsActive");
            }
        }

        /// <summary>
        /// Whether the "AvgDuration" restriction is active or not.
        /// </summary>
        [DataMember]
        public bool DDAAvgDurationIsActive
        {
            get { return _avgDurationIsActive; }
            set
            {
                _avgDurationIsActive = value;

                OnPropertyChanged("DDAAvgDurationIsActive");
            }
        }

        /// <summary>
        /// The value for the "AvgDurationVal" restriction.
        /// </summary>
        [DataMember]
        public int? DDAUncoveredWorkBlocksAvgDurVal
        {
            get { return _avgDurationVal; }
            set
            {
                _avgDurationVal = value;

                OnPropertyChanged("DDAUncoveredWorkBlocksAvgDurVal");
            }
        }

        /// <summary>
        /// The value for the "MinDuration" restriction.
        /// </summary>
        [DataMember]
        public int? DDAMinDuration
        {
            get { return _minDuration; }
            set
            {
                _minDuration = value;

                OnPropertyChanged("DDAMinDuration");
            }
        }

        /// <summary>
        /// The value for the "MinDurationPenaltyLevel" restriction.
        /// </summary>
        [DataMember]
        public int DDAMinDurationPenaltyLevel
        {
            get { return _minDurationPenaltyLevel; }
            set
            {
                _minDurationPenaltyLevel = value;

                OnPropertyChanged("DDAMinDurationPenaltyLevel");
            }
        }

        /// <summary>
        /// The value for the "MaxDuration" restriction.
        /// </summary>
        [DataMember]
        public int? DDAMaxDuration
        {
            get { return _maxDuration; }
            set
            {
                _maxDuration = value;

                OnPropertyChanged("DDAMaxDuration");
            }
        }

        /// <summary>
        /// The value for the "MaxDurationPenaltyLevel" restriction.
        /// </summary>
        [DataMember]
        public int DDAMaxDurationPenaltyLevel
        {
            get { return _maxDurationPenaltyLevel; }
            set
            {
                _maxDurationPenaltyLevel = value;

                OnPropertyChanged("DDAMaxDurationPenaltyLevel");
            }
        }

        /// <summary>
        /// The value for the "DeviationByExcessPenaltyLevelVal" restriction.
        /// </summary>
        [DataMember]
        public int DDADeviationByExcessPenaltyLevel
        {
            get { return _deviationByExcessPenaltyLevel; }
            set
            {
                _deviationByExcessPenaltyLevel = value;

                OnPropertyChanged("DDADeviationByExcessPenaltyLevel");
            }
        }

        /// <summary>
        /// The value for the "DeviationByFaultPenaltyLevelVal" restriction.
        /// </summary>
        [DataMember]
        public int DDADeviationByFaultPenaltyLevel
        {
            get { return _deviationByFaultPenaltyLevel; }
            set
            {
                _deviationByFaultPenaltyLevel = value;

                OnPropertyChanged("DDADeviationByFaultPenaltyLevel");
            }
        }
        #endregion
        #region Generate new Driver Duty parameters
        #region Overtime Parameters
        
        /// <summary>
        /// The minimum duration that a meal activity has to begin.
        /// </summary>
        [DataMember]
        public int DDAGlobalLunchTimeMin
        {
            get { return _lunchTimeMin; }
            set { _lunchTimeMin = value; OnPropertyChanged("DDAGlobalLunchTimeMin"); }
        }

        /// <summary>
        /// The maximum duration that a meal activity can end.
        /// </summary>
        [DataMember]
        public int DDAGlobalLunchTimeMax
        {
            get { return _lunchTimeMax; }
            set { _lunchTimeMax = value; OnPropertyChanged("DDAGlobalLunchTimeMax"); }
        }

        /// <summary>
        /// The minimum duration that a meal activity has to begin.
        /// </summary>
        [DataMember]
        public int DDAGlobalDinnerTimeMin
        {
            get { return _dinnerTimeMin; }
            set { _dinnerTimeMin = value; OnPropertyChanged("DDAGlobalDinnerTimeMin"); }
        }

        /// <summary>
        /// The maximum duration that a meal activity can end.
        /// </summary>
        [DataMember]
        public int DDAGlobalDinnerTimeMax
        {
            get { return _dinnerTimeMax; }
            set { _dinnerTimeMax = value; OnPropertyChanged("DDAGlobalDinnerTimeMax"); }
        }

        /// <summary>
        /// The minimum duration that a work block has to be at night.
        /// </summary>
        [DataMember]
        public int DDAGlobalNightPeriodMin
        {
            get { return _nightPeriodMin; }
            set { _nightPeriodMin = value; OnPropertyChanged("DDAGlobalNightPeriodMin"); }
        }

        /// <summary>
        /// The maximum duration that a work block can hold until being overnight.
        /// </summary>
        [DataMember]
        public int DDAGlobalNightPeriodMax
        {
            get { return _nightPeriodMax; }
            set { _nightPeriodMax = value; OnPropertyChanged("DDAGlobalNightPeriodMax"); }
        }

        /// <summary>
        /// The maximum overtime assigned normally at day.
        /// A value of zero indicates that any overtime is allowed (theoretically the meal minimum time).
        /// </summary>
        [DataMember]
        public int DDAGlobalMaxDayOverTime
        {
            get { return _maxDayOverTime; }
            set { _maxDayOverTime = value; OnPropertyChanged("DDAGlobalMaxDayOverTime"); }
        }

        /// <summary>
        /// The maximum overtime assigned at night.
        /// A value of zero indicates that any overtime is allowed (theoretically the night minimum time).
        /// </summary>
        [DataMember]
        public int DDAGlobalMaxNightOverTime
        {
            get { return _maxNightOverTime; }
            set { _maxNightOverTime = value; OnPropertyChanged("DDAGlobalMaxNightOverTime"); }
        }

        /// <summary>
        /// The maximum overtime assigned at day to the first overtime period.
        /// A value of zero indicates that any overtime is allowed (theoretically the meal minimum time).
        /// </summary>
        [DataMember]
        public int DDAGlobalFirstDayOverTimeDur
        {
            get { return _firstDayOverTimeDur; }
            set { _firstDayOverTimeDur = value; OnPropertyChanged("DDAGlobalFirstDayOverTimeDur"); }
        }
        #endregion
        #region Cost Parameters

        /// <summary>
        /// Meal cost in at day in cents of euros.
        /// </summary>
        [DataMember]
        public int DDAGlobalLunchCost
        {
            get { return _lunchCost; }
            set { _lunchCost = value; OnPropertyChanged("DDAGlobalLunchCost"); }
        }

        /// <summary>
        /// Meal cost in at night in cents of euros.
        /// </summary>
        [DataMember]
        public int DDAGlobalDinnerCost
        {
            get { return _dinnerCost; }
            set { _dinnerCost = value; OnPropertyChanged("DDAGlobalDinnerCost"); }
        }

        /// <summary>
        /// Cost of the meal activity in hours that are not the default meal duration.
        /// </summary>
        [DataMember]
        public int DDAGlobalAdditionalHourCostMealTime
        {
            get { return _additionalHourCostMealTime; }
            set { _additionalHourCostMealTime = value; OnPropertyChanged("DDAGlobalAdditionalHourCostMealTime"); }
        }

        /// <summary>
        /// The extra hour cost of overtime that passes first overtime period. Therefore considered second overtime period.
        /// </summary>
        [DataMember]
        public int DDAGlobalExtraHourCostSecondOverTimeDayPeriod
        {
            get { return _extraHourCostSecondOverTimeDayPeriod; }
            set { _extraHourCostSecondOverTimeDayPeriod = value; OnPropertyChanged("DDAGlobalExtraHourCostSecondOverTimeDayPeriod"); }
        }

        /// <summary>
        /// The extra hour cost of overtime that passes first overtime period.
        /// </summary>
        [DataMember]
        public int DDAGlobalExtraHourCostNormalNightPeriod
        {
            get { return _extraHourCostNormalNightPeriod; }
            set { _extraHourCostNormalNightPeriod = value; OnPropertyChanged("DDAGlobalExtraHourCostNormalNightPeriod"); }
        }

        /// <summary>
        /// The extra hour cost of overtime that passes first night overtime period.
        /// </summary>
        [DataMember]
        public int DDAGlobalExtraHourCostOverTimeNightPeriod
        {
            get { return _extraHourCostOverTimeNightPeriod; }
            set { _extraHourCostOverTimeNightPeriod = value; OnPropertyChanged("DDAGlobalExtraHourCostOverTimeNightPeriod"); }
        }

        /// <summary>
        /// The driver cost per hour.
        /// </summary>
        [DataMember]
        public int DDAGlobalDriverCost
        {
            get { return _driverCost; }
            set { _driverCost = value; OnPropertyChanged("DDAGlobalDriverCost"); }
        }

        #endregion

        [DataMember]
        public ObservableCollection<DriverDutiesGenTDDTypesParameters> DDAActiveDDTs
        {
            get
            {
                // The null check covers deserialization: DataContract serialization skips field
                // initializers, so after a load this collection can be null until first read.
                if (_activeDDTs == null)
                    _activeDDTs = new ObservableCollection<DriverDutiesGenTDDTypesParameters>();

                return _activeDDTs;
            }
            set { _activeDDTs = value; OnPropertyChanged("DDAActiveDDTs"); }
        }

        [DataMember]
        public ObservableCollection<DriverDutiesGenTDDTypesParameters> DDAInactiveDDTs
        {
            get 
            {
                // Like the active collection, this is created on first read whenever it is null.
                if (_inactiveDDTs == null)
                    _inactiveDDTs = new ObservableCollection<DriverDutiesGenTDDTypesParameters>();

                return _inactiveDDTs; 
            }
            set { _inactiveDDTs = value; OnPropertyChanged("DDAInactiveDDTs"); }
        }
        #endregion
        #endregion

        #region Methods

        #region FieldValues

        /// <summary>
        /// Each index starts at -1 and receives its real value in the static constructor. The new
        /// modifier hides a member of the same name in the base class.
        /// </summary>
        public new static int DDAGenerationsFieldIndex = -1;
        public new static int DDARunsFieldIndex = -1;
        public new static int DDASeedFieldIndex = -1;
        public new static int DDAOvProbabilityFieldIndex = -1;
        public new static int DDAOvMaxIndDurFieldIndex = -1;
        public new static int DDAOvMaxTotalDurFieldIndex = -1;
        public new static int DDAOvMaxNumberFieldIndex = -1;
        public new static int DDAGenerationsNoWithConstantTempFieldIndex = -1;
        public new static int DDAMinDurationFieldIndex = -1;
        public new static int DDAMaxDurationFieldIndex = -1;
        public new static int DDACriteriaParamsMaxDutyCostFieldIndex = -1;
        public new static int DDACriteriaParamsMaxDutyPenFieldIndex = -1;
        public new static int DDACriteriaParamsWantedAvgDurFieldIndex = -1;
        public new static int DDACriteriaParamsPenaltyPerLeftOvFieldIndex = -1;
        public new static int DDACriteriaParamsPenaltyRatePerLeftFieldIndex = -1;
        public new static int DDACriteriaParamsMaxLeftovDurFieldIndex = -1;
        public new static int DDACriteriaParamsCostPerDutyMinFieldIndex = -1;
        public new static int DDACriteriaParamsCostPerLeftOvMinFieldIndex = -1;
        public new static int DDACriteriaParamsFixedLeftOvCostFieldIndex = -1;
        public new static int DDAUncoveredWorkBlocksAvgDurValFieldIndex = -1;

        public new static EntityType EntityType = new EntityType();

        /// <summary>
        /// Registers the fields exposed through IFieldValues, together with the "default" view and
        /// the cached indexes. Only the fields registered here can be reached by name; the other
        /// properties have no field index.
        /// </summary>
        static DriverDutiesGenTAlgorithmParameters() // the static constructor always executes before the instance constructor 
        {
            EntityType.AddField(new Field("DDAGenerations", "DDAGenerations", FT.Int(), "s-", "DDAGenerations", "Parameters_DDAGenerations"));
            EntityType.AddField(new Field("DDARuns", "DDARuns", FT.Int(), "s-", "DDARuns", "Parameters_DDARuns"));
            // The "n+" flag appears only on the nullable fields, seed and the four overcover
            // settings, matching their int? and double? properties.
            EntityType.AddField(new Field("DDASeed", "DDASeed", FT.IntNullable(), "n+s-", "DDASeed", "Parameters_DDASeed"));

            // The 0 to 1 range given here matches the range that Validate checks for the overcover
            // probability.
            EntityType.AddField(new Field("DDAOvProbability", "DDAOvProbability", FT.DoubleNullable(0, 1), "n+s-", "DDAOvProbability", "Parameters_DDAOvProbability"));
            EntityType.AddField(new Field("DDAOvMaxIndDur", "DDAOvMaxIndDur", FT.IntNullable(), "n+s-", "DDAOvMaxIndDur", "Parameters_DDAOvMaxIndDur"));
            EntityType.AddField(new Field("DDAOvMaxTotalDur", "DDAOvMaxTotalDur", FT.IntNullable(), "n+s-", "DDAOvMaxTotalDur", "Parameters_DDAOvMaxTotalDur"));
            EntityType.AddField(new Field("DDAOvMaxNumber", "DDAOvMaxNumber", FT.IntNullable(), "n+s-", "DDAOvMaxNumber", "Parameters_DDAOvMaxNumber"));

            EntityType.AddField(new Field("DDAGenerationsNoWithConstantTemp", "DDAGenerationsNoWithConstantTemp", FT.Int(), "s-", "DDAGenerationsNoWithConstantTemp", "Parameters_DDAGenerationsNoWithConstantTemp"));

            // Minimum, maximum and average durations and the wanted average duration use the time
            // field type. The other integer settings, such as the costs, use the plain int type.
            EntityType.AddField(new Field("DDAMinDuration", "DDAMinDuration", FT.IntTime(), "s-", "DDAMinDuration", "Parameters_DDAMinDuration"));
            EntityType.AddField(new Field("DDAMaxDuration", "DDAMaxDuration", FT.IntTime(), "s-", "DDAMaxDuration", "Parameters_DDAMaxDuration"));

            #region Solution Evaluation Criteria

            EntityType.AddField(new Field("DDACriteriaParamsMaxDutyCost", "DDACriteriaParamsMaxDutyCost", FT.Int(), "s-", "DDACriteriaParamsMaxDutyCost", "Parameters_DDACriteriaParamsMaxDutyCost"));
            EntityType.AddField(new Field("DDACriteriaParamsMaxDutyPen", "DDACriteriaParamsMaxDutyPen", FT.Int(), "s-", "DDACriteriaParamsMaxDutyPen", "Parameters_DDACriteriaParamsMaxDutyPen"));
            EntityType.AddField(new Field("DDACriteriaParamsWantedAvgDur", "DDACriteriaParamsWantedAvgDur", FT.IntTime(), "s-", "DDACriteriaParamsWantedAvgDur", "Parameters_DDACriteriaParamsWantedAvgDur"));
            EntityType.AddField(new Field("DDACriteriaParamsPenaltyPerLeftOv", "DDACriteriaParamsPenaltyPerLeftOv", FT.Int(), "s-", "DDACriteriaParamsPenaltyPerLeftOv", "Parameters_DDACriteriaParamsPenaltyPerLeftOv"));
            EntityType.AddField(new Field("DDACriteriaParamsPenaltyRatePerLeft", "DDACriteriaParamsPenaltyRatePerLeft", FT.Int(), "s-", "DDACriteriaParamsPenaltyRatePerLeft", "Parameters_DDACriteriaParamsPenaltyRatePerLeft"));
            EntityType.AddField(new Field("DDACriteriaParamsMaxLeftovDur", "DDACriteriaParamsMaxLeftovDur", FT.IntTime(), "s-", "DDACriteriaParamsMaxLeftovDur", "Parameters_DDACriteriaParamsMaxLeftovDur"));

            EntityType.AddField(new Field("DDACriteriaParamsCostPerDutyMin", "DDACriteriaParamsCostPerDutyMin", FT.Int(), "s-", "DDACriteriaParamsCostPerDutyMin", "Parameters_DDACriteriaParamsCostPerDutyMin"));
            EntityType.AddField(new Field("DDACriteriaParamsCostPerLeftOvMin", "DDACriteriaParamsCostPerLeftOvMin", FT.Int(), "s-", "DDACriteriaParamsCostPerLeftOvMin", "Parameters_DDACriteriaParamsCostPerLeftOvMin"));
            EntityType.AddField(new Field("DDACriteriaParamsFixedLeftOvCost", "DDACriteriaParamsFixedLeftOvCost", FT.Int(), "s-", "DDACriteriaParamsFixedLeftOvCost", "Parameters_DDACriteriaParamsFixedLeftOvCost"));

            #endregion

            #region Restrictions for Uncovered Work Blocks

            EntityType.AddField(new Field("DDAUncoveredWorkBlocksAvgDurVal", "DDAUncoveredWorkBlocksAvgDurVal", FT.IntTime(), "s-", "DDAUncoveredWorkBlocksAvgDurVal", "Parameters_DDAUncoveredWorkBlocksAvgDurVal"));

            #endregion

            // The order of this list is the order of the "default" view. A new field needs an
            // AddField call, an entry here and an index lookup below, or it will be missing from
            // the view or keep the index -1.
            var canonicalView = new List<string> {
                "DDAGenerations",
                "DDARuns",
                "DDASeed",

                "DDAOvProbability",
                "DDAOvMaxIndDur",
                "DDAOvMaxTotalDur",
                "DDAOvMaxNumber",

                "DDAGenerationsNoWithConstantTemp",

                "DDAMinDuration",
                "DDAMaxDuration",

                "DDACriteriaParamsMaxDutyCost",
                "DDACriteriaParamsMaxDutyPen",
                "DDACriteriaParamsWantedAvgDur",
                "DDACriteriaParamsPenaltyPerLeftOv",
                "DDACriteriaParamsPenaltyRatePerLeft",
                "DDACriteriaParamsMaxLeftovDur",
                "DDACriteriaParamsCostPerDutyMin",
                "DDACriteriaParamsCostPerLeftOvMin",
                "DDACriteriaParamsFixedLeftOvCost",

                "DDAUncoveredWorkBlocksAvgDurVal"};

            EntityType.AddView("default", canonicalView);

            // Indexes are looked up after all fields are added. A name that was not registered
            // leaves its index with whatever GetIndex returns for an unknown name.
            DDAGenerationsFieldIndex = EntityType.GetIndex("DDAGenerations");
            DDARunsFieldIndex = EntityType.GetIndex("DDARuns");
            DDASeedFieldIndex = EntityType.GetIndex("DDASeed");
            
            DDAOvProbabilityFieldIndex = EntityType.GetIndex("DDAOvProbability");
            DDAOvMaxIndDurFieldIndex = EntityType.GetIndex("DDAOvMaxIndDur");
            DDAOvMaxTotalDurFieldIndex = EntityType.GetIndex("DDAOvMaxTotalDur");
            DDAOvMaxNumberFieldIndex = EntityType.GetIndex("DDAOvMaxNumber");

            DDAGenerationsNoWithConstantTempFieldIndex = EntityType.GetIndex("DDAGenerationsNoWithConstantTemp");

            DDAMinDurationFieldIndex = EntityType.GetIndex("DDAMinDuration");
            DDAMaxDurationFieldIndex = EntityType.GetIndex("DDAMaxDuration");

            DDACriteriaParamsMaxDutyCostFieldIndex = EntityType.GetIndex("DDACriteriaParamsMaxDutyCost");
            DDACriteriaParamsMaxDutyPenFieldIndex = EntityType.GetIndex("DDACriteriaParamsMaxDutyPen");
            DDACriteriaParamsWantedAvgDurFieldIndex = EntityType.GetIndex("DDACriteriaParamsWantedAvgDur");
            DDACriteriaParamsPenaltyPerLeftOvFieldIndex = EntityType.GetIndex("DDACriteriaParamsPenaltyPerLeftOv");
            DDACriteriaParamsPenaltyRatePerLeftFieldIndex = EntityType.GetIndex("DDACriteriaParamsPenaltyRatePerLeft");
            DDACriteriaParamsMaxLeftovDurFieldIndex = EntityType.GetIndex("DDACriteriaParamsMaxLeftovDur");
            DDACriteriaParamsCostPerDutyMinFieldIndex = EntityType.GetIndex("DDACriteriaParamsCostPerDutyMin");
            DDACriteriaParamsCostPerLeftOvMinFieldIndex = EntityType.GetIndex("DDACriteriaParamsCostPerLeftOvMin");
            DDACriteriaParamsFixedLeftOvCostFieldIndex = EntityType.GetIndex("DDACriteriaParamsFixedLeftOvCost");
            DDAUncoveredWorkBlocksAvgDurValFieldIndex = EntityType.GetIndex("DDAUncoveredWorkBlocksAvgDurVal");

            // Replaces the base class's static EntityType with this class's type. Any code that
            // reads AlgorithmParameters.EntityType after this class is first used sees these
            // fields.
            PlanningAlgorithmIntegration.Base.AlgorithmParameters.EntityType = PlanningAlgorithmIntegration.Base.DriverDutiesGenTAlgorithmParameters.EntityType;
        }

        #region PropertyChanged

        /// <summary>
        /// The handler list is excluded from serialization, so listeners are never saved along with
        /// the parameters.
        /// </summary>
        [field: NonSerialized]
        public virtual event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            // The copy-free null check assumes handlers are not removed from another thread
            // between the check and the call.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        #region Get / Set

        /// <summary>
        /// Walks a dotted path such as "a.b.c" one segment at a time and returns the element that
        /// owns the last segment, whose name is put in fieldName. A path with no dot, or with a dot
        /// only at index 0, is treated as a field name on the given element.
        /// </summary>
        private IFieldValues GetPath(IFieldValues element, string fieldPath, out string fieldName)
        {
            int dotIndex = fieldPath.IndexOf('.');
            if (dotIndex > 0)
            {
                IFieldValues subElement = element.Get<IFieldValues>(fieldPath.Substring(0, dotIndex));

                return GetPath(subElement, fieldPath.Substring(dotIndex + 1), out fieldName);
            }
            else
            {
                fieldName = fieldPath;
                return element;
            }
        }

        /// <summary>
        /// Returns the value of a driver duty property based on its name.
        /// </summary>
        /// <typeparam name="T">Driver duty property value type.</typeparam>
        /// <param name="fieldPath">Driver duty property name.</param>
        /// <returns>Driver duty property value.</returns>
        public virtual T Get<T>(string fieldPath)
        {
            string fieldName;
            var rv = GetPath(this, fieldPath, out fieldName);
            // A null element anywhere along the path yields default(T), for example 0 for int or
            // null for a reference type, instead of throwing.
            if (rv == null) return default(T);

            // The cast makes this path work only when every element on the path is this parameters
            // type. The field index comes from the type of the element that was reached, not from
            // this object.
            return rv.Get<T>(((DriverDutiesGenTAlgorithmParameters)rv).GetEntityType().GetIndex(fieldName));
        }

        /// <summary>
        /// Sets the value of a driver duty property based on its name.
        /// </summary>
        /// <typeparam name="T">Driver duty property value type.</typeparam>
        /// <param name="fieldPath">Driver duty property name.</param>
        /// <param name="value">New driver duty property value.</param>
        public virtual void Set<T>(string fieldPath, T value)
        {
            string fieldName;
            var rv = GetPath(this, fieldPath, out fieldName);

            // As in Get, the index comes from the entity type of the element reached by the path,
            // and a null element is skipped.
            if (rv == null) return;
            rv.Set<T>(((DriverDutiesGenTAlgorithmParameters)rv).GetEntityType().GetIndex(fieldName), value);
        }

        #endregion

        #endregion

        /// <summary>
        /// Setup generic settings parameters
        /// </summary>
        public void SetupGenericParameters()
        {
            // General
            DDAGenerations = _generationsDfVal;
            DDARuns = _runsDfVal;
            DDASeed = _seedDfVal;

            DDAAggregatedModelIsActive = _aggregatedModelIsActiveDfVal;
            DDANonDominatedSolutionsModelIsActive = _nonDominatedSolutionsModelIsActiveDfVal;

            DDAallowOvercoversIsActive = _allowOvercoversIsActiveDfVal;
            DDAOvProbability = _ovProbabilityDfVal;
            DDAOvMaxIndDur = _ovMaxIndDurDfVal;
            DDAOvMaxTotalDur = _ovMaxTotalDurDfVal;
            // The overcover limits are filled with defaults even though overcovers start disabled,
            // so turning the flag on already satisfies validation: probability 0.01, durations 60
            // and count 1.
            DDAOvMaxNumber = _ovMaxNumberDfVal;     
        }

        /// <summary>
        /// Setup algorithm parameters
        /// </summary>
        public void SetupAlgorithmParameters()
        {
            DDAPopulationDimension = _populationDimensionDfVal;
            DDAIndividualsPerRunPerc = _individualsPerRunPercDfVal;
            DDAElementsExtPopPerc = _elementsExtPopPercDfVal;
            DDATempDecreaseRate = _tempDecreaseRateDfVal;
            DDAGapBetweenGenerations = _gapBetweenGenerationsDfVal;
            DDAPopMinDistance = _popMinDistanceDfVal;
            DDAPopMinEntropy = _popMinEntropyDfVal;
            DDAGenerationsNoWithConstantTemp = _generationsNoWithConstantTempDfVal;
            DDAUnionCrossingProb = _unionCrossingProbDfVal;
            DDATwoPointsCrossingProb = _twoPointsCrossingProbDfVal;
            DDASwapCrossingProb = _swapCrossingProbDfVal;
            DDAUnionCrossingProbUnit = _unionCrossingProbUnitDfVal;
            DDATwoPointsCrossingProbUnit = _twoPointsCrossingProbUnitDfVal;
            DDASwapCrossingProbUnit = _swapCrossingProbUnitDfVal;
            // The unit label arrays are only allocated here, and their entries stay null. The
            // sizes are three units for crossing, two selection types, two distance types and
            // three duty types.
            DDACrossingProbabilitiesUnits = new string[3];
            DDAImproveMutationProb = _improveMutationProbDfVal;
            DDADestroyMutationProb = _destroyMutationProbDfVal;
            DDADestRateMutationProb = _destRateMutationProbDfVal;
            DDAEmptyMutationProb = _emptyMutationProbDfVal;
            DDAShiftsMutationProb = _shiftsMutationProbDfVal;
            DDADynamicCrossingIsActive = _dynamicCrossingIsActiveDfVal;
            DDADuplicatesIsActive = _duplicatesIsActiveDfVal;
            DDADutyDeslTimeIsActive = _dutyDeslTimeIsActiveDfVal;
            DDAMinimizeShiftsIsActive = _minimizeShiftsIsActiveDfVal;
            DDASolutionSelection = _solutionSelectionDfVal;
            DDADistanceBetweenSolutions = _distanceBetweenSolutionsDfVal;
            // The default duty type selection is 2, while selection and distance both default to
            // index 0.
            DDADriverDutyTypes = _driverDutyTypesDfVal;
            DDASolutionSelectionVals = new string[2];
            DDADistanceBetweenSolutionVals = new string[2];
            DDADriverDutyTypesVals = new string[3];
        }

        /// <summary>
        /// Setup DriverDutyTypes in case we changed before.
        /// </summary>
        public void SetupDriverDutyTypes()
        {
            // This assigns the field directly and raises no PropertyChanged event. Any old list is
            // discarded, so all duty types and their IsActive flags are lost.
            _driverDutyTypesList = new List<DriverDutiesGenTDDTypesParameters>();
        }

        /// <summary>
        /// Setup solution evaluation criteria
        /// </summary>
        public void SetupSolutionEvaluationCriteria()
		{
            DDALeftoversNoIsActive = _leftoversNoIsActiveDfVal;
            DDADutiesNoIsActive = _dutiesNoIsActiveDfVal;
            DDAUncoveredScheduleDurIsActive = _uncoveredScheduleDurIsActiveDfVal;
            DDAAvgWantedDurationDeviationPercIsActive = _avgWantedDurationDeviationPercIsActiveDfVal;
            DDADutyCostIsActive = _dutyCostIsActiveDfVal;
            DDARunsNoIsActive = _runsNoIsActiveDfVal;
            DDADutyTypeDurationIsActive = _dutyTypeDurationIsActiveDfVal;
            DDADutyTypePenaltyIsActive = _dutyTypePenaltyIsActiveDfVal;
            DDALeftoversDurationIsActive = _leftoversDurationIsActiveDfVal;

            DDALeftoversNoVal = _leftoversNoValDfVal;
            DDADutiesNoVal = _dutiesNoValDfVal;
            DDAUncoveredScheduleDurVal = _uncoveredScheduleDurValDfVal;
            DDAAvgWantedDurationDeviationPercVal = _avgWantedDurationDeviationPercValDfVal;
            DDADutyCostVal = _dutyCostValDfVal;
            DDARunsNoVal = _runsNoValDfVal;
            DDADutyTypeDurationVal = _dutyTypeDurationValDfVal;
            DDADutyTypePenaltyVal = _dutyTypePenaltyValDfVal;
            DDALeftoversDurationVal = _leftoversDurationValDfVal;
		}

        /// <summary>
        /// Setup criteria parameters
        /// </summary>
        public void SetupCriteriaParameters()
        {
            DDACriteriaParamsMaxDutyCost = _maxDutyCostDfVal;
            DDACriteriaParamsMaxDutyPen = _maxDutyPenDfVal;

            DDACriteriaParamsWantedAvgDur = _wantedAvgDurDfVal;
            DDACriteriaParamsPenaltyPerLeftOv = _penaltyPerLeftOvDfVal;
            DDACriteriaParamsPenaltyRatePerLeft = _penaltyRatePerLeftDfVal;
            DDACriteriaParamsCostPerDutyMin = _costPerDutyMinDfVal;
            DDACriteriaParamsCostPerLeftOvMin = _costPerLeftOvMinDfVal;
            DDACriteriaParamsFixedLeftOvCost = _fixedLeftOvCostDfVal;
            DDAAddPenaltyToDutyCostIsActive = _addPenaltyToDutyCostIsActiveDfVal;
            DDACriteriaParamsMaxLeftovDur = _maxLeftovDurDfVal;
        }

        /// <summary>
        /// Setup restricitons uncovered worlblocks parameters
        /// </summary>
        public void SetupRestrictionsUncoveredWB()
        {
            DDAMinMaxDurationsIsActive = _minMaxDurationsIsActiveDfVal;
            DDAAvgDurationIsActive = _avgDurationIsActiveDfVal;
            // The nullable restriction values start at 0, not null. Validation only reports them
            // when they are null, which can happen only after a caller clears them.
            DDAUncoveredWorkBlocksAvgDurVal =  _avgDurationValDfVal;
            DDAMinDuration = _minDurationDfVal;
            DDAMinDurationPenaltyLevel = _minDurationPenaltyLevelDfVal;
            DDAMaxDuration = _maxDurationDfVal;
            DDAMaxDurationPenaltyLevel = _maxDurationPenaltyLevelDfVal;
            DDADeviationByExcessPenaltyLevel = _deviationByExcessPenaltyLevelDfVal;
            DDADeviationByFaultPenaltyLevel = _deviationByFaultPenaltyLevelDfVal;
        }

        /// <summary>
        /// Initialises all the parameters values
        /// </summary>
        public void SetupAllParameters()
        {
            // Initialises the generic parameters
            SetupGenericParameters();

            // Initialises the algorithm parameters
            SetupAlgorithmParameters();

            // Initialises the driver duty type parameters
            SetupDriverDutyTypes();

            // Initialises the solution evaluation criteria
            SetupSolutionEvaluationCriteria();

            // Initialises the criteria parameters
            SetupCriteriaParameters();

            // Initialises the restrictions for uncovered work blocks
            SetupRestrictionsUncoveredWB();
        }

        /// <summary>
        /// Sets the default value for the "LeftoversNoVal" criterion.
        /// </summary>
        public void ResetDDALeftoversNoVal()
        {
            DDALeftoversNoVal = _leftoversNoValDfVal;
        }

        /// <summary>
        /// Sets the default value for the "DutiesNoVal" criterion.
        /// </summary>
        public void ResetDDADutiesNoVal()
        {
            DDADutiesNoVal = _dutiesNoValDfVal;
        }

        /// <summary>
        /// Sets the default value for the "UncoveredScheduleDurVal" criterion.
        /// </summary>
        public void ResetDDAUncoveredScheduleDurVal()
        {
            DDAUncoveredScheduleDurVal = _uncoveredScheduleDurValDfVal;
        }

        /// <summary>
        /// Sets the default value for the "AvgWantedDurationDeviationPercVal" criterion.
        /// </summary>
        public void ResetDDAAvgWantedDurationDeviationPercVal()
        {
            DDAAvgWantedDurationDeviationPercVal = _avgWantedDurationDeviationPercValDfVal;
        }

        /// <summary>
        /// Sets the default value for the "DutyCostVal" criterion.
        /// </summary>
        public void ResetDDADutyCostVal()
        {
            DDADutyCostVal = _dutyCostValDfVal;
        }

        /// <summary>
        /// Sets the default value for the "RunsNoVal" criterion.
        /// </summary>
        public void ResetDDARunsNoVal()
        {
            DDARunsNoVal = _runsNoValDfVal;
        }

        /// <summary>
        /// Sets the default value for the "DutyTypeDurationVal" criterion.
        /// </summary>
        public void ResetDDADutyTypeDurationVal()
        {
            DDADutyTypeDurationVal = _dutyTypeDurationValDfVal;
        }

        /// <summary>
        /// Sets the default value for the "DutyTypePenaltyVal" criterion.
        /// </summary>
        public void ResetDDADutyTypePenaltyVal()
        {
            DDADutyTypePenaltyVal = _dutyTypePenaltyValDfVal;
        }

        /// <summary>
        /// Sets the default value for the "LeftoversDurationVal" criterion.
        /// </summary>
        public void ResetDDALeftoversDurationVal()
        {
            DDALeftoversDurationVal = _leftoversDurationValDfVal;
        }

        /// <summary>
        /// Disable one specific driver duty type
        /// </summary>
        /// <param name="id">Driver Duty type ID</param>
        public void DisableDDT(int id)
        {
            // Every entry with a matching Id is changed, not just the first one. An unknown Id
            // changes nothing and is not reported.
            foreach (DriverDutiesGenTDDTypesParameters ddt in DDADriverDutyTypesList)
                if (ddt.Id == id)
                    ddt.IsActive = false;
        }

        /// <summary>
        /// Enable one specific driver duty type
        /// </summary>
        /// <param name="id">Driver Duty type ID</param>
        public void EnableDDT(int id)
        {
            // As with DisableDDT, all matching entries are switched on, and an unknown Id is
            // ignored.
            foreach (DriverDutiesGenTDDTypesParameters ddt in DDADriverDutyTypesList)
                if (ddt.Id == id)
                    ddt.IsActive = true;
        }

        /// <summary>
        /// ReBuild ActiveDriverDutyTypes List
        /// </summary>
        public void BuildActiveDriverDutyTypes()
        {
            // This swaps in an empty collection without raising a change event. Bindings that
            // still hold the old collection are not notified of the swap.
            _activeDDTs = new ObservableCollection<DriverDutiesGenTDDTypesParameters>();
        }

        /// <summary>
        /// ReBuild InactiveDriverDutyTypes List
        /// </summary>
        public void BuildInactiveDriverDutyTypes()
        {
            // Like the active list rebuild, this replaces the collection silently without raising
            // a change event.
            _inactiveDDTs = new ObservableCollection<DriverDutiesGenTDDTypesParameters>();
        }

        /// <summary>
        /// Update lists
        /// </summary>
        public void SetupGenerateParameters()
        {
            // The cached active and inactive collections are cleared and refilled in place, so
            // bound views see the change through the collection's own events. They go stale again
            // after an EnableDDT or DisableDDT call until this method runs again.
            DDAActiveDDTs.Clear();
            DDAInactiveDDTs.Clear();

            // Each type goes into exactly one of the two collections. Duplicate Ids in the master
            // list appear once for every entry.
            foreach (DriverDutiesGenTDDTypesParameters d in DDADriverDutyTypesList)
            {
                if (d.IsActive)
                    DDAActiveDDTs.Add(d);
                else
                    DDAInactiveDDTs.Add(d);   
            }
        }

        /// <summary>
        /// Search a DD type in the active & non-active list
        /// </summary>
        /// <param name="id">Driver Duty type ID</param>
        /// <returns>True or false</returns>
        public bool HasDriverDutyType(int id)
        {
            foreach (DriverDutiesGenTDDTypesParameters ddt in DDADriverDutyTypesList)
                if (ddt.Id == id)
                    return true;

            return false;
        }

        /// <summary>
        /// Verifies whether the driver duty type is active or not.
        /// </summary>
        /// <param name="id">Driver Duty type ID</param>
        /// <returns>Driver duty type is active</returns>
        public bool DriverDutyTypeIsActive(int id)
        {
            // This reads the master list, so the result reflects EnableDDT and DisableDDT calls at
            // once.
            foreach (DriverDutiesGenTDDTypesParameters ddt in DDADriverDutyTypesList)
                if (ddt.Id == id && ddt.IsActive)
                    return true;

            return false;
        }

        /// <summary>
        /// Active Driver Duty Types
        /// </summary>
        /// <returns>Active Driver Duty Types</returns>
        public ObservableCollection<DriverDutiesGenTDDTypesParameters> ActiveDriverDutyTypes()
        {
            // A new collection is built on every call. Adding to it or removing from it does not
            // change the stored lists, although the items themselves are shared.
            ObservableCollection<DriverDutiesGenTDDTypesParameters> ddtList = new ObservableCollection<DriverDutiesGenTDDTypesParameters>();

            foreach (DriverDutiesGenTDDTypesParameters ddt in DDADriverDutyTypesList)
                if (ddt.IsActive)
                    ddtList.Add(ddt);
            
            return ddtList;
        }

        /// <summary>
        /// Inactive Driver Duty Types
        /// </summary>
        /// <returns>Inactive Driver Duty Types</returns>
        public ObservableCollection<DriverDutiesGenTDDTypesParameters> InactiveDriverDutyTypes()
        {
            ObservableCollection<DriverDutiesGenTDDTypesParameters> ddtList = new ObservableCollection<DriverDutiesGenTDDTypesParameters>();
 
            foreach (DriverDutiesGenTDDTypesParameters ddt in DDADriverDutyTypesList)
                if (!ddt.IsActive)
                    ddtList.Add(ddt);
            
            return ddtList;
        }
        #region Validation

        /// <summary>
        /// DDAGenerationsNoWithConstantTemp needs to be lower or equal to the number of generations. 
        /// </summary>
        /// <param name="results">Collects the validation results.</param>
        [SelfValidation]
		public void Validate(ValidationResults results)
        {
            // Seed validation runs first and guards everything else: a non-null seed of zero or
            // below is reported and no other rule in this method is checked. A null seed passes,
            // because the lifted comparison of a null int? with zero is false.
            if ((DDASeed <= 0) && (DDASeed != null))
                results.AddResult(new ValidationResult("Parameters_DDASeedRangeError", this, "DDASeed", null, null));
            else
            {
                // Overcover settings are checked only while overcovers are allowed. When the flag
                // is off, a null or negative overcover value never produces a result.
                if (DDAallowOvercoversIsActive == true)
                {
                    // Each overcover check returns as soon as it fails. At most one overcover
                    // error is reported, and the generations rule and duration rules below are
                    // then skipped as well.
                    if (DDAOvProbability == null)
                    {
                        results.AddResult(new ValidationResult("Parameters_DDAOvProbabilityEmptyError", this, "DDAOvProbability", null, null));
                        return;
                    }
                    // The cast is safe here because the null case has already returned. Both
                    // bounds are inclusive, so 0 and 1 are accepted and 1.0001 is rejected.
                    if (((double)DDAOvProbability < 0) || ((double)DDAOvProbability > 1))
                    {
                        results.AddResult(new ValidationResult("Parameters_DDAOvProbabilityRangeError", this, "DDAOvProbability", null, null));
                        return;
                    }
                    if (DDAOvMaxIndDur == null)
                    {
                        results.AddResult(new ValidationResult("Parameters_DDAOvMaxIndDurEmptyError", this, "DDAOvMaxIndDur", null, null));
                        return;
                    }
                    // Zero is accepted for the overcover duration and count limits; only negative
                    // values are reported.
                    if (DDAOvMaxIndDur < 0)
                    {
                        results.AddResult(new ValidationResult("Parameters_DDAOvMaxIndDurRangeError", this, "DDAOvMaxIndDur", null, null));
                        return;
                    }
                    if (DDAOvMaxTotalDur == null)
                    {
                        results.AddResult(new ValidationResult("Parameters_DDAOvMaxTotalDurEmptyError", this, "DDAOvMaxTotalDur", null, null));
                        return;
                    }
                    if (DDAOvMaxTotalDur < 0)
                    {
                        results.AddResult(new ValidationResult("Parameters_DDAOvMaxTotalDurRangeError", this, "DDAOvMaxTotalDur", null, null));
                        return;
                    }
                    if (DDAOvMaxNumber == null)
                    {
                        results.AddResult(new ValidationResult("Parameters_DDAOvMaxNumberEmptyError", this, "DDAOvMaxNumber", null, null));
                        return;
                    }
                    if (DDAOvMaxNumber < 0)
                    {
                        results.AddResult(new ValidationResult("Parameters_DDAOvMaxNumberRangeError", this, "DDAOvMaxNumber", null, null));
                        return;
                    }
                }

                // This rule is reached only when the seed is valid and, with overcovers on, every
                // overcover value is valid. With the defaults, 10 generations at constant
                // temperature against 100 generations passes; setting generations to 5 would
                // report this error and skip the duration checks.
                if (DDAGenerationsNoWithConstantTemp > DDAGenerations)
                    results.AddResult(new ValidationResult("Parameters_DDAGenerationsNoWithConstantTempGtGenerations", this, "DDAGenerationsNoWithConstantTemp", null, null));
                else
                {
                    // The min/max rule takes precedence over the average rule. When min/max is
                    // active, a null average value is never reported, even if the average
                    // restriction is also active.
                    if (DDAMinMaxDurationsIsActive == true)
                    {
                        // These two checks do not return, so a missing minimum and a missing
                        // maximum are both reported in the same pass.
                        if (DDAMinDuration == null)
                            results.AddResult(new ValidationResult("Parameters_DDAMinDurationEmptyError", this, "DDAMinDuration", null, null));
                        if (DDAMaxDuration == null)
                            results.AddResult(new ValidationResult("Parameters_DDAMaxDurationEmptyError", this, "DDAMaxDuration", null, null));
                    }
                    else if ((DDAAvgDurationIsActive == true) && (DDAUncoveredWorkBlocksAvgDurVal == null))
                        results.AddResult(new ValidationResult("Parameters_DDAUncoveredWorkBlocksAvgDurValEmptyError", this, "DDAUncoveredWorkBlocksAvgDurVal", null, null));
                }
            }
        }

        #endregion

        /// <summary>
        /// Verifies whether the driver duty type is active or not.
        /// </summary>
        /// <param name="id">Driver Duty type ID</param>
        /// <returns>Driver duty type is active</returns>
        public bool IsDriverDutyTypeActive(int id)
        {
            // This reads the cached active collection. It can differ from DriverDutyTypeIsActive
            // until SetupGenerateParameters has run again.
            foreach (DriverDutiesGenTDDTypesParameters ddt in DDAActiveDDTs)
                if (ddt.Id == id)
                    return true;

            return false;
        }

        #endregion
    }
}
