/*
 * Backs a WPF dialog that edits one DriverDutiesGenTAlgorithmParameters object, section by section
 * across several tabs. The constructor gets that object from a
 * DriverDutiesGenTAlgorithmParametersAction: a new one when null is passed, otherwise the result
 * of EditParameters. It then pushes the object's values into the sliders, check boxes and radio
 * buttons through one SetInit method per section, and the FieldEditor controls are bound to the
 * same object on the first Loaded event. Check-box and radio handlers write their flags into the
 * object as soon as the user clicks, and each Reset method restores a section's defaults with its
 * Setup call before redrawing. On OK the object is validated twice; only then do the GetInit
 * methods copy slider and check-box values back, UpdateParameters commits them and the dialog
 * closes with DialogResult true.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System;
using Dradetro.PlanningAlgorithmIntegration.Base;
using Dradetro.PlanningAlgorithmIntegration.Interfaces;
using LanvoLor.Domain;
using Dradetro.FieldValues.Gui;
using Dradetro.WPF.UI;
using Dradetro.WPF.UI.Controls;
using Microsoft.Practices.EnterpriseLibrary.Validation;
using DataGrid = Microsoft.Windows.Controls.DataGrid;
using DataGridCell = Microsoft.Windows.Controls.DataGridCell;
using DataGridRow = Microsoft.Windows.Controls.DataGridRow;
using DataGridSelectionUnit = Microsoft.Windows.Controls.DataGridSelectionUnit;

namespace Dradetro.PlanningAlgorithmAdapter.GL
{
    /// <summary>
    /// Interaction logic for DriverDutiesAlgGenTAdvancedConfigWindow.xaml
    /// </summary>
    public partial class DriverDutiesAlgGenTAdvancedConfigWindow : Window
    {
        private String _algorithmName;
        public String AlgorithmName
        {
            get
            {
                return _algorithmName;
            }
            set
            {
                _algorithmName = value;
            }
        }

        #region Members

        /// <summary>
        /// Guards Window_Loaded so that the title, the field editors and the error provider's
        /// DataContext are set up on the first Loaded event only, even if WPF raises Loaded again
        /// for this window.
        /// </summary>
        private bool _isCreated;

        /// <summary>
        /// Supplies the schedule whose DriverDutyTypes fill the driver duty types grid.
        /// SetInitDriverDutyTypesUI reads _world.GlDocument.Schedule while the constructor is still
        /// running, so the world passed in must already have its document and schedule.
        /// </summary>
        private GlWorld _world;
        /// <summary>
        /// The single parameters object that every control reads from and writes to. The field
        /// editors, the error provider's DataContext and the Enterprise Library validation in
        /// btnOk_Click all use this same instance, so assigning a different object after
        /// Window_Loaded would leave the editors and the error provider on the old one.
        /// </summary>
        private DriverDutiesGenTAlgorithmParameters _parameters;
        /// <summary>
        /// Produces _parameters in the constructor with CreateParameters or EditParameters. The
        /// same instance later commits the edits with UpdateParameters once btnOk_Click has passed
        /// both validation steps.
        /// </summary>
        private DriverDutiesGenTAlgorithmParametersAction _action;

        /// <summary>
        /// Receives, by ref, the names of the fields that fail validation in btnOk_Click;
        /// Utils.GetFieldsErrorMessage turns that list into the summary text shown to the user.
        /// </summary>
        private List<String> _fieldsWithErrors;

        /// <summary>
        /// Base left margin of 100 used by CreateFieldsEditor, which adds per-editor offsets: 100 +
        /// 55 = 155 for the overcover editors and 100 + 270 = 370 for the two leftover penalty
        /// editors.
        /// </summary>
        private int _leftMargin;

        /// <summary>
        /// Collects each FieldEditor as CreateFieldsEditor configures it; in this class entries are
        /// only ever added to it.
        /// </summary>
        private List<FieldEditor> _fieldEditorList;

        #endregion Members

        #region Public Members

        /// <summary>
        /// Exposes the edited parameters object to the caller. After a successful OK it holds the
        /// values that GetInitAllParamsUI copied back before UpdateParameters ran.
        /// </summary>
        public DriverDutiesGenTAlgorithmParameters Parameters
        {
            get { return _parameters; }
        }

        /// <summary>
        /// When true at load time, Window_Loaded disables the population dimension slider. It is
        /// read only once, inside the first-load branch, so it must be set before the window is
        /// loaded; setting it later has no effect.
        /// </summary>
        public bool LockControls { get; set; }

        #endregion Public Members

        #region Constructors

        /// <summary>
        /// Builds the parameters object and fills the controls from it before the window is shown;
        /// the field editors receive their Field and Element bindings later, in Window_Loaded.
        /// </summary>
        public DriverDutiesAlgGenTAdvancedConfigWindow(DriverDutiesGenTAlgorithmParameters parameters, GlWorld world)
        {
            // Creates the named controls declared in the XAML. Every later step of the constructor
            // touches those controls, so this call has to come first.
            InitializeComponent();

            // Both lists exist before anything can use them; _fieldsWithErrors is handed by ref to
            // the validation helpers in btnOk_Click, which cannot fill a null list.
            _fieldsWithErrors = new List<String>();
            _fieldEditorList = new List<FieldEditor>();

            _isCreated = false;
            // The base margin must be set here because CreateFieldsEditor derives every editor's
            // offset from it; with 100, an offset of 90 places an editor at 190.
            _leftMargin = 100;
            // Kept for the window's whole lifetime because the same instance that produces
            // _parameters here must commit them later with UpdateParameters in btnOk_Click.
            _action = new DriverDutiesGenTAlgorithmParametersAction();

            // Has to be assigned before SetInitAllParamsUI below, which walks this world's
            // schedule to build the driver duty type entries.
            _world = world;

            //
            // Makes the resources of this window available to the application
            //
            Application.Current.Resources.MergedDictionaries.Add(this.Resources);

            // The resource merge above has to come before SetInitAllParamsUI, so that
            // Application.Current.Resources lookups there can find keys defined in this window's
            // own resources. A null argument starts a new configuration from CreateParameters;
            // otherwise the object returned by EditParameters for the caller's parameters becomes
            // the one edited here.
            if (parameters == null)
            {
                _parameters = _action.CreateParameters();
            }
            else
            {
                _parameters = _action.EditParameters(parameters);
            }

            //$********************************************************************************************
            SetInitAllParamsUI();
            //$********************************************************************************************
        }

        #endregion Constructors

        #region Private Methods

        /// <summary>
        /// Creates fields editors.
        /// POS: fields editors are created.
        /// </summary>
        private void CreateFieldsEditor()
        {
            //$*********************** Form_page_general ***********************
            fieldEditorDDAOvProbability.Field
                = DriverDutiesGenTAlgorithmParameters.EntityType.GetField(DriverDutiesGenTAlgorithmParameters.DDAOvProbabilityFieldIndex);
            // Each editor is pointed at one field of DriverDutiesGenTAlgorithmParameters by its
            // field index, given _parameters as the element it edits, made editable and placed
            // with a left margin. The four overcover editors share the margin _leftMargin + 55,
            // which is 155.
            fieldEditorDDAOvProbability.Element = _parameters;
            fieldEditorDDAOvProbability.IsReadOnly = false;
            fieldEditorDDAOvProbability.LeftMargin = _leftMargin + 55;
            _fieldEditorList.Add(fieldEditorDDAOvProbability);

            fieldEditorDDAOvMaxIndDur.Field
                = DriverDutiesGenTAlgorithmParameters.EntityType.GetField(DriverDutiesGenTAlgorithmParameters.DDAOvMaxIndDurFieldIndex);
            fieldEditorDDAOvMaxIndDur.Element = _parameters;
            fieldEditorDDAOvMaxIndDur.IsReadOnly = false;
            fieldEditorDDAOvMaxIndDur.LeftMargin = _leftMargin + 55;
            _fieldEditorList.Add(fieldEditorDDAOvMaxIndDur);

            fieldEditorDDAOvMaxTotalDur.Field
                = DriverDutiesGenTAlgorithmParameters.EntityType.GetField(DriverDutiesGenTAlgorithmParameters.DDAOvMaxTotalDurFieldIndex);
            fieldEditorDDAOvMaxTotalDur.Element = _parameters;
            fieldEditorDDAOvMaxTotalDur.IsReadOnly = false;
            fieldEditorDDAOvMaxTotalDur.LeftMargin = _leftMargin + 55;
            _fieldEditorList.Add(fieldEditorDDAOvMaxTotalDur);

            fieldEditorDDAOvMaxNumber.Field
                = DriverDutiesGenTAlgorithmParameters.EntityType.GetField(DriverDutiesGenTAlgorithmParameters.DDAOvMaxNumberFieldIndex);
            fieldEditorDDAOvMaxNumber.Element = _parameters;
            fieldEditorDDAOvMaxNumber.IsReadOnly = false;
            fieldEditorDDAOvMaxNumber.LeftMargin = _leftMargin + 55;
            _fieldEditorList.Add(fieldEditorDDAOvMaxNumber);

            //$*************************************************************************

            fieldEditorDDAMinDuration.Field
                = DriverDutiesGenTAlgorithmParameters.EntityType.GetField(DriverDutiesGenTAlgorithmParameters.DDAMinDurationFieldIndex);
            // The minimum and maximum duration editors of the uncovered work blocks section sit at
            // the bare base margin, 100, with no added offset.
            fieldEditorDDAMinDuration.Element = _parameters;
            fieldEditorDDAMinDuration.IsReadOnly = false;
            fieldEditorDDAMinDuration.LeftMargin = _leftMargin;
            _fieldEditorList.Add(fieldEditorDDAMinDuration);

            fieldEditorDDAMaxDuration.Field
                = DriverDutiesGenTAlgorithmParameters.EntityType.GetField(DriverDutiesGenTAlgorithmParameters.DDAMaxDurationFieldIndex);
            fieldEditorDDAMaxDuration.Element = _parameters;
            fieldEditorDDAMaxDuration.IsReadOnly = false;
            fieldEditorDDAMaxDuration.LeftMargin = _leftMargin;
            _fieldEditorList.Add(fieldEditorDDAMaxDuration);


            //$*********************** Form_page_evaluation_criteria ***********************
            fieldEditorDDACriteriaParamsWantedAvgDur.Field
                = DriverDutiesGenTAlgorithmParameters.EntityType.GetField(DriverDutiesGenTAlgorithmParameters.DDACriteriaParamsWantedAvgDurFieldIndex);
            // The evaluation criteria editors use differing offsets from the base of 100: 190 for
            // the wanted average duration and the two cost-per-minute editors, 370 for the two
            // leftover penalty editors, 185 for the maximum leftover duration and 180 for the
            // fixed leftover cost.
            fieldEditorDDACriteriaParamsWantedAvgDur.Element = _parameters;
            fieldEditorDDACriteriaParamsWantedAvgDur.IsReadOnly = false;
            fieldEditorDDACriteriaParamsWantedAvgDur.LeftMargin = _leftMargin + 90;
            _fieldEditorList.Add(fieldEditorDDACriteriaParamsWantedAvgDur);

            fieldEditorDDACriteriaParamsPenaltyPerLeftOv.Field
                = DriverDutiesGenTAlgorithmParameters.EntityType.GetField(DriverDutiesGenTAlgorithmParameters.DDACriteriaParamsPenaltyPerLeftOvFieldIndex);
            fieldEditorDDACriteriaParamsPenaltyPerLeftOv.Element = _parameters;
            fieldEditorDDACriteriaParamsPenaltyPerLeftOv.IsReadOnly = false;
            fieldEditorDDACriteriaParamsPenaltyPerLeftOv.LeftMargin = _leftMargin + 270;
            _fieldEditorList.Add(fieldEditorDDACriteriaParamsPenaltyPerLeftOv);

            fieldEditorDDACriteriaParamsPenaltyRatePerLeft.Field
                = DriverDutiesGenTAlgorithmParameters.EntityType.GetField(DriverDutiesGenTAlgorithmParameters.DDACriteriaParamsPenaltyRatePerLeftFieldIndex);
            fieldEditorDDACriteriaParamsPenaltyRatePerLeft.Element = _parameters;
            fieldEditorDDACriteriaParamsPenaltyRatePerLeft.IsReadOnly = false;
            fieldEditorDDACriteriaParamsPenaltyRatePerLeft.LeftMargin = _leftMargin + 270;
            _fieldEditorList.Add(fieldEditorDDACriteriaParamsPenaltyRatePerLeft);

            //$************************************************************************
            fieldEditorDDACriteriaParamsMaxLeftovDur.Field
                = DriverDutiesGenTAlgorithmParameters.EntityType.GetField(DriverDutiesGenTAlgorithmParameters.DDACriteriaParamsMaxLeftovDurFieldIndex);
            fieldEditorDDACriteriaParamsMaxLeftovDur.Element = _parameters;
            fieldEditorDDACriteriaParamsMaxLeftovDur.IsReadOnly = false;
            fieldEditorDDACriteriaParamsMaxLeftovDur.LeftMargin = _leftMargin + 85;
            _fieldEditorList.Add(fieldEditorDDACriteriaParamsMaxLeftovDur);

            fieldEditorDDACriteriaParamsCostPerDutyMin.Field
                = DriverDutiesGenTAlgorithmParameters.EntityType.GetField(DriverDutiesGenTAlgorithmParameters.DDACriteriaParamsCostPerDutyMinFieldIndex);
            fieldEditorDDACriteriaParamsCostPerDutyMin.Element = _parameters;
            fieldEditorDDACriteriaParamsCostPerDutyMin.IsReadOnly = false;
            fieldEditorDDACriteriaParamsCostPerDutyMin.LeftMargin = _leftMargin + 90;
            _fieldEditorList.Add(fieldEditorDDACriteriaParamsCostPerDutyMin);

            fieldEditorDDACriteriaParamsCostPerLeftOvMin.Field
                = DriverDutiesGenTAlgorithmParameters.EntityType.GetField(DriverDutiesGenTAlgorithmParameters.DDACriteriaParamsCostPerLeftOvMinFieldIndex);
            fieldEditorDDACriteriaParamsCostPerLeftOvMin.Element = _parameters;
            fieldEditorDDACriteriaParamsCostPerLeftOvMin.IsReadOnly = false;
            fieldEditorDDACriteriaParamsCostPerLeftOvMin.LeftMargin = _leftMargin + 90;
            _fieldEditorList.Add(fieldEditorDDACriteriaParamsCostPerLeftOvMin);

            fieldEditorDDACriteriaParamsFixedLeftOvCost.Field
                = DriverDutiesGenTAlgorithmParameters.EntityType.GetField(DriverDutiesGenTAlgorithmParameters.DDACriteriaParamsFixedLeftOvCostFieldIndex);
            fieldEditorDDACriteriaParamsFixedLeftOvCost.Element = _parameters;
            fieldEditorDDACriteriaParamsFixedLeftOvCost.IsReadOnly = false;
            fieldEditorDDACriteriaParamsFixedLeftOvCost.LeftMargin = _leftMargin + 80;
            _fieldEditorList.Add(fieldEditorDDACriteriaParamsFixedLeftOvCost);

            //$*********************** Form_page_uncovered_work_blocks ***********************
            fieldEditorDDAUncoveredWorkBlocksAvgDurVal.Field
                = DriverDutiesGenTAlgorithmParameters.EntityType.GetField(DriverDutiesGenTAlgorithmParameters.DDAUncoveredWorkBlocksAvgDurValFieldIndex);
            fieldEditorDDAUncoveredWorkBlocksAvgDurVal.Element = _parameters;
            fieldEditorDDAUncoveredWorkBlocksAvgDurVal.IsReadOnly = false;
            // This editor gets a fixed margin of 0 instead of an offset from _leftMargin, so its
            // position does not follow changes to the base margin.
            fieldEditorDDAUncoveredWorkBlocksAvgDurVal.LeftMargin = 0;
            _fieldEditorList.Add(fieldEditorDDAUncoveredWorkBlocksAvgDurVal);

        }
        #region general
        /// <summary>
        /// Reload original values for General Parameters
        /// </summary>
        public void ResetInitGenericParamsUI()
        {
            // SetupGenericParameters restores the general section in _parameters first, and only
            // then are the controls redrawn from it. In the other order the controls would still
            // show the edited values.
            _parameters.SetupGenericParameters();
            SetInitGenericParamsUI();
        }

        /// <summary>
        /// Initiates the user interface for general parameters
        /// </summary>
        public void SetInitGenericParamsUI()
        {
            // The two model radio buttons are set from two separate flags. The overcover check box
            // shows DDAallowOvercoversIsActive and also enables or disables the four overcover
            // field editors, the same state that cbDDAGeneralOvercoverAllow_CheckUncheck produces
            // on a click.
            rbDDAGeneralModelAggregated.IsChecked = _parameters.DDAAggregatedModelIsActive;
            rbDDAGeneralModelNonDominated.IsChecked = _parameters.DDANonDominatedSolutionsModelIsActive;

            cbDDAGeneralOvercoverAllow.IsChecked = _parameters.DDAallowOvercoversIsActive;
            fieldEditorDDAOvProbability.IsEnabled = _parameters.DDAallowOvercoversIsActive;
            fieldEditorDDAOvMaxIndDur.IsEnabled = _parameters.DDAallowOvercoversIsActive;
            fieldEditorDDAOvMaxTotalDur.IsEnabled = _parameters.DDAallowOvercoversIsActive;
            fieldEditorDDAOvMaxNumber.IsEnabled = _parameters.DDAallowOvercoversIsActive;
        }

        /// <summary>
        /// Gets the user interface for general parameters
        /// </summary>
        public void GetInitGenericParamsUI()
        {
            // IsChecked is a nullable bool, so .Value throws InvalidOperationException if one of
            // these controls is ever left in the indeterminate state; the same holds in every
            // GetInit method below.
            _parameters.DDAAggregatedModelIsActive = rbDDAGeneralModelAggregated.IsChecked.Value;
            _parameters.DDANonDominatedSolutionsModelIsActive = rbDDAGeneralModelNonDominated.IsChecked.Value;

            _parameters.DDAallowOvercoversIsActive = cbDDAGeneralOvercoverAllow.IsChecked.Value;
            _parameters.DDAallowOvercoversIsActive = fieldEditorDDAOvProbability.IsEnabled;
            _parameters.DDAallowOvercoversIsActive = fieldEditorDDAOvMaxIndDur.IsEnabled;
            _parameters.DDAallowOvercoversIsActive = fieldEditorDDAOvMaxTotalDur.IsEnabled;
            _parameters.DDAallowOvercoversIsActive = fieldEditorDDAOvMaxNumber.IsEnabled;
        }
        #endregion general


        #region algorithm_parameters
        /// <summary>
        /// Reload original values for the GenT Algorithm Parameters
        /// </summary>
        public void ResetInitAlgorithmParamsUI()
        {
            // Follows the same pattern as ResetInitGenericParamsUI: SetupAlgorithmParameters
            // reloads this section's values in _parameters, then SetInitAlgorithmParamsUI pushes
            // them into the sliders and the duplicates check box.
            _parameters.SetupAlgorithmParameters();
            SetInitAlgorithmParamsUI();
        }

        /// <summary>
        /// Initiates the user interface for the GenT Algorithm parameters
        /// </summary>
        public void SetInitAlgorithmParamsUI()
        {
            // Before the sliders are filled, three choice lists on _parameters are rebuilt from
            // localized resources: three crossing probability units, two solution selection values
            // and two distance values. A missing key makes the resource indexer return null, and
            // the ToString call then throws NullReferenceException.
            _parameters.DDACrossingProbabilitiesUnits =
            new string[] { Application.Current.Resources["DDAAlgorithmParamsCrossProbNone"].ToString(),
                           Application.Current.Resources["DDAAlgorithmParamsCrossProbPriorities"].ToString(),
                           Application.Current.Resources["DDAAlgorithmParamsCrossProbPerc"].ToString()};

            _parameters.DDASolutionSelectionVals =
            new string[] { Application.Current.Resources["DDAAlgorithmParamsSolutionSelectClustering"].ToString(),
                           Application.Current.Resources["DDAAlgorithmParamsSolutionSelectLexOrder"].ToString()};

            _parameters.DDADistanceBetweenSolutionVals =
            new string[] { Application.Current.Resources["DDAAlgorithmParamsSolDistSolSpace"].ToString(),
                           Application.Current.Resources["DDAAlgorithmParamsSolDistCritSpace"].ToString()};


            //$---------------------------------------
            sldPopulationDimension.Value = _parameters.DDAPopulationDimension;
            // Each slider takes its value straight from the matching property. WPF coerces a
            // slider's Value into its Minimum to Maximum range, so an out-of-range stored value
            // shows clamped, and the clamped number is what GetInitAlgorithmParamsUI later writes
            // back.
            sldIndividualsPerRun.Value = _parameters.DDAIndividualsPerRunPerc;
            sldElementsInExtPop.Value = _parameters.DDAElementsExtPopPerc;

            //$---------------------------------------
            sldDecreasingTemperature.Value = _parameters.DDATempDecreaseRate;
            sldIntervalBGenerations.Value = _parameters.DDAGapBetweenGenerations;

            sldMininumDistance.Value = _parameters.DDAPopMinDistance;
            sldMinimumEntropy.Value = _parameters.DDAPopMinEntropy;

            //$---------------------------------------
            sldUnion.Value = _parameters.DDAUnionCrossingProb;
            // Union, two-point and swap crossing, followed by the five mutation kinds, each have
            // their own slider. No normalisation between these probabilities happens here, so they
            // are shown and later stored exactly as the user leaves them.
            sldTwoPoint.Value = _parameters.DDATwoPointsCrossingProb;
            sldSwap.Value = _parameters.DDASwapCrossingProb;

            sldImprove.Value = _parameters.DDAImproveMutationProb;
            sldDestroy.Value = _parameters.DDADestroyMutationProb;
            sldDestRate.Value = _parameters.DDADestRateMutationProb;
            sldEmpty.Value = _parameters.DDAEmptyMutationProb;
            sldVehicleDuties.Value = _parameters.DDAShiftsMutationProb;

            //$---------------------------------------
            chBoxDuplicates.IsChecked = _parameters.DDADuplicatesIsActive;
        }

        /// <summary>
        /// Gets the user interface for the GenT Algorithm parameters
        /// </summary>
        public void GetInitAlgorithmParamsUI()
        {
            // Population dimension and individuals per run are truncated by the int cast, so a
            // slider at 49.7 stores 49. The remaining algorithm values keep the slider's full
            // double value.
            _parameters.DDAPopulationDimension = (int)sldPopulationDimension.Value;
            _parameters.DDAIndividualsPerRunPerc = (int)sldIndividualsPerRun.Value;
            _parameters.DDAElementsExtPopPerc = sldElementsInExtPop.Value;

            _parameters.DDATempDecreaseRate = sldDecreasingTemperature.Value;
            _parameters.DDAGapBetweenGenerations = sldIntervalBGenerations.Value;

            _parameters.DDAPopMinDistance = sldMininumDistance.Value;
            _parameters.DDAPopMinEntropy = sldMinimumEntropy.Value;

            _parameters.DDAUnionCrossingProb = sldUnion.Value;
            _parameters.DDATwoPointsCrossingProb = sldTwoPoint.Value;
            _parameters.DDASwapCrossingProb = sldSwap.Value;

            _parameters.DDAImproveMutationProb = sldImprove.Value;
            _parameters.DDADestroyMutationProb = sldDestroy.Value;
            _parameters.DDADestRateMutationProb = sldDestRate.Value;
            _parameters.DDAEmptyMutationProb = sldEmpty.Value;
            _parameters.DDAShiftsMutationProb = sldVehicleDuties.Value;

            _parameters.DDADuplicatesIsActive = chBoxDuplicates.IsChecked.Value;
            // Solution selection is set to index 0 on every read-back rather than being taken from
            // any control.
            _parameters.DDASolutionSelection = 0;
        }
        #endregion algorithm_parameters


        #region driver_duty_types
        /// <summary>
        /// Reload original values for DriverDutyTypes
        /// </summary>
        public void ResetInitDriverDutyTypesUI()
        {
            // SetInitDriverDutyTypesUI starts with its own SetupDriverDutyTypes call, so after
            // this reset the setup has run twice before the entries are rebuilt from the schedule.
            _parameters.SetupDriverDutyTypes();
            SetInitDriverDutyTypesUI();
        }

        /// <summary>
        /// Initiates the user interface for DriverDutyTypes
        /// </summary>
        public void SetInitDriverDutyTypesUI()
        {

            // Runs before the loop, so every fill, whether from the constructor, from
            // ResetInitAllParamsUI or from this tab's reset, begins from the state
            // SetupDriverDutyTypes leaves in _parameters.
            _parameters.SetupDriverDutyTypes();

            DriverDutiesGenTDDTypesParameters wModel = new DriverDutiesGenTDDTypesParameters(false);
            DriverDutiesGenTDDTypesParameters wDDTypeParameters;
            //$----------------------------------------------------------------------------------
            foreach (LanvoLor.Domain.Schedule.DriverDutyType wDriverDutyType in _world.GlDocument.Schedule.DriverDutyTypes)
            {
                // Creates one parameters entry for each driver duty type found in the world's
                // schedule, named after it.
                wDDTypeParameters = new DriverDutiesGenTDDTypesParameters(false);

                wDDTypeParameters.Name = wDriverDutyType.Name;
                // Each entry gets three localized average-duration penalty choices in a fixed
                // order: the cbddaAvgDurPenaltyByFault, cbddaAvgDurPenaltyNone and
                // cbddaAvgDurPenaltyByExcess resources. Any code that picks a choice by position
                // depends on this order.
                wDDTypeParameters.AvgDurPenaltyItemsList.Add(Application.Current.Resources["cbddaAvgDurPenaltyByFault"].ToString());
                wDDTypeParameters.AvgDurPenaltyItemsList.Add(Application.Current.Resources["cbddaAvgDurPenaltyNone"].ToString());
                wDDTypeParameters.AvgDurPenaltyItemsList.Add(Application.Current.Resources["cbddaAvgDurPenaltyByExcess"].ToString());

                //$----------------------------------------------------------------------------------

                _parameters.DDADriverDutyTypesList.Add(wDDTypeParameters);
            }

            // If the list is still empty after the loop, the grid gets one placeholder object and
            // is disabled, and the method returns before ItemsSource is assigned. Otherwise the
            // grid is bound to _parameters.DDAActiveDDTs, not to the DDADriverDutyTypesList that
            // the loop just filled.
            if (_parameters.DDADriverDutyTypesList.Count == 0)
            {
                dataGridDriverDutyTypes.Items.Add(new Object());
                dataGridDriverDutyTypes.IsEnabled = false;

                return;
            }


            //$----------------------------------------------------------------------------------
            dataGridDriverDutyTypes.ItemsSource = _parameters.DDAActiveDDTs;
        }
        #endregion driver_duty_types


        #region solution_evaluation_criteria
        /// <summary>
        /// Reload original values for Solution Evaluation Criteria
        /// </summary>
        public void ResetInitSolutionEvaluationCriteriaParamsUI()
        {
            // SetupSolutionEvaluationCriteria restores this section's defaults in _parameters
            // before the check boxes and sliders are redrawn from them.
            _parameters.SetupSolutionEvaluationCriteria();
            SetInitSolutionEvaluationCriteriaParamsUI();
        }

        /// <summary>
        /// Initiates the user interface for Solution Evaluation Criteria
        /// </summary>
        public void SetInitSolutionEvaluationCriteriaParamsUI()
        {
            // Each of the nine criteria follows the same three steps. The check box shows the
            // IsActive flag, the slider shows the value, and the slider is enabled only while the
            // criterion is active, matching the state its _CheckUncheck handler produces.
            cbDDAEvalCriteriaLeftoversNo.IsChecked = _parameters.DDALeftoversNoIsActive;
            sliderDDAEvalCriteriaLeftoversNo.Value = _parameters.DDALeftoversNoVal;
            sliderDDAEvalCriteriaLeftoversNo.IsEnabled = _parameters.DDALeftoversNoIsActive;

            cbDDAEvalCriteriaDutiesNo.IsChecked = _parameters.DDADutiesNoIsActive;
            sliderDDAEvalCriteriaDutiesNo.Value = _parameters.DDADutiesNoVal;
            sliderDDAEvalCriteriaDutiesNo.IsEnabled = _parameters.DDADutiesNoIsActive;

            cbDDAEvalCriteriaUncoveredOvrallDur.IsChecked = _parameters.DDAUncoveredScheduleDurIsActive;
            sliderDDAEvalCriteriaUncoveredOvrallDur.Value = _parameters.DDAUncoveredScheduleDurVal;
            sliderDDAEvalCriteriaUncoveredOvrallDur.IsEnabled = _parameters.DDAUncoveredScheduleDurIsActive;

            cbDDAEvalCriteriaGapAvgDuration.IsChecked = _parameters.DDAAvgWantedDurationDeviationPercIsActive;
            sliderDDAEvalCriteriaGapAvgDuration.Value = _parameters.DDAAvgWantedDurationDeviationPercVal;
            sliderDDAEvalCriteriaGapAvgDuration.IsEnabled = _parameters.DDAAvgWantedDurationDeviationPercIsActive;

            cbDDAEvalCriteriaDutiesCost.IsChecked = _parameters.DDADutyCostIsActive;
            sliderDDAEvalCriteriaDutiesCost.Value = _parameters.DDADutyCostVal;
            sliderDDAEvalCriteriaDutiesCost.IsEnabled = _parameters.DDADutyCostIsActive;

            cbDDAEvalCriteriaRunNo.IsChecked = _parameters.DDARunsNoIsActive;
            sliderDDAEvalCriteriaRunNo.Value = _parameters.DDARunsNoVal;
            sliderDDAEvalCriteriaRunNo.IsEnabled = _parameters.DDARunsNoIsActive;

            cbDDAEvalCriteriaDutyTypeDur.IsChecked = _parameters.DDADutyTypeDurationIsActive;
            sliderDDAEvalCriteriaDutyTypeDur.Value = _parameters.DDADutyTypeDurationVal;
            sliderDDAEvalCriteriaDutyTypeDur.IsEnabled = _parameters.DDADutyTypeDurationIsActive;

            cbDDAEvalCriteriaDutyTypePenalty.IsChecked = _parameters.DDADutyTypePenaltyIsActive;
            sliderDDAEvalCriteriaDutyTypePenalty.Value = _parameters.DDADutyTypePenaltyVal;
            sliderDDAEvalCriteriaDutyTypePenalty.IsEnabled = _parameters.DDADutyTypePenaltyIsActive;

            cbDDAEvalCriteriaLeftoversDur.IsChecked = _parameters.DDALeftoversDurationIsActive;
            sliderDDAEvalCriteriaLeftoversDur.Value = _parameters.DDALeftoversDurationVal;
            sliderDDAEvalCriteriaLeftoversDur.IsEnabled = _parameters.DDALeftoversDurationIsActive;
        }

        /// <summary>
        /// Gets the user interface for Solution Evaluation Criteria
        /// </summary>
        public void GetInitSolutionEvaluationCriteriaParamsUI()
        {
            // Every criterion value is truncated by the int cast, so a slider at 7.9 stores 7.
            _parameters.DDALeftoversNoIsActive = cbDDAEvalCriteriaLeftoversNo.IsChecked.Value;
            _parameters.DDALeftoversNoVal = (int)sliderDDAEvalCriteriaLeftoversNo.Value;
            _parameters.DDALeftoversNoIsActive = sliderDDAEvalCriteriaLeftoversNo.IsEnabled;

            _parameters.DDADutiesNoIsActive = cbDDAEvalCriteriaDutiesNo.IsChecked.Value;
            _parameters.DDADutiesNoVal = (int)sliderDDAEvalCriteriaDutiesNo.Value;
            _parameters.DDADutiesNoIsActive = sliderDDAEvalCriteriaDutiesNo.IsEnabled;

            _parameters.DDAUncoveredScheduleDurIsActive = cbDDAEvalCriteriaUncoveredOvrallDur.IsChecked.Value;
            _parameters.DDAUncoveredScheduleDurVal = (int)sliderDDAEvalCriteriaUncoveredOvrallDur.Value;
            _parameters.DDAUncoveredScheduleDurIsActive = sliderDDAEvalCriteriaUncoveredOvrallDur.IsEnabled;

            _parameters.DDAAvgWantedDurationDeviationPercIsActive = cbDDAEvalCriteriaGapAvgDuration.IsChecked.Value;
            _parameters.DDAAvgWantedDurationDeviationPercVal = (int)sliderDDAEvalCriteriaGapAvgDuration.Value;
            _parameters.DDAAvgWantedDurationDeviationPercIsActive = sliderDDAEvalCriteriaGapAvgDuration.IsEnabled;

            _parameters.DDADutyCostIsActive = cbDDAEvalCriteriaDutiesCost.IsChecked.Value;
            _parameters.DDADutyCostVal = (int)sliderDDAEvalCriteriaDutiesCost.Value;
            _parameters.DDADutyCostIsActive = sliderDDAEvalCriteriaDutiesCost.IsEnabled;

            _parameters.DDARunsNoIsActive = cbDDAEvalCriteriaRunNo.IsChecked.Value;
            _parameters.DDARunsNoVal = (int)sliderDDAEvalCriteriaRunNo.Value;
            _parameters.DDARunsNoIsActive = sliderDDAEvalCriteriaRunNo.IsEnabled;

            _parameters.DDADutyTypeDurationIsActive = cbDDAEvalCriteriaDutyTypeDur.IsChecked.Value;
            _parameters.DDADutyTypeDurationVal = (int)sliderDDAEvalCriteriaDutyTypeDur.Value;
            _parameters.DDADutyTypeDurationIsActive = sliderDDAEvalCriteriaDutyTypeDur.IsEnabled;

            _parameters.DDADutyTypePenaltyIsActive = cbDDAEvalCriteriaDutyTypePenalty.IsChecked.Value;
            _parameters.DDADutyTypePenaltyVal = (int)sliderDDAEvalCriteriaDutyTypePenalty.Value;
            _parameters.DDADutyTypePenaltyIsActive = sliderDDAEvalCriteriaDutyTypePenalty.IsEnabled;

            _parameters.DDALeftoversDurationIsActive = cbDDAEvalCriteriaLeftoversDur.IsChecked.Value;
            _parameters.DDALeftoversDurationVal = (int)sliderDDAEvalCriteriaLeftoversDur.Value;
            _parameters.DDALeftoversDurationIsActive = sliderDDAEvalCriteriaLeftoversDur.IsEnabled;
        }
        #endregion solution_evaluation_criteria


        #region parameters_of_evaluation_criteria
        /// <summary>
        /// Reload original values for Evaluation Criteria Parameters
        /// </summary>
        public void ResetInitCriteriaParamsUI()
        {
            // SetupCriteriaParameters restores the defaults before the redraw. The only control
            // set in code for this section is the add-penalty check box; the numeric values are
            // shown by the field editors from CreateFieldsEditor.
            _parameters.SetupCriteriaParameters();
            SetInitCriteriaParamsUI();
        }

        /// <summary>
        /// Initiates the user interface for Evaluation Criteria Parameters
        /// </summary>
        public void SetInitCriteriaParamsUI()
        {
            // This is the only control of this section that the SetInit and GetInit pair moves
            // between the UI and _parameters.
            cbDDACriteriaParamsAddPenalty.IsChecked = _parameters.DDAAddPenaltyToDutyCostIsActive;
        }

        /// <summary>
        /// Gets the user interface for Evaluation Criteria Parameters
        /// </summary>
        public void GetInitCriteriaParamsUI()
        {
            _parameters.DDAAddPenaltyToDutyCostIsActive = cbDDACriteriaParamsAddPenalty.IsChecked.Value;
        }
        #endregion parameters_of_evaluation_criteria


        #region uncovered_work_blocks
        /// <summary>
        /// Reload original values for Restrictions Uncovered WB
        /// </summary>
        public void ResetInitRestrictionsUncoveredWBParamsUI()
        {
            // SetupRestrictionsUncoveredWB restores this section's defaults in _parameters, then
            // the radio buttons, sliders and editors are redrawn from them.
            _parameters.SetupRestrictionsUncoveredWB();
            SetInitRestrictionsUncoveredWBParamsUI();
        }

        /// <summary>
        /// Initiates the user interface for Restrictions Uncovered WB
        /// </summary>
        public void SetInitRestrictionsUncoveredWBParamsUI()
        {
            //$-----------------------------------------
            rbDDAUncoveredWorkBlocksMinMaxDur.IsChecked = _parameters.DDAMinMaxDurationsIsActive;

            // The min/max mode drives its own group of four controls: the two duration editors and
            // the two penalty sliders. All four follow DDAMinMaxDurationsIsActive, and the penalty
            // levels are shown even while that mode is off.
            sliderDDAWbRestrictionsDurMinPen.Value = _parameters.DDAMinDurationPenaltyLevel;
            sliderDDAWbRestrictionsDurMaxPen.Value = _parameters.DDAMaxDurationPenaltyLevel;

            fieldEditorDDAMinDuration.IsEnabled = _parameters.DDAMinMaxDurationsIsActive;
            fieldEditorDDAMaxDuration.IsEnabled = _parameters.DDAMinMaxDurationsIsActive;
            sliderDDAWbRestrictionsDurMinPen.IsEnabled = _parameters.DDAMinMaxDurationsIsActive;
            sliderDDAWbRestrictionsDurMaxPen.IsEnabled = _parameters.DDAMinMaxDurationsIsActive;

            //$-----------------------------------------
            rbDDAUncoveredWorkBlocksAvgDur.IsChecked = _parameters.DDAAvgDurationIsActive;

            // The average mode drives the average-duration editor, both deviation labels and both
            // deviation sliders through DDAAvgDurationIsActive. The two radio buttons are set from
            // independent flags, so the click handlers below are what keep them opposite.
            fieldEditorDDAUncoveredWorkBlocksAvgDurVal.IsEnabled = _parameters.DDAAvgDurationIsActive;
            lblDDAUncoveredWorkBlocksDeviationByExcess.IsEnabled = _parameters.DDAAvgDurationIsActive;
            lblDDAUncoveredWorkBlocksDeviationByFault.IsEnabled = _parameters.DDAAvgDurationIsActive;
            sliderDDAWbRestrictionsDeviationByExcess.IsEnabled = _parameters.DDAAvgDurationIsActive;
            sliderDDAWbRestrictionsDeviationByFault.IsEnabled = _parameters.DDAAvgDurationIsActive;

            // The deviation penalty levels are loaded whatever the mode, so the disabled sliders
            // still show the stored levels when the user switches to the average mode.
            sliderDDAWbRestrictionsDeviationByExcess.Value = _parameters.DDADeviationByExcessPenaltyLevel;
            sliderDDAWbRestrictionsDeviationByFault.Value = _parameters.DDADeviationByFaultPenaltyLevel;
        }
        /// <summary>
        /// Gets the user interface for Restrictions Uncovered WB
        /// </summary>
        public void GetInitRestrictionsUncoveredWBParamsUI()
        {
            //$-----------------------------------------
            _parameters.DDAMinMaxDurationsIsActive = rbDDAUncoveredWorkBlocksMinMaxDur.IsChecked.Value;

            // The penalty levels are truncated to int, so a slider at 3.6 stores 3.
            _parameters.DDAMinDurationPenaltyLevel = (int)sliderDDAWbRestrictionsDurMinPen.Value;
            _parameters.DDAMaxDurationPenaltyLevel = (int)sliderDDAWbRestrictionsDurMaxPen.Value;

            _parameters.DDAMinMaxDurationsIsActive = fieldEditorDDAMinDuration.IsEnabled;

            //$-----------------------------------------
            _parameters.DDAAvgDurationIsActive = rbDDAUncoveredWorkBlocksAvgDur.IsChecked.Value;

            _parameters.DDAAvgDurationIsActive = lblDDAUncoveredWorkBlocksDeviationByFault.IsEnabled;

            // Both deviation penalty levels are read back whatever mode is selected, with the same
            // int truncation.
            _parameters.DDADeviationByExcessPenaltyLevel = (int)sliderDDAWbRestrictionsDeviationByExcess.Value;
            _parameters.DDADeviationByFaultPenaltyLevel = (int)sliderDDAWbRestrictionsDeviationByFault.Value;
        }
        #endregion uncovered_work_blocks


        #region all
        /// <summary>
        /// Reload original values for all parameters
        /// </summary>
        public void ResetInitAllParamsUI()
        {
            // Each section's Setup call comes before its SetInit call, so every control ends up
            // showing restored defaults. Driver duty types have no separate Setup call here
            // because SetInitDriverDutyTypesUI performs it itself.
            _parameters.SetupGenericParameters();
            SetInitGenericParamsUI();
            //$-------------------------
            _parameters.SetupAlgorithmParameters();
            SetInitAlgorithmParamsUI();
            //$-------------------------
            //$ SetupDriverDutyTypes
            SetInitDriverDutyTypesUI();
            //$-------------------------
            _parameters.SetupSolutionEvaluationCriteria();  
            // These criteria and the criteria parameters are restored after the algorithm section
            // and the driver duty types; the sections do not read each other's values, so this
            // order only sets which controls refresh first.
            SetInitSolutionEvaluationCriteriaParamsUI();
            //$-------------------------
            _parameters.SetupCriteriaParameters();  
            SetInitCriteriaParamsUI();
            //$-------------------------
            _parameters.SetupRestrictionsUncoveredWB();
            SetInitRestrictionsUncoveredWBParamsUI();
        }

        /// <summary>
        /// Initiates the user interface for all parameters
        /// </summary>
        public void SetInitAllParamsUI()
        {
            // Fills every section from the current _parameters without restoring defaults. It runs
            // from the constructor, before CreateFieldsEditor has given the editors their Field
            // and Element, so the only editor property it touches is IsEnabled.
            SetInitGenericParamsUI();
            SetInitAlgorithmParamsUI();     
            SetInitDriverDutyTypesUI();            
            SetInitSolutionEvaluationCriteriaParamsUI();
            SetInitCriteriaParamsUI();
            SetInitRestrictionsUncoveredWBParamsUI();
        }

        /// <summary>
        /// Gets the user interface for all parameters
        /// </summary>
        public void GetInitAllParamsUI()
        {
            // Copies control state back in the same section order as SetInitAllParamsUI. Driver
            // duty types have no GetInit step; their grid uses _parameters.DDAActiveDDTs as its
            // ItemsSource.
            GetInitGenericParamsUI();
            GetInitAlgorithmParamsUI();           
            GetInitSolutionEvaluationCriteriaParamsUI();
            GetInitCriteriaParamsUI();
            GetInitRestrictionsUncoveredWBParamsUI();
        }
        #endregion all


        #endregion Private Methods

        #region ParametersWindow_Events

        /// <summary>
        /// ErrorProviderLoaded is executed when the window content is rendered
        /// </summary>
        void Window_ContentRendered(object sender, EventArgs e)
        {
            // Hands the sender on to the error provider once the window content has been rendered,
            // passing null in place of the event arguments.
            errorProvider.ErrorProviderLoaded(sender, null);
        }

        /// <summary>
        /// Window_Loaded is executed when the window is loaded
        /// POS: fields editors are created.
        /// </summary>
        /// <param name="sender">The object where the event handler is attached</param>
        /// <param name="e">The event data</param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // WPF can raise Loaded more than once for a window. This guard keeps the editors from
            // being configured again and added to _fieldEditorList a second time.
            if (!_isCreated)
            {
                // The title joins two resource entries, the algorithm name and the configuration
                // label, with " - " between them; the second entry is concatenated as an object,
                // so its ToString text is used.
                Title = Application.Current.Resources["GenT_AlgorithmName"].ToString() + " - "
                      + Application.Current.Resources["configurationLabel"];

                //$------------------
                CreateFieldsEditor();
                // The editors are configured first, and then the error provider gets the same
                // _parameters as DataContext, so it reports on the object the editors are editing.
                errorProvider.DataContext = _parameters;


                // The flag is set before the LockControls check, so the guard is in place even
                // when the population dimension slider is left enabled.
                _isCreated = true;

                // LockControls is read only here, inside the first-load branch, which is why it
                // must be set before the window is loaded.
                if (LockControls)
                {
                    sldPopulationDimension.IsEnabled = false;
                }
            }
        }

        /// <summary>
        /// Reload values from original algorithm parameters.
        /// POS: the original parameters are loaded in the controls.
        /// </summary>
        /// <param name="sender">The object where the event handler is attached</param>
        /// <param name="e">The event data</param>
        private void btnResetParameters_Click(object sender, RoutedEventArgs e)
        {
            // Restores every section's defaults in the order that ResetInitAllParamsUI sets out.
            ResetInitAllParamsUI();
        }

        /// <summary>
        /// Restores the general parameters of the GenT algorithm to their default values.
        /// POS: the original GenT parameters are loaded in the controls.
        /// </summary>
        /// <param name="sender">The object where the event handler is attached</param>
        /// <param name="e">The event data</param>
        private void btnResetParametersTabGeneral_Click(object sender, RoutedEventArgs e)
        {
            // Only the general section is restored; values edited on the other tabs stay as they
            // are.
            ResetInitGenericParamsUI();
        }

        /// <summary>
        /// Restores the GenT algorithm parameters to their default values.
        /// POS: the original GenT parameters are loaded in the controls.
        /// </summary>
        /// <param name="sender">The object where the event handler is attached</param>
        /// <param name="e">The event data</param>
        private void btnResetParametersTabAlgParams_Click(object sender, RoutedEventArgs e)
        {
            // Only the algorithm parameters are restored, which also rebuilds their three
            // localized choice lists.
            ResetInitAlgorithmParamsUI();
        }

        /// <summary>
        /// Restores the solution evaluation criteria of the GenT algorithm to their default values.
        /// POS: the original GenT parameters are loaded in the controls.
        /// </summary>
        /// <param name="sender">The object where the event handler is attached</param>
        /// <param name="e">The event data</param>
        private void btnResetParametersTabEvaluationCriteria_Click(object sender, RoutedEventArgs e)
        {
            // Restores the nine evaluation criteria, both their active flags and their values.
            ResetInitSolutionEvaluationCriteriaParamsUI();
        }
        /// <summary>
        /// Restores the criteria parameters of the GenT algorithm to their default values.
        /// POS: the original GenT parameters are loaded in the controls.
        /// </summary>
        /// <param name="sender">The object where the event handler is attached</param>
        /// <param name="e">The event data</param>
        private void btnResetParametersTabCriteriaParams_Click(object sender, RoutedEventArgs e)
        {
            // Restores the criteria parameters, of which only the add-penalty check box is redrawn
            // in code.
            ResetInitCriteriaParamsUI();
        }
        /// <summary>
        /// Restores the uncovered work blocks parameters of the GenT algorithm to their default values.
        /// POS: the original GenT parameters are loaded in the controls.
        /// </summary>
        /// <param name="sender">The object where the event handler is attached</param>
        /// <param name="e">The event data</param>
        private void btnResetParametersTabUncoveredWorkBlocks_Click(object sender, RoutedEventArgs e)
        {
            // Restores the uncovered work blocks section, including which of its two modes is
            // selected.
            ResetInitRestrictionsUncoveredWBParamsUI();
        }
        /// <summary>
        /// Restores the driver duty types of the GenT algorithm to their default values.
        /// POS: the original GenT parameters are loaded in the controls.
        /// </summary>
        /// <param name="sender">The object where the event handler is attached</param>
        /// <param name="e">The event data</param>
        public void btnResetParametersTabDriverDutyTypes_Click(object sender, RoutedEventArgs e)
        {
            // Reruns SetupDriverDutyTypes and rebuilds the driver duty type entries from the
            // schedule.
            ResetInitDriverDutyTypesUI();
        }

        #region general_change_values

        /// <summary>
        /// Toggles the overcover permission and enables the overcover fields accordingly.
        /// </summary>
        /// <param name="sender">The object where the event handler is attached</param>
        /// <param name="e">The event data</param>
        private void cbDDAGeneralOvercoverAllow_CheckUncheck(object sender, RoutedEventArgs e)
        {
            // The flag goes into _parameters at once, not when OK is pressed, so the four editors'
            // enabled state and the stored flag stay in step while the user edits. Parameters
            // returns the same object as _parameters.
            _parameters.DDAallowOvercoversIsActive = cbDDAGeneralOvercoverAllow.IsChecked.Value;
            fieldEditorDDAOvProbability.IsEnabled = Parameters.DDAallowOvercoversIsActive;
            fieldEditorDDAOvMaxIndDur.IsEnabled = Parameters.DDAallowOvercoversIsActive;
            fieldEditorDDAOvMaxTotalDur.IsEnabled = Parameters.DDAallowOvercoversIsActive;
            fieldEditorDDAOvMaxNumber.IsEnabled = Parameters.DDAallowOvercoversIsActive;
        }
        #endregion general_change_values


        #region solution_evaluation_criteria_events
        /// <summary>
        /// This function toggles the activitation of the corresponding evaluation criteria and sets the corresponding value
        /// </summary>
        private void cbDDAEvalCriteriaLeftoversNo_CheckUncheck(object sender, RoutedEventArgs e)
        {
            // The active flag is stored immediately. On uncheck, ResetDDALeftoversNoVal restores
            // the value inside _parameters and the slider is moved to it, so an unchecked
            // criterion both shows and stores its reset value. Checking leaves the value alone and
            // only enables the slider.
            _parameters.DDALeftoversNoIsActive = cbDDAEvalCriteriaLeftoversNo.IsChecked.Value;
            if (_parameters.DDALeftoversNoIsActive == false)
            {
                _parameters.ResetDDALeftoversNoVal();
                sliderDDAEvalCriteriaLeftoversNo.Value = _parameters.DDALeftoversNoVal;
            }
            sliderDDAEvalCriteriaLeftoversNo.IsEnabled = _parameters.DDALeftoversNoIsActive;
        }

        /// <summary>
        /// This function toggles the activitation of the corresponding evaluation criteria and sets the corresponding value
        /// </summary>
        public void cbDDAEvalCriteriaDutiesNo_CheckUncheck(object sender, RoutedEventArgs e)
        {
            // Same pattern as the leftovers-number handler, for the duties-number criterion:
            // unchecking with the slider at 12 calls ResetDDADutiesNoVal, and the slider jumps to
            // whatever that leaves in DDADutiesNoVal.
            _parameters.DDADutiesNoIsActive = cbDDAEvalCriteriaDutiesNo.IsChecked.Value;
            if (_parameters.DDADutiesNoIsActive == false)
            {
                _parameters.ResetDDADutiesNoVal();
                sliderDDAEvalCriteriaDutiesNo.Value = _parameters.DDADutiesNoVal;
            }
            sliderDDAEvalCriteriaDutiesNo.IsEnabled = _parameters.DDADutiesNoIsActive;
        }

        /// <summary>
        /// This function toggles the activitation of the corresponding evaluation criteria and sets the corresponding value
        /// </summary>
        public void cbDDAEvalCriteriaUncoveredOvrallDur_CheckUncheck(object sender, RoutedEventArgs e)
        {
            // Same pattern for the uncovered overall schedule duration criterion; the reset
            // happens in _parameters first, then the slider follows.
            _parameters.DDAUncoveredScheduleDurIsActive = cbDDAEvalCriteriaUncoveredOvrallDur.IsChecked.Value;
            if (_parameters.DDAUncoveredScheduleDurIsActive == false)
            {
                _parameters.ResetDDAUncoveredScheduleDurVal();
                sliderDDAEvalCriteriaUncoveredOvrallDur.Value = _parameters.DDAUncoveredScheduleDurVal;
            }
            sliderDDAEvalCriteriaUncoveredOvrallDur.IsEnabled = _parameters.DDAUncoveredScheduleDurIsActive;
        }

        /// <summary>
        /// This function toggles the activitation of the corresponding evaluation criteria and sets the corresponding value
        /// </summary>
        public void cbDDAEvalCriteriaGapAvgDuration_CheckUncheck(object sender, RoutedEventArgs e)
        {
            // Same pattern for the deviation from the wanted average duration, kept as a
            // percentage value.
            _parameters.DDAAvgWantedDurationDeviationPercIsActive = cbDDAEvalCriteriaGapAvgDuration.IsChecked.Value;
            if (_parameters.DDAAvgWantedDurationDeviationPercIsActive == false)
            {
                _parameters.ResetDDAAvgWantedDurationDeviationPercVal();
                sliderDDAEvalCriteriaGapAvgDuration.Value = _parameters.DDAAvgWantedDurationDeviationPercVal;
            }
            sliderDDAEvalCriteriaGapAvgDuration.IsEnabled = _parameters.DDAAvgWantedDurationDeviationPercIsActive;
        }

        /// <summary>
        /// This function toggles the activitation of the corresponding evaluation criteria and sets the corresponding value
        /// </summary>
        public void cbDDAEvalCriteriaDutiesCost_CheckUncheck(object sender, RoutedEventArgs e)
        {
            // Same pattern for the duty cost criterion: on uncheck the stored value is reset and
            // mirrored in the disabled slider.
            _parameters.DDADutyCostIsActive = cbDDAEvalCriteriaDutiesCost.IsChecked.Value;
            if (_parameters.DDADutyCostIsActive == false)
            {
                _parameters.ResetDDADutyCostVal();
                sliderDDAEvalCriteriaDutiesCost.Value = _parameters.DDADutyCostVal;
            }
            sliderDDAEvalCriteriaDutiesCost.IsEnabled = _parameters.DDADutyCostIsActive;
        }

        /// <summary>
        /// This function toggles the activitation of the corresponding evaluation criteria and sets the corresponding value
        /// </summary>
        public void cbDDAEvalCriteriaRunNo_CheckUncheck(object sender, RoutedEventArgs e)
        {
            // Same pattern for the number of runs criterion.
            _parameters.DDARunsNoIsActive = cbDDAEvalCriteriaRunNo.IsChecked.Value;
            if (_parameters.DDARunsNoIsActive == false)
            {
                _parameters.ResetDDARunsNoVal();
                sliderDDAEvalCriteriaRunNo.Value = _parameters.DDARunsNoVal;
            }
            sliderDDAEvalCriteriaRunNo.IsEnabled = _parameters.DDARunsNoIsActive;
        }

        /// <summary>
        /// This function toggles the activitation of the corresponding evaluation criteria and sets the corresponding value
        /// </summary>
        public void cbDDAEvalCriteriaDutyTypeDur_CheckUncheck(object sender, RoutedEventArgs e)
        {
            // Same pattern for the duty type duration criterion.
            _parameters.DDADutyTypeDurationIsActive = cbDDAEvalCriteriaDutyTypeDur.IsChecked.Value;
            if (_parameters.DDADutyTypeDurationIsActive == false)
            {
                _parameters.ResetDDADutyTypeDurationVal();
                sliderDDAEvalCriteriaDutyTypeDur.Value = _parameters.DDADutyTypeDurationVal;
            }
            sliderDDAEvalCriteriaDutyTypeDur.IsEnabled = _parameters.DDADutyTypeDurationIsActive;
        }

        /// <summary>
        /// This function toggles the activitation of the corresponding evaluation criteria and sets the corresponding value
        /// </summary>
        public void cbDDAEvalCriteriaDutyTypePenalty_CheckUncheck(object sender, RoutedEventArgs e)
        {
            // Same pattern for the duty type penalty criterion.
            _parameters.DDADutyTypePenaltyIsActive = cbDDAEvalCriteriaDutyTypePenalty.IsChecked.Value;
            if (_parameters.DDADutyTypePenaltyIsActive == false)
            {
                _parameters.ResetDDADutyTypePenaltyVal();
                sliderDDAEvalCriteriaDutyTypePenalty.Value = _parameters.DDADutyTypePenaltyVal;
            }
            sliderDDAEvalCriteriaDutyTypePenalty.IsEnabled = _parameters.DDADutyTypePenaltyIsActive;
        }

        /// <summary>
        /// This function toggles the activitation of the corresponding evaluation criteria and sets the corresponding value
        /// </summary>
        public void cbDDAEvalCriteriaLeftoversDur_CheckUncheck(object sender, RoutedEventArgs e)
        {
            // Same pattern for the leftovers duration criterion, the last of the nine.
            _parameters.DDALeftoversDurationIsActive = cbDDAEvalCriteriaLeftoversDur.IsChecked.Value;
            if (_parameters.DDALeftoversDurationIsActive == false)
            {
                _parameters.ResetDDALeftoversDurationVal();
                sliderDDAEvalCriteriaLeftoversDur.Value = _parameters.DDALeftoversDurationVal;
            }
            sliderDDAEvalCriteriaLeftoversDur.IsEnabled = _parameters.DDALeftoversDurationIsActive;
        }
        #endregion solution_evaluation_criteria_events


        #region uncovered_work_blocks_change_values
        /// <summary>
        /// Prepare to set a minimum and maximum duration for the uncovered work blocks 
        /// </summary>
        /// <param name="sender">The object where the event handler is attached</param>
        /// <param name="e">The event data</param>
        private void rbDDAUncoveredWorkBlocksMinMaxDurChecked_Click(object sender, RoutedEventArgs e)
        {
            //$------------
            rbDDAUncoveredWorkBlocksAvgDur.IsChecked = false;

            // The two modes are made exclusive by hand. The average option is cleared first, and
            // its flag and five controls follow it to false; then the min/max option is set and
            // its four controls are enabled. This leaves DDAAvgDurationIsActive false and
            // DDAMinMaxDurationsIsActive true.
            _parameters.DDAAvgDurationIsActive = rbDDAUncoveredWorkBlocksAvgDur.IsChecked.Value;

            fieldEditorDDAUncoveredWorkBlocksAvgDurVal.IsEnabled = _parameters.DDAAvgDurationIsActive;
            lblDDAUncoveredWorkBlocksDeviationByExcess.IsEnabled = _parameters.DDAAvgDurationIsActive;
            lblDDAUncoveredWorkBlocksDeviationByFault.IsEnabled = _parameters.DDAAvgDurationIsActive;
            sliderDDAWbRestrictionsDeviationByExcess.IsEnabled = _parameters.DDAAvgDurationIsActive;
            sliderDDAWbRestrictionsDeviationByFault.IsEnabled = _parameters.DDAAvgDurationIsActive;

            //$------------
            rbDDAUncoveredWorkBlocksMinMaxDur.IsChecked = true;

            _parameters.DDAMinMaxDurationsIsActive = rbDDAUncoveredWorkBlocksMinMaxDur.IsChecked.Value;

            fieldEditorDDAMinDuration.IsEnabled = _parameters.DDAMinMaxDurationsIsActive;
            fieldEditorDDAMaxDuration.IsEnabled = _parameters.DDAMinMaxDurationsIsActive;
            sliderDDAWbRestrictionsDurMinPen.IsEnabled = _parameters.DDAMinMaxDurationsIsActive;
            sliderDDAWbRestrictionsDurMaxPen.IsEnabled = _parameters.DDAMinMaxDurationsIsActive;
        }
        /// <summary>
        /// Prepare to set an average duration for the uncovered work blocks 
        /// </summary>
        /// <param name="sender">The object where the event handler is attached</param>
        /// <param name="e">The event data</param>
        private void rbDDAUncoveredWorkBlocksAvgDurChecked_Click(object sender, RoutedEventArgs e)
        {
            //$------------
            rbDDAUncoveredWorkBlocksAvgDur.IsChecked = true;

            // The mirror of the min/max handler. It ends with DDAAvgDurationIsActive true and its
            // five controls enabled, and with DDAMinMaxDurationsIsActive false and the duration
            // editors and penalty sliders disabled.
            _parameters.DDAAvgDurationIsActive = rbDDAUncoveredWorkBlocksAvgDur.IsChecked.Value;

            fieldEditorDDAUncoveredWorkBlocksAvgDurVal.IsEnabled = _parameters.DDAAvgDurationIsActive;
            lblDDAUncoveredWorkBlocksDeviationByExcess.IsEnabled = _parameters.DDAAvgDurationIsActive;
            lblDDAUncoveredWorkBlocksDeviationByFault.IsEnabled = _parameters.DDAAvgDurationIsActive;
            sliderDDAWbRestrictionsDeviationByExcess.IsEnabled = _parameters.DDAAvgDurationIsActive;
            sliderDDAWbRestrictionsDeviationByFault.IsEnabled = _parameters.DDAAvgDurationIsActive;


            //$------------
            rbDDAUncoveredWorkBlocksMinMaxDur.IsChecked = false;

            _parameters.DDAMinMaxDurationsIsActive = rbDDAUncoveredWorkBlocksMinMaxDur.IsChecked.Value;

            fieldEditorDDAMinDuration.IsEnabled = _parameters.DDAMinMaxDurationsIsActive;
            fieldEditorDDAMaxDuration.IsEnabled = _parameters.DDAMinMaxDurationsIsActive;
            sliderDDAWbRestrictionsDurMinPen.IsEnabled = _parameters.DDAMinMaxDurationsIsActive;
            sliderDDAWbRestrictionsDurMaxPen.IsEnabled = _parameters.DDAMinMaxDurationsIsActive;
        }
        #endregion uncovered_work_blocks_change_values


        /// <summary>
        /// The setup is OK and will be effective after accepted the characteristics window.
        /// POS: if the algorithm parameters are OK, the DialogResult = true.
        /// </summary>
        /// <param name="sender">The object where the event handler is attached</param>
        /// <param name="e">The event data</param>
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // Starts empty; GetMessageErrors fills it, and a non-empty string means there are
            // errors to report.
            String errorsFound = String.Empty;

            // The first check is Enterprise Library validation of the parameters object. It runs
            // before GetInitAllParamsUI, so values still held only by sliders are not part of what
            // it checks; the flags written by the click handlers already are.
            ValidationResults validationResult = Microsoft.Practices.EnterpriseLibrary.Validation.Validation.Validate(_parameters);   // Validates the data
            if (!validationResult.IsValid)  // If the data is not valid shows all the controls validation errors
            {
                // Fills _fieldsWithErrors with the names of the failing fields and errorsFound
                // with the detail text used in the message.
                MessageErrors.GetMessageErrors(Application.Current.Resources, validationResult, ref _fieldsWithErrors, ref errorsFound);

                if (!errorsFound.Equals(String.Empty))
                {

                    // The summary names the fields through Utils.GetFieldsErrorMessage and the
                    // details show errorsFound. Returning afterwards leaves the window open, with
                    // nothing copied back or committed.
                    if (_fieldsWithErrors.Count == 1)
                        Messages.ShowInfoWithDetails(this, this.Title,
                            String.Format(Application.Current.Resources["Parameters_editParametersHasErrors"].ToString(), Utils.GetFieldsErrorMessage(_fieldsWithErrors, this.Resources)), errorsFound);
                    else
                        Messages.ShowInfoWithDetails(this, this.Title,
                            String.Format(Application.Current.Resources["Parameters_editParametersHasErrors"].ToString(), Utils.GetFieldsErrorMessage(_fieldsWithErrors, this.Resources)), errorsFound);

                    this.Cursor = null;
                    return; // The data contains errors
                }
            }

            // From here on, exceptions are caught, the cursor is reset and the message is shown.
            // The first validation block above lies outside this try.
            try
            {
                this.Cursor = Cursors.Wait;
                // Cleared so that the second check reports only the fields flagged by the error
                // provider.
                _fieldsWithErrors.Clear();

                // The second check collects the errors the error provider currently holds for the
                // controls bound to _parameters; any error stops the OK just like the first check
                // does.
                errorsFound = MessageErrors.GetMessageErrors(Application.Current.Resources, errorProvider, ref _fieldsWithErrors);

                if (!errorsFound.Equals(String.Empty))
                {

                    if (_fieldsWithErrors.Count == 1)
                        Messages.ShowInfoWithDetails(this, this.Title,
                            String.Format(Application.Current.Resources["Parameters_editParametersHasErrors"].ToString(), Utils.GetFieldsErrorMessage(_fieldsWithErrors, this.Resources)), errorsFound);
                    else
                        Messages.ShowInfoWithDetails(this, this.Title,
                            String.Format(Application.Current.Resources["Parameters_editParametersHasErrors"].ToString(), Utils.GetFieldsErrorMessage(_fieldsWithErrors, this.Resources)), errorsFound);

                    this.Cursor = null;
                    return; // The data contains errors
                }

                //$-------------------------------------------------
                GetInitAllParamsUI();

                // Commits through the same action that produced _parameters in the constructor,
                // after GetInitAllParamsUI has copied every section back. If UpdateParameters
                // throws, the catch keeps the window open and shows the exception message.
                _action.UpdateParameters();

                // DialogResult can only be set on a window opened with ShowDialog; on any other
                // window WPF throws InvalidOperationException, which lands in the catch below.
                DialogResult = true;
                Close();
            }
            catch (Exception exc)
            {
                // The wait cursor set at the start of the try is cleared before the error box
                // appears.
                this.Cursor = null;
                Messages.ShowError(this, this.Title, exc.Message);
            }
        }

        /// <summary>
        /// All changing in parameters are discarded.
        /// POS: the window is closed with DialogResult = false.
        /// </summary>
        /// <param name="sender">The object where the event handler is attached</param>
        /// <param name="e">The event data</param>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Nothing is copied back or committed here. Flags already written by the check-box and
            // radio handlers remain in _parameters, which is still reachable through the
            // Parameters property.
            DialogResult = false;
            Close();
        }

        #region Help - Tabs management.
        #region DataGrid_Events

        /// <summary>
        /// Method for mouse events, focuses the cell clicked and selects it (or its row)
        /// </summary>
        /// <param name="sender">The datagrid cell individual selected</param>
        /// <param name="e">The event argument</param>
        private void DataGridCell_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Only cells that are neither in edit mode nor read-only are handled, so a click
            // inside a cell's editor goes on as normal.
            DataGridCell cell = sender as DataGridCell;
            if (cell != null && !cell.IsEditing && !cell.IsReadOnly)
            {
                // Focus moves to the cell first, so the selection change below acts on the cell
                // the user just clicked.
                if (!cell.IsFocused)
                {
                    cell.Focus();
                }
                // Selection follows the grid's SelectionUnit: when it is not FullRow the clicked
                // cell itself is selected, and in full-row grids the containing row is selected.
                // Neither branch reselects something already selected.
                DataGrid dataGrid = Dradetro.WPF.UI.Utils.FindVisualParent<DataGrid>(cell);
                if (dataGrid != null)
                {
                    if (dataGrid.SelectionUnit != DataGridSelectionUnit.FullRow)
                    {
                        if (!cell.IsSelected)
                            cell.IsSelected = true;
                    }
                    else
                    {
                        DataGridRow row = Dradetro.WPF.UI.Utils.FindVisualParent<DataGridRow>(cell);
                        if (row != null && !row.IsSelected)
                        {
                            row.IsSelected = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Method for keyboard events, detects when the enter key is pressed and selected the next row and enable to edit.
        /// </summary>
        /// <param name="sender">The datagrid cell individual selected</param>
        /// <param name="e">The event argument</param>
        private void DataGridCell_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Down and Return move one row down and Up moves one row up. Any other key returns at
            // once, so typing into the cell is not affected.
            int nextRow = 0;
            if (e.Key == Key.Down || e.Key == Key.Return)
            {
                nextRow = 1;
            }
            else if (e.Key == Key.Up)
            {
                nextRow = -1;
            }

            if (nextRow == 0)
            {
                return;
            }
            //
            // Gets the cell selected
            //
            DataGridCell cell = sender as DataGridCell;
            // Read-only cells are ignored; for the others, the grid, the cell's own row and every
            // visible row of the grid are looked up in the visual tree.
            if (cell != null && !cell.IsReadOnly)
            {
                //
                // Finds the datagrid where the cell selected is located
                //
                DataGrid dataGrid = Dradetro.WPF.UI.Utils.FindVisualParent<DataGrid>(cell);
                //
                // Finds the row where the cell is located (may be null if the row is selected)
                //
                DataGridRow row = Dradetro.WPF.UI.Utils.FindVisualParent<DataGridRow>(cell);
                //
                // Gets all driverDutyRows for the datagrid
                //
                List<DataGridRow> driverDutyRows = Dradetro.WPF.UI.Utils.FindAllChild<DataGridRow>(dataGrid);
                // With no containing row found, nothing is moved.
                if (row != null)
                {
                    #region Set value Up/Down
                    // Searches the visual row list for the current row. With five rows and the
                    // cell in row 2, Down targets row 3; Up in row 0 gives -1, and Down in row 4
                    // gives 5, and both return without any change.
                    for (int i = 0; i < driverDutyRows.Count; i++)
                    {
                        DataGridRow driverDutyRow = driverDutyRows[i];
                        if (driverDutyRow == row)
                        {
                            if ((i + nextRow) >= driverDutyRows.Count || (i + nextRow) < 0)
                            {
                                return;
                            }
                            //
                            // Gets the next driverDutyRow
                            //
                            DataGridRow nextDriverDutyRow = driverDutyRows[i + nextRow];
                            //
                            // Gets the cells for the next driverDutyRow
                            //
                            List<DataGridCell> nextDriverRows = Dradetro.WPF.UI.Utils.FindAllChild<DataGridCell>(nextDriverDutyRow);
                            // The move goes ahead only if the target row has exactly two cells.
                            // Its second cell, index 1, is then put into edit mode.
                            if (nextDriverRows.Count != 2)
                            {
                                return;     // The drivers list is empty
                            }
                            //
                            // Gets the second cell of the next driverDutyRow
                            //
                            DataGridCell nextCell = nextDriverRows[1];
                            //
                            // Sets the cell for edit mode
                            //
                            nextCell.IsEditing = true;

                            // The grid's selection is set to the index found in the visual row
                            // list, so the highlighted row and the row being edited stay the same.
                            dataGrid.SelectedIndex = i + nextRow;

                            // Stops after the first matching row, since the current row occurs
                            // only once in the list.
                            break;
                        }
                    }
                    #endregion
                }
            }
        }

        #endregion
        #endregion

        #endregion ParametersWindow_Events

    }
}
