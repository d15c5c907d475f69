/*
 * A dialog that edits the parameters of a driver-duty generation algorithm, runs it on a
 * background worker, and copies the chosen solution's new duties into the live world. The
 * constructor reconciles saved parameters with the world's driver duty types and wires the worker.
 * Execute calls Generate, which passes a snapshot of the world to BackgroundWorker_DoWork. The
 * worker repeats build-input, generate, report, then blocks on the worker's AutoResetEvent until
 * Execute signals another run or End asks it to finish. Progress flows back through
 * ReportProgress: codes above 1000 are commands, strings are status text, and int lists are told
 * apart by their length.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using Dradetro.PlanningAlgorithmIntegration.Base;
using Dradetro.WPF.UI.Controls;
using Dradetro.FieldValues.Gui;
using Dradetro.FieldValues;
using LanvoLor.Domain;
using LanvoLor.BusinessLogic.Schedule;
using Dradetro.FieldValues.Changes;
using Dradetro.PlanningAlgorithmAdapter.GL.Converters;
using Dradetro.PlanningAlgorithmIntegration.Interfaces;
using LanvoLor.Domain.Schedule;
using Dradetro.PlanningAlgorithms.DriverDutiesAlgorithms.Domain;
using System.Threading;
using System.Collections.ObjectModel;
using Dradetro.WPF.UI.Converters;
using Dradetro.PlanningAlgorithmAdapter.GL.Adapters;
using Bennedik.Validation.Integration.WPFa;
using System.Windows.Input;
using System.Windows.Media;
using System.Globalization;
using System.IO;

namespace Dradetro.PlanningAlgorithmAdapter.GL
{
  /// <summary>
  /// Interaction logic for DriverDutiesAlgGenTBasicConfigWindow.xaml
  /// </summary>
  public partial class DriverDutiesAlgGenTBasicConfigWindow : Window
  {
    #region members

    /// <summary>
    /// Bound to dDAGenTListView in Window_Loaded. Each three-value performance report clears it,
    /// and each nine-value report inserts a row at index 0, so the newest solution is listed first.
    /// The row the user selects becomes the worker's SolutionIndex when End is clicked.
    /// </summary>
    private ObservableCollection<SolutionData> _solutionsData   = new ObservableCollection<SolutionData>();
    /// <summary>
    /// Set when the window is closed by Cancel or by worker completion; Window_Closing skips its
    /// confirmation prompt when this is true.
    /// </summary>
    private bool _isCancelOrEscape                              = false;
    /// <summary>
    /// Set by btnCancel_Click. While it is false, Window_Closing clears the seed and calls
    /// _action.UpdateParameters.
    /// </summary>
    private bool _isCancel                                      = false;
    private string _algorithmName;
    private List<String> _fieldsWithErrors                      = null;
    /// <summary>
    /// Assigned 100 in the constructor and applied to both field editors in CreateFieldsEditor.
    /// </summary>
    private int _leftMargin;
    private List<FieldEditor> _fieldEditorList                  = null;

    /// <summary>
    /// The parameter object the whole window edits. It comes from _action, either newly created or
    /// taken from the caller's parameters, and is also handed to the adapter and the advanced
    /// window.
    /// </summary>
    private DriverDutiesGenTAlgorithmParameters _parameters     = null;
    private DriverDutiesGenTAlgorithmParametersAction _action   = null;
    /// <summary>
    /// Captured on the UI thread in the constructor so BackgroundWorker_DoWork can give the worker
    /// thread the same culture.
    /// </summary>
    private string _culture;

    private bool _runAlgorithm;

    /// <summary>
    /// Get / Set demo planning algorithm to be executed.
    /// </summary>
    public bool RunAlgorithm
    {
        get { return _runAlgorithm; }
        set { _runAlgorithm = value; }
    }

    /// <summary>
    /// Cast to PlanningAlgorithmAdapterForGenT in BackgroundWorker_RunWorkerCompleted and to the
    /// base PlanningAlgorithmAdapter inside the worker, so it must be of both types.
    /// </summary>
    private readonly IPlanningAlgorithmAdapter _planningAlgorithmAdapter;

    private GlGlobalParameters _glGlobalParameters;

    /// <summary>
    /// Returns GlGlobalParameters
    /// </summary>
    public GlGlobalParameters GlGlobalParameters
    {
        get { return _glGlobalParameters; }
        set { _glGlobalParameters = value; }
    }

    /// <summary>
    /// The live world. The algorithm runs on a copy rebuilt from a snapshot, and ReadOutput adds
    /// new duties back into this object's schedule.
    /// </summary>
    private GlWorld _world;

    /// <summary>
    /// Returns glDocument after algorithm execution.
    /// </summary>
    public GlWorld GlWorld
    {
        get { return _world; }
        set { _world = value; }
    }

    private bool _isCreated;

    /// <summary>
    /// Written by the worker thread on each loop pass. When it is an HtxSchedule, its status and
    /// run events are hooked so the algorithm's progress reaches the UI.
    /// </summary>
    private object _input = null;

    private PlanningAlgorithm _planningAlgorithm = null;
    private MyBackgroundWorker _backgroundWorker = null;
    /// <summary>
    /// Null until the first generation report of a run, and reset to null by the CLEAR command; it
    /// drives the elapsed and remaining time labels.
    /// </summary>
    private DateTime? _startTime = null;
    /// <summary>
    /// Used as an accumulated duration: it starts at 00:00:00 and each finished run's elapsed time
    /// is added. For example, runs of 90 s and 45 s make it show 00:02:15 with the HH:mm:ss format.
    /// </summary>
    private DateTime? _totalTime = new DateTime();
    /// <summary>
    /// Total generations used for the remaining-time estimate and progress steps. It is replaced by
    /// the generations field value at the first report of each run.
    /// </summary>
    private int _numberRuns = 100;
    private int _currentTotalRun = 0;
    private int _currentRun = 0;
    /// <summary>
    /// Progress-bar threshold and accumulator for the per-generation step logic in
    /// BackgroundWorker_ProgressChanged; both are reset by the CLEAR command.
    /// </summary>
    private int _nextRunStep = 1;
    private double _totalRunStep = 0;
    private bool _isFirstRun = true;
    /// <summary>
    /// Counts bar increments posted during one run; increments stop once it reaches 91.
    /// </summary>
    private int _numberGenerationReportChanges = 0;
    private bool _isErrorReported = false;
    private bool _isWarningReported = false;
    /// <summary>
    /// These codes are sent as the progress percentage but sit above any real percentage, so
    /// BackgroundWorker_ProgressChanged treats them as commands instead of progress.
    /// </summary>
    private const int CLEAR_PERCENTAGE = 1001;
    private const int UNLOCK_CONTROLS_PERCENTAGE = 1002;
    private const int UNLOCK_STOP_BUTTON_PERCENTAGE = 1003;
    private const int ERROR_WHILE_EXECUTING_PERCENTAGE = 1004;

    
    /// <summary>
    /// Gets or sets result (planning problem solution) of algorithm.
    /// </summary>
    public object Result { get; private set; }

    /// <summary>
    /// Gets or sets if the algorithm has been generated.
    /// </summary>
    public bool IsGenerated { get; set; }

    /// <summary>
    /// Gets or sets if the algorithm window is executing.
    /// </summary>
    private bool _isExecuting;

    /// <summary>
    /// Chosen in BackgroundWorker_RunWorkerCompleted: the worker result, or _world when there is an
    /// error or no result. It stays null if the worker was cancelled.
    /// </summary>
    private object _output;
    /// <summary>
    /// Set on the first Execute click and passed to the advanced window as LockControls.
    /// </summary>
    private bool _isAlgorithmExecuted;

    public string AlgorithmName
    {
        get { return _algorithmName; }
        set { _algorithmName = value; }
    }
    #endregion
    
    #region crete
    
    /// <summary>
    /// Constructor.
    /// </summary>
    public DriverDutiesAlgGenTBasicConfigWindow( DriverDutiesGenTAlgorithmParameters parameters, IPlanningAlgorithmAdapter planningAlgorithmAdapter, 
                                                  IPlanningAlgorithm planningAlgorithm, GlWorld world)
    {
        InitializeComponent();
        // The culture name is stored, not the CultureInfo, and the worker builds a new CultureInfo
        // from it.
        _culture = Thread.CurrentThread.CurrentUICulture.Name;

        _planningAlgorithmAdapter = planningAlgorithmAdapter;

        _world = world;

        _planningAlgorithm = (PlanningAlgorithm)planningAlgorithm;
        IsGenerated = false;
        _isCreated = false;
        btnEnd.IsEnabled = false;
        _fieldsWithErrors = new List<String>();
        _fieldEditorList = new List<FieldEditor>();
        _leftMargin = 100;
        _action = new DriverDutiesGenTAlgorithmParametersAction();

        // Merges this window's resources into the application's, so keys defined on the window are
        // reachable through the Application.Current.Resources lookups used throughout this class.
        Application.Current.Resources.MergedDictionaries.Add(this.Resources);

        // With no saved parameters, a fresh set is created and filled from the world's duty types.
        // Otherwise the saved set is reconciled with the world in two passes.
        if (parameters == null)
        {
            _parameters = _action.CreateParameters();
            SetupInitDriverDutyTypes();
        }
        else
        {
            _parameters = _action.EditParameters(parameters);
            IEnumerable<DriverDutyType> dutyTypes = _world.GlDocument.Schedule.DriverDutyTypes;
            List<DriverDutiesGenTDDTypesParameters> listRem = new List<DriverDutiesGenTDDTypesParameters>();
            // First pass: collect entries whose Id no longer exists among the world's duty types.
            // Removal waits for the second loop because DDADriverDutyTypesList is a List, and
            // changing a List while foreach enumerates it throws.
            foreach (DriverDutiesGenTDDTypesParameters parameterDriverDutyType in _parameters.DDADriverDutyTypesList)
            {
                if (dutyTypes.ToList().Find(delegate(DriverDutyType worldDriverDutyType) { return worldDriverDutyType.Id == parameterDriverDutyType.Id; }) == null)
                {
                    listRem.Add(parameterDriverDutyType);
                }
            }
            // Each stale entry is removed from the master list and from both the active and
            // inactive lists, so no list keeps a type the world lacks.
            foreach (DriverDutiesGenTDDTypesParameters driverDutyTypeParam in listRem)
            {
                _parameters.DDADriverDutyTypesList.Remove(driverDutyTypeParam);
                _parameters.DDAActiveDDTs.Remove(driverDutyTypeParam);
                _parameters.DDAInactiveDDTs.Remove(driverDutyTypeParam);
            }
            // Second pass: world types with no entry yet are added as active. For example, saved
            // Ids 1 and 2 against world Ids 2 and 3, where type 3 has MaxNumberRuns 2, ends with
            // entries 2 and 3.
            foreach (DriverDutyType worldDriverDutyType in dutyTypes)
            {
                if (_parameters.DDADriverDutyTypesList.Find(delegate(DriverDutiesGenTDDTypesParameters parameterDriverDutyType) { return parameterDriverDutyType.Id == worldDriverDutyType.Id; }) == null)
                {
                    // Only types whose MaxNumberRuns is set and lies between 1 and 3 inclusive
                    // take part; null, 0 or 4 are left out.
                    if (worldDriverDutyType.MaxNumberRuns.HasValue && (worldDriverDutyType.MaxNumberRuns <= 3 && worldDriverDutyType.MaxNumberRuns >= 1))
                    {
                        DriverDutiesGenTDDTypesParameters driverDutyType = new DriverDutiesGenTDDTypesParameters(false) { Id = worldDriverDutyType.Id, Name = worldDriverDutyType.Name, IsActive = true };
                        _parameters.DDADriverDutyTypesList.Add(driverDutyType);
                        _parameters.DDAActiveDDTs.Add(driverDutyType);
                    }
                }
            }

        }

        // The title comes from the algorithm passed in, not from the AlgorithmName property.
        this.Title = planningAlgorithm.AlgorithmWindowLabel;

        // DoWork and ProgressChanged are wired once here. RunWorkerCompleted is attached in
        // Generate, whose IsGenerated guard keeps it from being attached twice.
        _backgroundWorker = new MyBackgroundWorker();
        _backgroundWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.BackgroundWorker_DoWork);
        _backgroundWorker.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.BackgroundWorker_ProgressChanged);
        _backgroundWorker.WorkerReportsProgress = true;
        _backgroundWorker.WorkerSupportsCancellation = true;
        GenTProgressBar.Value = 0;

        //Set generate / optimize list style
        DDAGenerateListView.ColumnHeaderContainerStyle = GetStyleForGridView();
        DDAlistViewEnabledDriverDutyTypes.ColumnHeaderContainerStyle = GetStyleForGridView();
        DDAlistViewDisabledDriverDutyTypes.ColumnHeaderContainerStyle = GetStyleForGridView();

        // The active and inactive lists are rebuilt before they are bound to the list views below.
        this._parameters.BuildActiveDriverDutyTypes();
        this._parameters.BuildInactiveDriverDutyTypes();
        this._parameters.SetupGenerateParameters();
        //populate
        this.listViewEnabledDriverDutyTypes.ItemsSource = this._parameters.DDAActiveDDTs;
        this.listViewDisabledDriverDutyTypes.ItemsSource = this._parameters.DDAInactiveDDTs;

        // Alternating row style for the solutions list; AlternationCount 2 makes rows alternate
        // between two looks.
        dDAGenTListView.ItemContainerStyle = (Style)Application.Current.Resources["alternatingListViewItemStyle"];
        dDAGenTListView.AlternationCount = 2;

        // Binds the Escape key to btnCancel_Click, so Escape behaves exactly like the Cancel
        // button, including its confirmation once a run has started.
        RoutedCommand cancelWithEscapeCommand = new RoutedCommand();
        KeyGesture exitKeyGesture = new KeyGesture(Key.Escape);
        cancelWithEscapeCommand.InputGestures.Add(exitKeyGesture);
        this.CommandBindings.Add(new CommandBinding(cancelWithEscapeCommand, btnCancel_Click));
    }

    /// <summary>
    /// Setup Driver duty types selections
    /// </summary>
    public void SetupInitDriverDutyTypes()
    {
        // Adds every world duty type with MaxNumberRuns from 1 to 3 that has no entry with the
        // same Id yet, marked active, to both the master and the active lists. Types already
        // present are left as they are, so calling it twice adds nothing new.
        DriverDutiesGenTDDTypesParameters driverDutyTypeParam;
        foreach (DriverDutyType driverDuty in _world.GlDocument.Schedule.DriverDutyTypes)
        {
            if (driverDuty.MaxNumberRuns.HasValue && (driverDuty.MaxNumberRuns <= 3 && driverDuty.MaxNumberRuns >= 1))
            {
                // The Id is copied to a local so the anonymous delegate compares against this
                // iteration's value.
                int driverDutyId = driverDuty.Id;
                driverDutyTypeParam = _parameters.DDADriverDutyTypesList.Find(delegate(DriverDutiesGenTDDTypesParameters dda)
                {
                    return dda.Id == driverDutyId;
                });

                if (driverDutyTypeParam == null)
                {
                    DriverDutiesGenTDDTypesParameters driverDutyType = new DriverDutiesGenTDDTypesParameters(false) { Id = driverDutyId, Name = driverDuty.Name, IsActive = true };
                    _parameters.DDADriverDutyTypesList.Add(driverDutyType);
                    _parameters.DDAActiveDDTs.Add(driverDutyType);
                }
            }
        }
    }

    /// <summary>
    /// Binds the generations and seed editors to _parameters by field index. Window_Loaded calls it
    /// once under its _isCreated guard. The generations editor is read later as the run length, and
    /// the seed editor's text box is made read-only on Execute.
    /// </summary>
    private void CreateFieldsEditor()
    {
        //No. of generations
        fieldEditorDDAGenerations.Field = DriverDutiesGenTAlgorithmParameters.EntityType.GetField(DriverDutiesGenTAlgorithmParameters.DDAGenerationsFieldIndex);
        fieldEditorDDAGenerations.Element = _parameters;
        fieldEditorDDAGenerations.IsReadOnly = false;
        fieldEditorDDAGenerations.LeftMargin = _leftMargin;
        _fieldEditorList.Add(fieldEditorDDAGenerations);

        //Seed
        fieldEditorDDASeed.Field = DriverDutiesGenTAlgorithmParameters.EntityType.GetField(DriverDutiesGenTAlgorithmParameters.DDASeedFieldIndex);
        fieldEditorDDASeed.Element = _parameters;
        fieldEditorDDASeed.IsReadOnly = false;
        fieldEditorDDASeed.LeftMargin = _leftMargin;
        _fieldEditorList.Add(fieldEditorDDASeed);
    }

    /// <summary>
    /// Builds a new column-header style on each call, with brushes taken from application
    /// resources, a 1-pixel border, no margin and 9-point text. The three grid views each get their
    /// own instance.
    /// </summary>
    public Style GetStyleForGridView()
    {
        Style style = new Style(typeof(GridViewColumnHeader));

        style.Setters.Add(new Setter(GridViewColumnHeader.ForegroundProperty, Application.Current.Resources["GridViewColumnHeaderForegroundBrush"]));
        style.Setters.Add(new Setter(GridViewColumnHeader.BackgroundProperty, Application.Current.Resources["LightBrush"]));
        style.Setters.Add(new Setter(GridViewColumnHeader.BorderBrushProperty, Application.Current.Resources["LightBrush"]));
        style.Setters.Add(new Setter(GridViewColumnHeader.BorderThicknessProperty, new Thickness(1)));
        style.Setters.Add(new Setter(GridViewColumnHeader.MarginProperty, new Thickness(0)));
        style.Setters.Add(new Setter(GridViewColumnHeader.FontSizeProperty, 9d));
        return style;
    }

    /// <summary>
    /// On the first call it starts the worker. On later calls the worker is already waiting at its
    /// AutoResetEvent, so setting the event makes it build fresh input and generate again with the
    /// current parameters. Any exception is shown in an error dialog.
    /// </summary>
    private void Generate()
    {
        try
        {
            if (!IsGenerated)
            {
                IsGenerated = true;
                // A missing seed gets a random value from 0 to Int32.MaxValue - 1, since Next
                // excludes its upper bound. Window_Closing clears it again when it commits the
                // parameters.
                if (!_parameters.DDASeed.HasValue)
                {
                    _parameters.DDASeed = new Random().Next(0, Int32.MaxValue);
                }
                _planningAlgorithmAdapter.Parameters = _parameters;
                // The button stays disabled until the first generation report or the
                // end-of-generation command re-enables it.
                PlanningAlgorithmAdapter_btnExecuteStop.IsEnabled = false;

                PlanningAlgorithmAdapter_btnExecuteStop.Content = Application.Current.Resources["PlanningAlgorithmAdapter_btnStop"];

                // The order must match the indices read in BackgroundWorker_DoWork: algorithm,
                // adapter, then the world snapshot read back as a byte array.
                List<object> arguments = new List<object>() { _planningAlgorithm, _planningAlgorithmAdapter, DomainUtils.SaveXMLToMemoryStream(_world) };
                _backgroundWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.BackgroundWorker_RunWorkerCompleted);
                ResetProgressBar();
                _backgroundWorker.RunWorkerAsync(arguments);
            }
            else
            {
                _backgroundWorker.AutoResetEvent.Set();
            }
        }
        catch (Exception ex)
        {
            Messages.ShowErrorWithDetails(this, this.Title, ex.Message, ex.ToString());
        }
    }

    /// <summary>
    /// Loaded can fire more than once for a window, so the _isCreated flag limits this setup to the
    /// first time.
    /// </summary>
    private void Window_Loaded(object sender, RoutedEventArgs e)
    {
        if (!_isCreated)
        {
            GenTexpander.IsExpanded = true;
            CreateFieldsEditor();
            errorProvider.DataContext = _parameters;
            _isCreated = true;
            fillDriverDutyTypesListViews();

            dDAGenTListView.ItemsSource = _solutionsData;
            // Execute is allowed only when at least one duty type is active.
            PlanningAlgorithmAdapter_btnExecuteStop.IsEnabled = !(_parameters.DDAActiveDDTs.Count == 0);
        }
    }

    #endregion

    #region background

    private void BackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
    {
        // The worker thread takes the culture captured from the UI thread.
        Thread.CurrentThread.CurrentUICulture = new CultureInfo(_culture);
        Thread.CurrentThread.CurrentCulture = new CultureInfo(_culture);

        List<object> arguments = (List<object>)e.Argument;

        PlanningAlgorithm planningAlgorithm = (PlanningAlgorithm)arguments[0];
        Dradetro.PlanningAlgorithmIntegration.Base.PlanningAlgorithmAdapter planningAlgorithmAdapter = (Dradetro.PlanningAlgorithmIntegration.Base.PlanningAlgorithmAdapter)arguments[1];

        // The algorithm works on a world rebuilt from the snapshot, so nothing it does touches
        // _world until ReadOutput copies duties back.
        GlWorld tempGlWorld = new GlWorld(false);
        DomainUtils.OpenXML(tempGlWorld, (byte[])arguments[2]);

        lock (tempGlWorld)
        {

            object algorithmOutput = null;

            if ((planningAlgorithmAdapter != null) && (planningAlgorithm != null))
            {
                // Both progress sources are routed to Addin_ProgressChanged and unhooked after the
                // loop.
                planningAlgorithm.ProgressChanged += new PlanningAlgorithmIntegration.Base.ProgressChangedEventHandler(Addin_ProgressChanged);
                planningAlgorithmAdapter.ProgressChanged += new PlanningAlgorithmIntegration.Base.ProgressChangedEventHandler(Addin_ProgressChanged);

                _backgroundWorker.ReportProgress(0, Application.Current.Resources["algorithmGenerateReport_Starting"].ToString());

                // Each pass builds new input from the copied world, generates once, and then
                // blocks. btnTerminate_Click calls EndAsync and then sets the event, which wakes
                // the thread so the loop tests EndPending again.
                while (!_backgroundWorker.EndPending)
                {
                    _backgroundWorker.ReportProgress(0, Application.Current.Resources["algorithmGenerateReport_CreatingInput"].ToString());
                    planningAlgorithmAdapter.Resources = Resources;
                    _input = planningAlgorithmAdapter.InputToAlgorithm(tempGlWorld);

                    _backgroundWorker.Input = _input;
                    _backgroundWorker.ReportProgress(5, Application.Current.Resources["algorithmGenerateReport_InputCreated"].ToString());

                    // On the first pass the HtxSchedule events are hooked and UNLOCK_STOP_BUTTON
                    // is sent. On later passes CLEAR is sent instead, which resets the UI's timing
                    // and progress state for the new run.
                    if (_isFirstRun)
                    {
                        if (_input is HtxSchedule)
                        {
                            HtxSchedule htxSchedule = (HtxSchedule)_input;
                            htxSchedule.OnGenTStatusUpdated += new HtxSchedule.GenTStatusUpdated(GenTStatusUpdated);
                            htxSchedule.OnGenTCurrentRunUpdated += new HtxSchedule.GenTCurrentRunUpdated(GenTCurrentRunUpdated);
                        }
                        
                        _backgroundWorker.ReportProgress(UNLOCK_STOP_BUTTON_PERCENTAGE, Application.Current.Resources["algorithmGenerateReport_Generating"].ToString());
                        _isFirstRun = false;
                    }
                    else
                    {
                        _backgroundWorker.ReportProgress(CLEAR_PERCENTAGE, Application.Current.Resources["algorithmGenerateReport_Generating"].ToString());
                    }

                    // Blocks this thread for the whole generation; btnExecute_Click's
                    // BreakAlgorithm call is how a running generation is interrupted.
                    algorithmOutput = planningAlgorithm.Generate(_input);

                    // Sent after every generation, so the UI re-enables its controls, switches the
                    // button back to Execute and adds this run's time to the totals.
                    _backgroundWorker.ReportProgress(UNLOCK_CONTROLS_PERCENTAGE, Application.Current.Resources["algorithmGenerateReport_FinishedGeneration"].ToString());

                    // A null output ends the loop at once without waiting, after telling the UI to
                    // show its error dialog.
                    if (algorithmOutput == null)
                    {
                        _backgroundWorker.ReportProgress(ERROR_WHILE_EXECUTING_PERCENTAGE, Application.Current.Resources["algorithmGenerateReport_FinishedGeneration"].ToString());
                        break;
                    }

                    // Reset discards any signal set during the generation, so WaitOne blocks until
                    // Generate or btnTerminate_Click sets the event afresh.
                    _backgroundWorker.AutoResetEvent.Reset();
                    _backgroundWorker.AutoResetEvent.WaitOne();
                }

                // After the loop, a selected solution row other than index 0 is passed to the
                // schedule and generated once more to produce that solution. Index 0, or no
                // selection, keeps the last output.
                if (_input != null)
                {
                    if (_input is HtxSchedule)
                    {
                        HtxSchedule htxSchedule = (HtxSchedule)_input;
                        if (_backgroundWorker.SolutionIndex != 0)
                        {
                            htxSchedule.SolutionIndex = _backgroundWorker.SolutionIndex;
                            algorithmOutput = planningAlgorithm.Generate(_input);
                        }
                        htxSchedule.IsContinueRunning = false;
                    }
                }

                // Only a non-null output is converted back into a world via AlgorithmToOutput
                // against the copy; that becomes e.Result for the completion handler.
                if (algorithmOutput != null)
                {
                    _backgroundWorker.ReportProgress(0, Application.Current.Resources["algorithmGenerateReport_CreatingOuput"].ToString());
                    e.Result = planningAlgorithmAdapter.AlgorithmToOutput(algorithmOutput, tempGlWorld);
                    _backgroundWorker.ReportProgress(5, Application.Current.Resources["algorithmGenerateReport_OutputCreated"].ToString());
                    _backgroundWorker.Clean(_planningAlgorithm);
                }

                // Removing a freshly created delegate still unhooks the handler, because delegate
                // removal matches on target and method.
                planningAlgorithm.ProgressChanged -= new PlanningAlgorithmIntegration.Base.ProgressChangedEventHandler(Addin_ProgressChanged);
                planningAlgorithmAdapter.ProgressChanged -= new PlanningAlgorithmIntegration.Base.ProgressChangedEventHandler(Addin_ProgressChanged);

                if (_input is HtxSchedule)
                {
                    HtxSchedule htxSchedule = (HtxSchedule)_input;
                    htxSchedule.OnGenTStatusUpdated -= new HtxSchedule.GenTStatusUpdated(GenTStatusUpdated);
                    htxSchedule.OnGenTCurrentRunUpdated -= new HtxSchedule.GenTCurrentRunUpdated(GenTCurrentRunUpdated);
                }
            }
        }
    }

    /// <summary>
    /// Forwards the raw list with percentage 0; BackgroundWorker_ProgressChanged decides what it
    /// means from its Count.
    /// </summary>
    private void GenTCurrentRunUpdated(List<int> performance)
    {
        _backgroundWorker.ReportProgress(0, performance);
    }

    /// <summary>
    /// Sends translated status text with percentage 0, so it changes the label but not the bar.
    /// </summary>
    private void GenTStatusUpdated(int msgCode, int percentage)
    {
        String msg = TranslateMsgCode(msgCode, percentage);
        _backgroundWorker.ReportProgress(0, msg);
    }

    /// <summary>
    /// The returned text carries an I_ or E_ prefix that UpdateProgressBar strips and uses to pick
    /// the label colour. For GenerateAllSolutions, a negative percentage gives the plain message, 0
    /// to 99 gives the formatted message (42 gives the text with 42 inserted), and 100 or more
    /// gives the finalizing text. Unknown codes give an empty string, which blanks the label.
    /// </summary>
    private String TranslateMsgCode(int msgCode, int percentage)
    {
        switch (msgCode)
        {
            case (int)Utils.GenTMsgCodes.GenerateAllSolutions:
                if (percentage < 0) return "I_" + (String)Application.Current.Resources["GenT_Msg_GenerateAllSolutions"];
                if (percentage < 100) return "I_" + String.Format(Application.Current.Resources["GenT_Msg_GenerateAllSolutionsPercentage"].ToString(), percentage);
                return "I_" + (String)Application.Current.Resources["GenT_Msg_GenerateAllSolutionsFinalizing"];
            case (int)Utils.GenTMsgCodes.GenerateInitialPopulation:
                return "I_" + (String)Application.Current.Resources["GenT_Msg_GenerateInitialPopulation"];
            case (int)Utils.GenTMsgCodes.Iterate:
                return "I_" + (String)Application.Current.Resources["GenT_Msg_Iterate"]; 
            case (int)Utils.GenTMsgCodes.FinalPopulationDetermined:
                return "I_" + (String)Application.Current.Resources["GenT_Msg_FinalPopulationDetermined"];
            case (int)Utils.GenTMsgCodes.NoSolutionsPossible:
                return "E_" + (String)Application.Current.Resources["GenT_Msg_NoSolutionsPossible"];
            case (int)Utils.GenTMsgCodes.GettingProblemData:
                return "I_" + (String)Application.Current.Resources["GenT_Msg_DeterminingProblemData"];
            default:
                return String.Empty;
        }
    }

    /// <summary>
    /// Dispatches on the percentage: the four command codes first, then ordinary values whose
    /// UserState is either a List&lt;int&gt; (told apart by Count 3, 9 or 6) or text for the
    /// progress label.
    /// </summary>
    private void BackgroundWorker_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
    {
        int percentage = e.ProgressPercentage;
        switch (percentage)
        {
            // Start of a repeated run: the bar, timing, error and warning flags and step counters
            // are reset, controls are locked, and the button reads Stop again.
            case CLEAR_PERCENTAGE:
                ResetProgressBar();

                _startTime = null;
                _isErrorReported = false;
                _isWarningReported = false;
                _totalRunStep = 0;
                _nextRunStep = 1;
                _numberGenerationReportChanges = 0;
                EnableControls(false);
                PlanningAlgorithmAdapter_btnExecuteStop.Content = Application.Current.Resources["PlanningAlgorithmAdapter_btnStop"];
                _isExecuting = true;
                return;
            // End of one generation. UpdateProgressBar receives the code itself as the increment,
            // which pushes the bar to its maximum and clears _isExecuting.
            case UNLOCK_CONTROLS_PERCENTAGE:
                EnableControls(true);
                PlanningAlgorithmAdapter_btnExecuteStop.IsEnabled = true;

                UpdateProgressBar(percentage, e.UserState.ToString());

                PlanningAlgorithmAdapter_btnExecuteStop.Content = Application.Current.Resources["PlanningAlgorithmAdapter_btnExecute"];
                PlanningAlgorithmAdapter_btnExecuteStop.IsEnabled = true;
                _isExecuting = false;
                // Lifted addition on nullable values: with _startTime still null the sum is null.
                // Otherwise the run's elapsed time is added to the accumulated total.
                _totalTime = _totalTime + ((_startTime != null) ? (DateTime.Now - ((DateTime)_startTime)) : (TimeSpan?)null);
                // Adds the finished run's generation count, so the total label keeps counting
                // across runs.
                _currentTotalRun += _currentRun;
                return;
            // Locks the controls and the Execute button, then shows the error dialog with the
            // window's owner as parent.
            case ERROR_WHILE_EXECUTING_PERCENTAGE:
                EnableControls(false);
                PlanningAlgorithmAdapter_btnExecuteStop.IsEnabled = false;

                Messages.ShowError(this.Owner, Application.Current.Resources["PlanningAlgorithmAdapter_ErrorWhileExecuting_WindowTitle"].ToString(), Application.Current.Resources["PlanningAlgorithmAdapter_ErrorWhileExecuting_WindowMessage"].ToString());
                return;
            // Only adds 5 to the bar and shows the generating text. The Stop button is enabled
            // later by the first three-value report.
            case UNLOCK_STOP_BUTTON_PERCENTAGE:
                UpdateProgressBar(5, e.UserState.ToString());
                return;
            default:
                String statusUpdMsg = String.Empty;
                if (e.UserState != null)
                {
                    if (e.UserState is List<int>)
                    {
                        List<int> performance = (List<int>)e.UserState;

                        // Per-generation report; element 0 is the current generation number. The
                        // Stop button is enabled here if a run is under way and it is still
                        // disabled.
                        if (performance.Count == 3)
                        {
                            if (!PlanningAlgorithmAdapter_btnExecuteStop.IsEnabled && _isExecuting)
                            {
                                PlanningAlgorithmAdapter_btnExecuteStop.IsEnabled = true;
                            }
                            _currentRun = performance[0];
                            lblDDAGenTGenerationNoVal.Content = _currentRun;
                            lblDDAGenTGenerationNoValTotal.Content = _currentTotalRun + _currentRun;
                            // The first report of a run starts the clock and reads the requested
                            // generation count from the field editor.
                            if (_startTime == null)
                            {
                                _startTime = DateTime.Now;
                                _numberRuns = (int)fieldEditorDDAGenerations.GetValue();
                            }
                            TimeSpan? timeSpent = DateTime.Now - _startTime;
                            double seconds = ((TimeSpan)timeSpent).TotalSeconds;
                            lblDDAGenTExecTimeVal.Content = Utils.ConvertIntToTime((int)seconds);
                            DateTime? totalTime = _totalTime + timeSpent;
                            if (totalTime != null)
                            {
                                lblDDAGenTExecTimeValTotal.Content = ((DateTime)totalTime).ToString("HH:mm:ss");
                            }
                            // Remaining time is extrapolated from the average so far. For example,
                            // 20 s after generation 10 of 100 gives 2 s each and 180 s remaining.
                            double time = seconds / _currentRun;
                            double timeRemaining = (_numberRuns - _currentRun) * time;
                            lblDDAGenTRemainingTimeVal.Content = Utils.ConvertIntToTime((int)timeRemaining);

                            // About 90 points of bar are spread over the generations. With 100
                            // generations each report adds 0.9. The second report reaches 1.8,
                            // which passes threshold 1, so 1 point is posted and the threshold
                            // becomes 2, and so on. Steps of 2 or more are posted whole.
                            double runStep = (double)90 / _numberRuns;
                            _totalRunStep += runStep;

                            if (_totalRunStep > _nextRunStep && _numberGenerationReportChanges < 91)
                            {
                                int changePercentage = 1;
                                if (runStep >= 2) changePercentage = (int)runStep;

                                // Posted back through the worker, so it returns to this handler as
                                // a string state and advances the bar by changePercentage.
                                _backgroundWorker.ReportProgress(changePercentage,
                                                                 Application.Current.Resources["algorithmGenerateReport_Generating"].ToString());
                                _nextRunStep = ((int)Math.Abs(_totalRunStep)) + changePercentage;
                                _numberGenerationReportChanges++;
                            }

                            // Each new generation discards the listed solutions; the nine-value
                            // reports that follow refill the list for that generation.
                            _solutionsData.Clear();
                            return;
                        }
                        if (performance.Count == 9)
                        {
                            SolutionData solutionData = new SolutionData(performance);
                            _solutionsData.Insert(0, solutionData);
                            return;
                        }

                        // Summary report. The work block count comes from the live GlWorld, not
                        // the worker's copy, and element 1 is not shown. The three durations are
                        // formatted as hh:mm.
                        if (performance.Count == 6)
                        {
                            this.lblDDAGenTGeneratedDutiesNoVal.Content = performance[0];
                            this.lblDDAGenTWorkblockNoVal.Content = this.GlWorld.GlDocument.Schedule.WorkBlocks.Count();
                            this.lblDDAGenTActualWBNoVal.Content = performance[2];
                            IntTimeConverter intTimeConverter = new IntTimeConverter();
                            this.lblDDAGenTTotalDurationVal.Content = intTimeConverter.ConvertIntToTime(performance[3], "hh:mm");
                            this.lblDDAGenTActualTotalDurationVal.Content = intTimeConverter.ConvertIntToTime(performance[4], "hh:mm");
                            this.lblDDAGenTProblemLeftOvDurVal.Content = intTimeConverter.ConvertIntToTime(performance[5], "hh:mm");
                            return;
                        }
                    }
                    else
                    {
                        // Text from status updates, algorithm progress or the step logic above:
                        // the label shows it and the bar moves by this percentage. Lists of other
                        // lengths are ignored.
                        statusUpdMsg = e.UserState.ToString();
                        UpdateProgressBar(percentage, statusUpdMsg);
                    }
                }
                return;
        }
    }

    /// <summary>
    /// A two-character prefix is stripped: E_ turns the label red, W_ turns it yellow unless an
    /// error was already shown, I_ keeps the colour, and unprefixed text is shown as is. After an
    /// error the label text is frozen, but the bar still advances.
    /// </summary>
    private void UpdateProgressBar( int percentage, String userState)
    {
        if (!_isErrorReported)
        {
            if (userState.StartsWith("E_"))
            {
                userState = userState.Substring(2, userState.Length - 2);
                if (!_isErrorReported)
                {
                    lblProgressDetail.Foreground = new SolidColorBrush(System.Windows.Media.Colors.Red);
                }
                _isErrorReported = true;
            }
            else if (userState.StartsWith("W_"))
            {
                userState = userState.Substring(2, userState.Length - 2);
                if (!_isErrorReported && !_isWarningReported)
                {
                    lblProgressDetail.Foreground = new SolidColorBrush(System.Windows.Media.Colors.Yellow);
                }
                _isWarningReported = true;
            }
            else if (userState.StartsWith("I_"))
            {
                userState = userState.Substring(2, userState.Length - 2);
            }
            lblProgressDetail.Content = userState;
        }
        // Reaching 100 marks the run as no longer executing, which turns the next Execute click
        // into a new run instead of a stop.
        GenTProgressBar.Value = GenTProgressBar.Value + percentage;
        if (GenTProgressBar.Value >= 100)
        {
            _isExecuting = false;
        }
    }

    /// <summary>
    /// Clears only the bar and the text; the error and warning flags and the label colour are left
    /// to the callers.
    /// </summary>
    private void ResetProgressBar()
    {
        GenTProgressBar.Value = 0;
        lblProgressDetail.Content = "";
    }

    /// <summary>
    /// Picks _output, shows the final message, resets the adapter's IsFirstRun, and then, only if
    /// no DialogResult was set by a cancel, copies the output into the world and closes with true.
    /// A cancelled worker leaves _output null, so nothing is copied.
    /// </summary>
    private void BackgroundWorker_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
    {
        if (!e.Cancelled)
        {
            if (e.Error != null)
            {
                // A failed worker has no result to read; the error is shown and, as with no
                // result, nothing is copied.
                Messages.ShowErrorWithDetails(this, this.Title, e.Error.Message, e.Error.ToString());
                _output = _world;
            }
            else if (e.Result != null)
            {
                // The result is the world rebuilt by AlgorithmToOutput in the worker.
                _output = e.Result;
            }
            else
            {
                _output = _world;
            }

            String statusUpdMsg = "I_" + (String)Application.Current.Resources["algorithmGenerateReport_FinishedTheOperation"];
            UpdateProgressBar(100, statusUpdMsg);
        }

        ((PlanningAlgorithmAdapterForGenT)_planningAlgorithmAdapter).IsFirstRun = true;
        // Marks the close as deliberate so Window_Closing shows no prompt.
        _isCancelOrEscape = true;
        if (DialogResult == null)
        {
            ReadOutput(_output);
            DialogResult = true;
            this.Close();
        }
    }

    /// <summary>
    /// Only a GlWorld output is read. Each duty whose Id is not in the live schedule becomes a new
    /// duty there, filled by CopyGenT. For example, live Ids 1 and 2 against output Ids 1, 2, 7 and
    /// 8 create two duties. When the output is _world itself, every Id already exists and nothing
    /// is added.
    /// </summary>
    private void ReadOutput(object output)
    {
        if (output is GlWorld)
        {
            GlWorld glWorld = (GlWorld)output;

            GlDocument glDoc = _world.GlDocument;
            DriverDutyAction dda = new DriverDutyAction(glDoc);
            LanvoLor.Domain.Schedule.Schedule schedule = glDoc.Schedule;
            IEnumerable<DriverDuty> currentDrDuties = schedule.DriverDuties;
            foreach (DriverDuty driverDuty in glWorld.GlDocument.Schedule.DriverDuties)
            {
                int driverDutyId = driverDuty.Id;
                bool exists = currentDrDuties.Any(duty => duty.Id == driverDutyId);
                if (!exists)
                {
                    DriverDuty newDriverDuty = schedule.CreateDriverDuty();
                    dda.CopyGenT(driverDuty, newDriverDuty);
                }
            }
        }
    }

    /// <summary>
    /// Forwards the algorithm's or adapter's progress object as UserState with 5 percent, so string
    /// progress both updates the label and moves the bar by 5.
    /// </summary>
    private void Addin_ProgressChanged(object sender, Dradetro.PlanningAlgorithmIntegration.Base.ProgressChangedEventArgs e)
    {
        _backgroundWorker.ReportProgress(5, e.Progress);
    }
    #endregion

    #region interface
    /// <summary>
    /// When content is loaded.
    /// Validation Library is called to initialize the fields with error validation.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void Window_ContentRendered(object sender, EventArgs e)
    {
        errorProvider.ErrorProviderLoaded(sender, null);
    }
    
    /// <summary>
    /// When clicking in close button. Compose message and show messagebox.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
    {
        // Clears the wait cursor that btnTerminate_Click sets.
        Mouse.OverrideCursor = this.Cursor = null;
        // The prompt is shown only when a run was started and the close did not come through
        // Cancel, Escape or worker completion.
        if (!_isCancelOrEscape && IsGenerated)
        {
            if (!Messages.ShowYesNo(this, this.Title, Application.Current.Resources["PlanningAlgorithmAdapter_CancelMessage"].ToString()))
            {
                // Answering No keeps the window open and the worker untouched.
                e.Cancel = true; ;
            }
            else
            {
                // Unless Cancel was used, the seed is cleared and the parameters are committed, so
                // the next Generate draws a new random seed.
                if (!_isCancel)
                {
                    _parameters.DDASeed = null;
                    _action.UpdateParameters();
                }
                DialogResult = false;
                // A running worker is aborted and disposed before the window goes away.
                if (_backgroundWorker.IsBusy)
                {
                    _backgroundWorker.Abort();
                    _backgroundWorker.Dispose();
                }

                try
                {
                    // Deletes the TempGenT folder under the current directory; any failure, such
                    // as the folder not existing, is ignored.
                    System.IO.Directory.Delete("TempGenT", true);
                }
                catch (Exception)
                { }
            }
        }
        else
        {
            // Same commit and cleanup as above, without a prompt, for a close before any run or
            // through Cancel, Escape or completion.
            if (!_isCancel)
            {
                _parameters.DDASeed = null;
                _action.UpdateParameters();
            }
            try
            {
                System.IO.Directory.Delete("TempGenT", true);
            }
            catch (Exception)
            { }
        }
    }

    /// <summary>
    /// Locks all controls, shows a wait cursor and records the selected solution row, with no
    /// selection becoming 0. EndAsync followed by Set wakes the worker from WaitOne so it leaves
    /// its loop, regenerates the chosen solution if needed, builds the output and completes.
    /// </summary>
    private void btnTerminate_Click(object sender, RoutedEventArgs e)
    {
        EnableControls(false);
        PlanningAlgorithmAdapter_btnExecuteStop.IsEnabled = false;
        Mouse.OverrideCursor = this.Cursor = Cursors.Wait;
        lblProgressDetail.Content = Application.Current.Resources["GenT_Msg_PreparingOutputData"].ToString(); ;
        _backgroundWorker.SolutionIndex = dDAGenTListView.SelectedIndex < 0 ? 0 : dDAGenTListView.SelectedIndex;
          _backgroundWorker.EndAsync();
          _backgroundWorker.AutoResetEvent.Set();
    }

    /// <summary>
    /// Before any run it simply closes with false. After a run started, a confirmed cancel aborts
    /// the worker and sets DialogResult false, which closes the dialog. Window_Closing then skips
    /// its prompt, and because _isCancel is true it leaves the parameters uncommitted.
    /// </summary>
    private void btnCancel_Click(object sender, RoutedEventArgs e)
    {
        _isCancel = true;
        if (!IsGenerated)
        {
            _isCancelOrEscape = true;
            DialogResult = false;
            this.Close();
        }
        else
        {
            if (Messages.ShowYesNo(this, this.Title, Application.Current.Resources["PlanningAlgorithmAdapter_CancelMessage"].ToString()))
            {
                if (_backgroundWorker.IsBusy)
                {
                    _backgroundWorker.Abort();
                    _backgroundWorker.Dispose();
                }
                _isCancelOrEscape = true;
                DialogResult = false;
            }
        }
    }

    /// <summary>
    /// Toggles between starting a run and stopping the current one, using _isExecuting.
    /// </summary>
    private void btnExecute_Click(object sender, RoutedEventArgs e)
    {
        if (!_isExecuting)
        {
            _isAlgorithmExecuted = true;
            _isExecuting = true;
            // Duty type selection and the seed are frozen once a run starts, so later runs reuse
            // the same types and seed.
            groupBoxSelectedDriverDutyTypes.IsEnabled = false;
            ((TextBox)(fieldEditorDDASeed.ControlChild)).IsReadOnly = true;
            EnableControls(false);
            // Starts the worker on the first click and signals another run afterwards.
            Generate();
        }
        else
        {
            // Asks the worker to break the running generation. The button stays disabled until the
            // end-of-generation command re-enables it.
            _backgroundWorker.BreakAlgorithm(_planningAlgorithm);
            PlanningAlgorithmAdapter_btnExecuteStop.IsEnabled = false;
            _isExecuting = false;
        }
    }

    /// <summary>
    /// Toggles these four controls together; callers set the Execute/Stop button themselves.
    /// </summary>
    private void EnableControls(bool isEnabled)
    {
        PlanningAlgorithmAdapter_btnAdvancedConfig.IsEnabled = isEnabled;
        btnEnd.IsEnabled = isEnabled;
        btnCancel.IsEnabled = isEnabled;
        groupBoxAlgorithmExecution.IsEnabled = isEnabled;
    }
    #endregion

    #region actions
    /// <summary>
    /// Opens the advanced settings modally on the same parameter object. Its controls are locked
    /// once any run has been started here.
    /// </summary>
    private void btnAdvancedConfig_Click(object sender, RoutedEventArgs e)
    {
        DriverDutiesAlgGenTAdvancedConfigWindow driverDutiesAlgGenTAdvancedConfigWindow = new DriverDutiesAlgGenTAdvancedConfigWindow(this._parameters, _world);
        driverDutiesAlgGenTAdvancedConfigWindow.Owner = this.Owner;
        driverDutiesAlgGenTAdvancedConfigWindow.Style = this.Style;
        driverDutiesAlgGenTAdvancedConfigWindow.Icon = this.Icon;
        driverDutiesAlgGenTAdvancedConfigWindow.AlgorithmName = this.AlgorithmName;
        driverDutiesAlgGenTAdvancedConfigWindow.LockControls = _isAlgorithmExecuted;
  	    driverDutiesAlgGenTAdvancedConfigWindow.ShowDialog();
    }

    /// <summary>
    /// Every active type is marked inactive, moved to the inactive list and disabled in the
    /// parameters. The active list is cleared after the loop, and Execute is disabled since no
    /// active type remains.
    /// </summary>
    private void btnDisableAllDDT_Click(object sender, RoutedEventArgs e)
    {
        foreach (DriverDutiesGenTDDTypesParameters driverDutyType in this._parameters.DDAActiveDDTs)
        {
            driverDutyType.IsActive = false;
            this._parameters.DDAInactiveDDTs.Add(driverDutyType);
            this._parameters.DisableDDT(driverDutyType.Id);
        }
        this._parameters.DDAActiveDDTs.Clear();
        this.fillDriverDutyTypesListViews();
        PlanningAlgorithmAdapter_btnExecuteStop.IsEnabled = false;
    }

    /// <summary>
    /// The mirror of disable-all: every inactive type moves to the active list and is enabled.
    /// Execute depends on the active count, so with both lists empty it stays disabled.
    /// </summary>
    private void btnEnableAllDDT_Click(object sender, RoutedEventArgs e)
    {
        foreach (DriverDutiesGenTDDTypesParameters driverDutyType in this._parameters.DDAInactiveDDTs)
        {
            driverDutyType.IsActive = true;
            this._parameters.DDAActiveDDTs.Add(driverDutyType);
            this._parameters.EnableDDT(driverDutyType.Id);
        }
        this._parameters.DDAInactiveDDTs.Clear();
        this.fillDriverDutyTypesListViews();
        PlanningAlgorithmAdapter_btnExecuteStop.IsEnabled = !(_parameters.DDAActiveDDTs.Count == 0);
    }

    /// <summary>
    /// Moves the selected inactive type to the active list. With no selection, only the button
    /// states are refreshed.
    /// </summary>
    private void btnEnable1DDT_Click(object sender, RoutedEventArgs e)
    {
        if (listViewDisabledDriverDutyTypes.SelectedItem != null)
        {
            DriverDutiesGenTDDTypesParameters driverDutyType = (DriverDutiesGenTDDTypesParameters)listViewDisabledDriverDutyTypes.SelectedItem;
            driverDutyType.IsActive = true;
            this._parameters.DDAActiveDDTs.Add(driverDutyType);
            this._parameters.EnableDDT(driverDutyType.Id);
            this._parameters.DDAInactiveDDTs.Remove(driverDutyType);
        }
        this.fillDriverDutyTypesListViews();
        PlanningAlgorithmAdapter_btnExecuteStop.IsEnabled = !(_parameters.DDAActiveDDTs.Count == 0);
    }

    /// <summary>
    /// Moves the selected active type to the inactive list. Execute is disabled when it was the
    /// last active one.
    /// </summary>
    private void btnDisable1DDT_Click(object sender, RoutedEventArgs e)
    {
        if (listViewEnabledDriverDutyTypes.SelectedItem != null)
        {
            DriverDutiesGenTDDTypesParameters driverDutyType = (DriverDutiesGenTDDTypesParameters)listViewEnabledDriverDutyTypes.SelectedItem;
            driverDutyType.IsActive = false;
            this._parameters.DDAInactiveDDTs.Add(driverDutyType);
            this._parameters.DisableDDT(driverDutyType.Id);
            this._parameters.DDAActiveDDTs.Remove(driverDutyType);
        }
        this.fillDriverDutyTypesListViews();
        PlanningAlgorithmAdapter_btnExecuteStop.IsEnabled = !(_parameters.DDAActiveDDTs.Count == 0);
    }

    ///<summary>Fills the driver duties types listviews accordingly</summary>
    public void fillDriverDutyTypesListViews()
    {
        if (listViewEnabledDriverDutyTypes.Items.Count > 0)
        {
            this.listViewEnabledDriverDutyTypes.SelectedIndex = 0;
            this.PlanningAlgorithmAdapter_btnDisableAllDDT.IsEnabled = true;
            this.PlanningAlgorithmAdapter_btnDisable1DDT.IsEnabled = true;
        }
        else
        {
            this.PlanningAlgorithmAdapter_btnDisableAllDDT.IsEnabled = false;
            this.PlanningAlgorithmAdapter_btnDisable1DDT.IsEnabled = false;
        }

        if (listViewDisabledDriverDutyTypes.Items.Count > 0)
        {
            this.listViewDisabledDriverDutyTypes.SelectedIndex = 0;
            this.PlanningAlgorithmAdapter_btnEnable1DDT.IsEnabled = true;
            this.PlanningAlgorithmAdapter_btnEnableAllDDT.IsEnabled = true;
        }
        else
        {
            this.PlanningAlgorithmAdapter_btnEnable1DDT.IsEnabled = false;
            this.PlanningAlgorithmAdapter_btnEnableAllDDT.IsEnabled = false;
        }
    }

    /// <summary>
    /// Re-runs the same SetupGenerateParameters step the constructor used, on the current parameter
    /// object.
    /// </summary>
    private void btnResetParameters_Click(object sender, RoutedEventArgs e)
    {
        _parameters.SetupGenerateParameters();
    }
    #endregion

  }
}
