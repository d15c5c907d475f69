/*
 * Builds the main schedule window and loads its first document. The constructor reads settings and
 * the license, collapsing the dynamic-parameter controls when they are not licensed. It then
 * either opens the file named by the first command-line argument or starts an empty document, and
 * only afterwards attaches its handlers to the schedule container's events. Both paths go through
 * Start, which creates or takes the world and parameters, records an undo entry, binds the graphic
 * elements to scheduleContainer, sets the duty interval limits, loads add-ins and restores saved
 * heights, styles and scroll positions. On activation the window refreshes its recent-file list
 * and, for an open file, may write a recovery copy.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows;
using Microsoft.Win32;
using System.Collections.Generic;
using System.Windows.Media;
using DeployLX.Licensing.v4;
using Dradetro.AddinFramework;
using Dradetro.FieldValues;
using Dradetro.FieldValues.Changes;
using LanvoLor.BusinessLogic;
using LanvoLor.BusinessLogic.Generic;
using LanvoLor.BusinessLogic.IO;
using LanvoLor.BusinessLogic.Rules;
using LanvoLor.Domain;
using LanvoLor.Domain.Graphic;
using LanvoLor.Domain.Reports;
using LanvoLor.Domain.Schedule;
using LanvoLor.GUI.Forms;
using LanvoLor.GUI.Forms.Trips;
using LanvoLor.GUI.Help;
using LanvoLor.GUI.IO;
using LanvoLor.GUI.Managers;
using LanvoLor.GraphicElementsDomainConverters;
using Dradetro.WPF.UI.Controls;
using Dradetro.GraphicElements.Controls;
using LanvoLor.Import;
using Microsoft.Windows.Controls.Ribbon;
using Dradetro.Reports.Base;
using System.Windows.Controls;
using System.ComponentModel.DataAnnotations;

namespace LanvoLor.GUI
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : RibbonWindow
    {
        /// <summary>
        /// Captures Application.Current.Resources when the window is constructed, before the
        /// constructor body runs. Icons, styles and error-message strings are read from it by key,
        /// and a missing key yields null, so the ToString calls on message strings need every key
        /// they use to exist.
        /// </summary>
        internal readonly ResourceDictionary MyResources = Application.Current.Resources;
        /// <summary>
        /// Scroll positions to restore. All four hold -1 until Start receives a loaded document and
        /// copies the saved values from its graphic document; Start leaves them at -1 for a new
        /// document.
        /// </summary>
        private double _horizontalScroll = -1;
        private double _tripsVerticalScroll = -1;
        private double _vehicleDutyVerticalScroll = -1;
        private double _driverDutyVerticalScroll = -1;
        /// <summary>
        /// Cleared only when the command-line argument splits into exactly two '|'-separated parts;
        /// stays true otherwise.
        /// </summary>
        internal bool ShowRecoveryWindow = true;
        /// <summary>
        /// Passed by reference to AutoRecover.SaveRecover on each autosave, so that call can update
        /// it; it starts empty.
        /// </summary>
        private string _temporaryFilePath = string.Empty;
        private string _originalFilePath = string.Empty;

        /// <summary>
        /// Internal so the trip cut, copy and paste handlers in other parts of this partial class
        /// share the same lists.
        /// </summary>
        internal List<Trip> _tripsCopied = new List<Trip>();
        internal List<Trip> _tripsCut = new List<Trip>();

        // The document state (_glElements, _fileOpen, _isChanged, file paths, TripsNodesHeights,
        // IsUndoRedoEnabled ...) is declared with the rest of the window's fields in MainWindow.xaml.cs.
        private bool _isDynamicParametersAvailable = true;

        /// <summary>
        /// Undo and redo stacks of byte arrays, handed to MainWindowClass.SaveUndo together with
        /// the world; Start adds an entry for the world it begins with when undo is enabled.
        /// </summary>
        private List<byte[]> _undos = new List<byte[]>();
        private List<byte[]> _redos = new List<byte[]>();
        /// <summary>
        /// Start checks this field, while the constructor assigns the IsUndoRedoEnabled property
        /// from settings before Start is called.
        /// </summary>
        private bool _isUndoRedoEnabled = true;
        private bool _isFirstDrag = true;

        #region Constructor

        /// <summary>
        /// Runs in two phases. Setup inside the first try reports any exception through GistErrors
        /// and construction continues. Document loading and event wiring then run whether or not
        /// setup succeeded.
        /// </summary>
        public MainWindow()
        {
            // Both paths start empty rather than null, and stay empty when no file argument is
            // given.
            CurrentFilePath = string.Empty;
            SelectedFilePath = string.Empty;
            try
            {
                InitializeComponent();
                IsUndoRedoEnabled = LanvoLor.GUI.Properties.Settings.Default.IsUndoRedoEnabled;
                // When dynamic parameters are not licensed, both the data button and the ribbon
                // group are collapsed, and the same flag later decides whether a loaded world is
                // checked by the license manager.
                _isDynamicParametersAvailable = LicenseManager.CheckVersionDynamicParametersButton();
                if (!_isDynamicParametersAvailable)
                {
                    DataDynamicParameters.Visibility = System.Windows.Visibility.Collapsed;
                    DynamicParametersGroup.Visibility = System.Windows.Visibility.Collapsed;
                }
                GLHelp.SetGLHelp(this, GLHelp.PageType.Start);

                // The temporary recovery folder is derived from the assembly's CodeBase; an empty
                // string is passed if the assembly lookup returns null.
                var assembly = Assembly.GetAssembly(typeof(MainWindow));
                if (assembly != null) AutoRecover.GetOrCreateTemporaryFileFolderPath(assembly.CodeBase);
                else AutoRecover.GetOrCreateTemporaryFileFolderPath(string.Empty);

                // Starts the autosave clock at construction, so the first recovery copy is due
                // AutoRecoverMinutes after the window was created, not after its first activation.
                LastAutoRecoverTime = DateTime.Now;
                scheduleContainer.Owner = this;
                scheduleContainer.IsEmptySpaceReliefPointsVisible = LanvoLor.GUI.Properties.Settings.Default.IsEmptySpaceReliefPointsVisible;
                ApplyStyle();



            }
            catch (Exception e)
            {
                GistErrors.GenericError(this, e);
            }

            // Set after the try so message boxes get their icon and style even when setup failed,
            // and before loading, whose failure path shows an error through Messages.
            Messages.Icon = (ImageSource)MyResources["Image_GISTLightIcon32"];
            Messages.Style = (Style)MyResources["StyleToolWindowSimple"];

            GraphicManager.SetCommandBindings(this);

            // GetCommandLineArgs puts the executable at index 0, so a file argument is at index 1.
            // Example: 'a|b' splits into two parts, clears ShowRecoveryWindow and opens 'a'. 'a'
            // gives one part and keeps the recovery window. 'a|b|c' gives three parts, also keeps
            // it, and still opens 'a'.
            var args = Environment.GetCommandLineArgs();
            if (args.Length > 1)
            {
                var fileInfo = args[1].Split('|');
                if (fileInfo.Length == 2)
                {
                    ShowRecoveryWindow = false;
                }
                try
                {
                    // Set before loading. If loading throws, the catch relies on Start(null) to
                    // set _isNewDoc back to true.
                    _fileOpen = true;
                    _isNewDoc = false;

                    CurrentFilePath = fileInfo[0];
                    SelectedFilePath = CurrentFilePath;


                    SetDocumentTitle();
                    FileStream stream;
                    // LoadFileData receives WorldChanged as a callback and returns the stream
                    // through the out parameter. The stream is stored in CurrentFileStream only
                    // after Start has returned without throwing.
                    GlDocumentInfo info = FilesPersisting.LoadFileData(CurrentFilePath, WorldChanged, out stream);
                    // Only when dynamic parameters are unavailable is the loaded world passed to
                    // the license manager for its existing dynamic parameters.
                    if (!_isDynamicParametersAvailable)
                    LicenseManager.CheckVersionExistingDynamicParameters(info.GlWorld);
                    Start(info);
                    CurrentFileStream = stream;
                    // Called after Start has built the graphics and the stream is stored, so the
                    // document begins in the unchanged state once loading is done.
                    SetNewFileUnchanged();

                    FileRecoverPathsUpdate();
                }
                catch (Exception)
                {
                    // Any exception from loading or from Start lands here, including an
                    // ArgumentException from a duplicate LevelId in the saved trip level heights.
                    // The window then falls back to an empty document and SetDocumentTitle(true),
                    // as in the no-argument case.
                    Messages.ShowError(null, MyResources["MainWindow_FileIO_WindowTitle"].ToString(), MyResources["MainWindow_ErrorInFile_WindowMessage"].ToString());
                    Start(null);
                    SetDocumentTitle(true);
                }

            }
            else
            {
                // Set only when no argument was given, not when a given file failed to load.
                _isStartNull = true;
                Start(null);
                SetDocumentTitle(true);
            }

            // A static assignment, so the converter reads from this window's resource dictionary
            // for every later use in the process.
            ParameterResourceConverter.Resources = MyResources;
            this.statusBar.Background = this.mainRibbon.Background;
            
            this.RibbonAutomatedGenerationTab.Focus();

            // Handlers are attached only after the first Start, so events scheduleContainer raises
            // during the initial load reach none of them.
            this.MouseLeftButtonUp += MainWindowMouseLeftButtonUp;
            scheduleContainer.PreviewMouseWheel += MouseWheelRotatedDelegate;

            scheduleContainer.OnGridHoursLevelsSizeChanged += GridHoursLevelsSizeChanged;
            scheduleContainer.OnScheduleControlSizeChanged += OnScheduleControlSizeChanged;

            // Trip events from the schedule: double click, selection, creation of normal and empty
            // trips, single and multiple drags, the context-menu actions and deletion.
            scheduleContainer.OnTripDoubleClick += TripDoubleClick;
            scheduleContainer.OnTripSelectedChanged += TripSelected;
            scheduleContainer.OnNormalTripCreated += TripNormalCreated;
            scheduleContainer.OnEmptyTripCreated += TripEmptyCreated;
            scheduleContainer.OnTripDragCompleted += TripDragCompleted;
            scheduleContainer.OnTripsDragCompleted += TripsDragCompleted;
            scheduleContainer.OnTripsEditClick +=TripEditClick;
            scheduleContainer.OnTripsCutClick +=TripCutClick;
            scheduleContainer.OnTripsCopyClick += TripCopyClick;
            scheduleContainer.OnTripsPasteClick +=TripPasteClick;
            scheduleContainer.OnTripsListClick += TripsList;
            scheduleContainer.OnTripsDeleteClick += TripsDeleteClick;

            scheduleContainer.OnCreatePeriodicTripsDelegate += CreatePeriodicTripsClick;
            scheduleContainer.OnSelectTripsDelegate += SelectTripsClick;

            // Information point and passing-time events. The passing-time drag reports both
            // intermediate deltas and completion, each to its own handler.
            scheduleContainer.OnInformationPointCreateDelegate += InformationPointCreate;
            scheduleContainer.OnInformationPointDoubleClickDelegate +=InformationPointDoubleClick;
            scheduleContainer.OnInformationPointDragCompletedDelegate +=InformationPointDragCompleted;
            scheduleContainer.OnInformationPointDeleteDelegate +=InformationPointDeleteClick;
            
            scheduleContainer.OnPassingTimeDragCompleted +=TripPassingTimeDragCompleted;
            scheduleContainer.OnPassingTimeDragDelta +=TripPassingTimeDragDelta;

            // Node name events cover editing by double click, hiding, showing hidden names and
            // deletion.
            scheduleContainer.OnNodeNameDoubleClickDelegate += NodeNameDoubleClick;
            scheduleContainer.OnNodeNameHideDelegate += NodeNameHideClick;
            scheduleContainer.OnNodeNameShowHiddenDelegate += NodeNameShowHiddenClick;
            scheduleContainer.OnNodeNameDeleteDelegate += NodeNameDeleteClick;

            scheduleContainer.OnWorkBlockSelectedChanged += WorkBlockSelected;
            scheduleContainer.OnWorkBlockDutySelectedChanged += WorkBlockDutySelected;

            // DutyLevelControlJoinDutyWorkblocksDelegate is attached here and again to the vehicle
            // and driver duty level join events, so one handler serves all three.
            scheduleContainer.OnDutyAddTripDelegate += DutyAdTripDelegate;
            scheduleContainer.OnDutyAddWorkBlockDelegate += DutyAddWorkBlockDelegate;
            scheduleContainer.OnDutyMoveWorkBlockDelegate += DutyMoveWorkBlockDelegate;
            scheduleContainer.OnDutyLevelControlBreakDutyWorkblocksDelegate += DutyLevelControlBreakDutyWorkblocksDelegate;
            scheduleContainer.OnDutyLevelControlJoinDutyWorkblocksDelegate += DutyLevelControlJoinDutyWorkblocksDelegate;

            scheduleContainer.OnTripsLevelAddDelegate += NodeNameLevelAdd;

            // Edit click and double click on a vehicle duty level go to the same handler; the
            // driver duty level below follows the same pattern.
            scheduleContainer.OnVehicleDutyLevelDoubleClickDelegate += VehicleDutyLevelDoubleClickDelegate;
            scheduleContainer.OnVehicleDutyLevelControlGenerateNewColorClickDelegate +=
                VehicleDutyLevelControlGenerateNewColorClickDelegate;
            scheduleContainer.OnVehicleDutyLevelClickDelegate += VehicleDutyLevelClickDelegate;
            scheduleContainer.OnVehicleDutyLevelJoinWorkBlocksDelegate += DutyLevelControlJoinDutyWorkblocksDelegate;
            scheduleContainer.OnVehicleDutyLevelEditClickDelegate += VehicleDutyLevelDoubleClickDelegate;
            scheduleContainer.OnVehicleDutyLevelDeleteClickDelegate += VehicleDutyLevelDeleteDelegate;
            // Activating and deactivating all work blocks of a duty level is wired only for
            // vehicle duties.
            scheduleContainer.OnVehicleDutyLevelActivateDutyWorkBlocksClickDelegate += VehicleDutyLevelActivateDutyWorkLBlocksDelegate;
            scheduleContainer.OnVehicleDutyLevelDeactivateDutyWorkBlocksClickDelegate += VehicleDutyLevelDeactivateDutyWorkLBlocksDelegate;
            

            // Vehicle duty work-block actions. Each has a driver duty counterpart wired below,
            // except activate and deactivate, which are wired only for vehicle duties.
            scheduleContainer.OnVehicleDutyWorkBlockEditDelegate += VehicleDutyWorkBlockEditDelegate;
            scheduleContainer.OnVehicleDutyWorkBlockDoubleClickDelegate += VehicleDutyWorkBlockDoubleClickDelegate;
            scheduleContainer.OnVehicleDutyWorkBlockResizeCompletedDelegate += VehicleDutyResizeWorkBlockCompletedDelegate;
            scheduleContainer.OnVehicleDutyWorkBlockActivateDelegate += VehicleDutyWorkBlockActivateDelegate;
            scheduleContainer.OnVehicleDutyWorkBlockDeactivateDelegate += VehicleDutyWorkBlockDeactivateDelegate;
            scheduleContainer.OnVehicleDutyWorkBlockBreakDelegate += VehicleDutyWorkBlockBreakDelegate;
            scheduleContainer.OnVehicleDutyWorkBlockDeleteDelegate += VehicleDutyWorkBlockDeleteDelegate;
            scheduleContainer.OnVehicleDutyWorkBlockCreateDelegate += VehicleDutyWorkBlockCreateDelegate;
            scheduleContainer.OnVehicleDutyWorkBlocksJoinDelegate += VehicleDutyWorkBlocksJoinDelegate;
            scheduleContainer.OnVehicleDutyWorkBlockDeleteTripEventDelegate += VehicleDutyWorkBlockDeleteTripDelegate;
            scheduleContainer.OnVehicleDutyWorkBlockViewTripEventDelegate += VehicleDutyWorkBlockViewTripDelegate;
            scheduleContainer.OnVehicleDutyWorkBlockEditTripEventDelegate += VehicleDutyWorkBlockEditTripDelegate;
            scheduleContainer.OnVehicleDutyWorkBlockDisassociateDutyDelegate += VehicleDutyWorkBlockDisassociateDutyDelegate;
            scheduleContainer.OnVehicleDutyWorkBlockDeleteTripsDelegate += VehicleDutyWorkBlockDeleteTripsDelegate;
            scheduleContainer.OnVehicleDutyWorkBlockSnapToTripStartDelegate += VehicleDutyWorkBlockSnapToTripStart;
            scheduleContainer.OnVehicleDutyWorkBlockSnapToTripEndDelegate += VehicleDutyWorkBlockSnapToTripEnd;

            scheduleContainer.OnVehicleDutyLevelAddDelegate += VehicleDutyLevelAdd;

            scheduleContainer.OnVehicleDutyWorkBlockInsertNewDutyEventDelegate += VehicleDutyWorkBlockInsertNewDutyDelegate;
            scheduleContainer.OnVehicleDutyWorkBlockDeleteDutyEventDelegate += VehicleDutyWorkBlockDeleteDutyDelegate;
            scheduleContainer.OnVehicleDutyWorkBlockInsertCurrentDutyEventDelegate += VehicleDutyWorkBlockInsertCurrentDutyDelegate;

            scheduleContainer.OnVehicleDutiesListClick += VehicleDutyList;

            #region DriverDutyLevelDelegates

            scheduleContainer.OnDriverDutyLevelClickDelegate += DriverDutyLevelClickDelegate;
            scheduleContainer.OnDriverDutyLevelDoubleClickDelegate += DriverDutyLevelDoubleClickDelegate;
            scheduleContainer.OnDriverDutyLevelControlGenerateNewColorClickDelegate +=
                DriverDutyLevelControlGenerateNewColorClickDelegate;
            // Crew travel time generation is wired only for driver duty levels.
            scheduleContainer.OnDriverDutyLevelControlGenerateCrewTravelTimesClickDelegate +=
    DriverDutyLevelControlGenerateCrewTravelTimesClickDelegate;
            scheduleContainer.OnDriverDutyLevelJoinWorkBlocksDelegate += DutyLevelControlJoinDutyWorkblocksDelegate;
            scheduleContainer.OnDriverDutyLevelEditClickDelegate += DriverDutyLevelDoubleClickDelegate;
            scheduleContainer.OnDriverDutyLevelDeleteClickDelegate += DriverDutyLevelDeleteDelegate;

            #endregion

            #region DriverDutyWorkBlockDelegates

            scheduleContainer.OnDriverDutyWorkBlockCreateDelegate += DriverDutyWorkBlockCreateDelegate;
            scheduleContainer.OnDriverDutyWorkBlockEditDelegate += DriverDutyWorkBlockEditDelegate;
            scheduleContainer.OnDriverDutyWorkBlockDoubleClickDelegate += DriverDutyWorkBlockDoubleClickDelegate;
            scheduleContainer.OnDriverDutyWorkBlockResizeCompletedDelegate += DriverDutyResizeWorkBlockCompletedDelegate;
            scheduleContainer.OnDriverDutyWorkBlockBreakDelegate += DriverDutyWorkBlockBreakDelegate;
            scheduleContainer.OnDriverDutyWorkBlockDeleteDelegate += DriverDutyWorkBlockDeleteDelegate;
            scheduleContainer.OnDriverDutyWorkBlocksJoinDelegate += DriverDutyWorkBlocksJoinDelegate;
            scheduleContainer.OnDriverDutyWorkBlockDeleteTripEventDelegate += DriverDutyWorkBlockDeleteTripDelegate;
            scheduleContainer.OnDriverDutyWorkBlockViewTripEventDelegate += DriverDutyWorkBlockViewTripDelegate;
            scheduleContainer.OnDriverDutyWorkBlockEditTripEventDelegate += DriverDutyWorkBlockEditTripDelegate;
            scheduleContainer.OnDriverDutyWorkBlockDisassociateDutyDelegate += DriverDutyWorkBlockDisassociateDutyDelegate;
            scheduleContainer.OnDriverDutyWorkBlockDeleteTripsDelegate += DriverDutyWorkBlockDeleteTripsDelegate;
            scheduleContainer.OnDriverDutyWorkBlockSnapToTripStartDelegate += DriverDutyWorkBlockSnapToTripStart;
            scheduleContainer.OnDriverDutyWorkBlockSnapToTripEndDelegate += DriverDutyWorkBlockSnapToTripEnd;

            scheduleContainer.OnDriverDutyLevelAddDelegate += DriverDutyLevelAdd;

            scheduleContainer.OnDriverDutyWorkBlockInsertNewDutyEventDelegate += DriverDutyWorkBlockInsertNewDutyDelegate;
            scheduleContainer.OnDriverDutyWorkBlockDeleteDutyEventDelegate += DriverDutyWorkBlockDeleteDutyDelegate;
            scheduleContainer.OnDriverDutyWorkBlockInsertCurrentDutyEventDelegate += DriverDutyWorkBlockInsertCurrentDutyDelegate;

            scheduleContainer.OnDriverDutiesListClick += DriverDutyList;



            #endregion

            // Separate deselect-all events for vehicle and driver duty work blocks.
            scheduleContainer.VehicleDutyDeselectAllWorkBlocks += ScheduleContainerVehicleDutyDeselectAllWorkBlocks;
            scheduleContainer.DriverDutyDeselectAllWorkBlocks += ScheduleContainerDriverDutyDeselectAllWorkBlocks;
         
        }        
        #endregion
        

        #region Loading functions
        /// <summary>
        /// Builds the model, its graphic binding and the view in a fixed order: model and undo
        /// entry, GlElements with the change hook, rule limits, license, plugins, add-in
        /// parameters, add-in UI, domain into graphic, invisible nodes, container start, and then
        /// the saved visual settings, applied only after scheduleContainer.Start. A null info means
        /// a new document.
        /// </summary>
        private void Start(GlDocumentInfo info)
        {
            // GistErrors gets the resource dictionary on every Start, before the model is built.
            GistErrors.Resources = MyResources;

            GlWorld glWorld;
            GlGlobalParameters glGlobalParameters;

            // A new document gets a fresh world and parameters with base parameters applied; a
            // loaded one uses its world and parameters as read.
            if (info == null)
            {
                glWorld = new GlWorld();
                glGlobalParameters = new GlGlobalParameters();
                _isNewDoc = true;
                MainWindowClass.SetBaseParameters(glWorld);

                // Both branches record the starting world as an undo entry when undo is enabled,
                // so there is a state to return to before the first edit.
                if (_isUndoRedoEnabled)
                {
                    //Guarda undo
                    MainWindowClass.SaveUndo(_undos, _redos, glWorld);
                }
            }
            else
            {
                _isNewDoc = false;
                glWorld = info.GlWorld;
                glGlobalParameters = info.GlGlobalParameters;

                if (_isUndoRedoEnabled)
                {
                    //Guarda undo
                    MainWindowClass.SaveUndo(_undos, _redos, glWorld);
                }
            }

            // GlElements ties the parameters and world to scheduleContainer, and WorldChanged is
            // hooked to the world's BeforeConfirm event right after.
            _glElements = new GlElements(glGlobalParameters, glWorld, scheduleContainer);
            _glElements.GlWorld.BeforeConfirm += WorldChanged;
            // With the ReturnToGarage criterion (0, "any interval"), the gap between consecutive trips is not limited,
            // which is expressed as int.MaxValue. Otherwise the configured maximum is cast to int.
            // The limits are static, so they are shared process-wide and are overwritten every
            // time Start runs.
            if (glGlobalParameters.CriterionToAddTripsToVehicleDuty == 0)
            {
                VehicleDutyRulesEngine.MaxIntervalTimeBetweenTrips = int.MaxValue;
                DriverDutyRulesEngine.MaxIntervalTimeBetweenTrips = int.MaxValue;
            }
            else
            {
                // The explicit cast truncates any fractional part, e.g. a configured 45.9 becomes
                // 45.
                VehicleDutyRulesEngine.MaxIntervalTimeBetweenTrips = (int)glGlobalParameters.MaxIntervalTimeBetweenTrips;
                DriverDutyRulesEngine.MaxIntervalTimeBetweenTrips = (int)glGlobalParameters.MaxIntervalTimeBetweenTrips;
            }
            LicenseHelper licenseHelper = LicenseHelper.Helper;

            if (licenseHelper.Required(true)) _isNewLicense = false;
            else _isNewLicense = true;

            // Plugins are initialized before the add-in manager is given saved algorithm and
            // report parameters below.
            InitializePlugins();

            // OrderedDictionary keeps the saved order of levels and is keyed by LevelId, and Add
            // throws on a repeated LevelId, which aborts Start. Example: entries (LevelId 3, 40)
            // then (LevelId 1, 25) stay in that order.
            System.Collections.Specialized.OrderedDictionary levelHeights = new System.Collections.Specialized.OrderedDictionary();

            if (info != null)
            {
                foreach (LevelHeight levelHeight in info.GlWorld.GlDocument.Graphic.TripsNodeHeights)
                {
                    levelHeights.Add(levelHeight.LevelId, levelHeight.Value);
                }

                scheduleContainer.TripsNodesHeights = levelHeights;

                // Saved add-in and report parameters are applied only when the file holds them;
                // otherwise the manager is left untouched here.
                if (info.AddInParameters != null)
                {
                    _glAddinManager.SyncParametersForAlgorithm(info.AddInParameters);
                }
                if (info.ReportsParameters != null)
                {
                    _glAddinManager.ReportsParameters = info.ReportsParameters;
                }
                scheduleContainer.TripsNodesHeights = levelHeights;
            }

            // Add-in UI and the domain-to-graphic load come before the invisible nodes and
            // scheduleContainer.Start; invisible nodes are loaded only for an opened document.
            CreateAddinUI();
            _glElements.LoadDomainIntoGraphic();

            if (info != null)
            {
                LoadNecessaryInvisibleNodes(info.GlWorld);
            }

            scheduleContainer.Start();
            
            if (info != null)
            {
                // Restores visual settings from the saved graphic document. The trips dictionary
                // built above is passed on, then levelHeights is replaced by fresh dictionaries
                // for vehicle and driver duty levels, which stay empty when the document has no
                // Graphic section.
                SetTripsLineStyle(info.GlGraphicDocument.TripsLineStyleNormal);
                SetTripsLineColors(info.GlGraphicDocument.TripsLineColors);
                SetHoursWidth(info.GlGraphicDocument.HoursWidth);
                SetTripsLevelsHeight(levelHeights);

                levelHeights = new System.Collections.Specialized.OrderedDictionary();

                if (info.GlWorld.GlDocument.Graphic != null)
                {
                    foreach (LevelHeight levelHeight in info.GlWorld.GlDocument.Graphic.VehicleDutiesLevelsHeights)
                    {
                        levelHeights.Add(levelHeight.LevelId, levelHeight.Value);
                    }
                }

                SetVehicleDutiesLevelsHeight(levelHeights);

                levelHeights = new System.Collections.Specialized.OrderedDictionary();

                if (info.GlWorld.GlDocument.Graphic != null)
                {
                    foreach (LevelHeight levelHeight in info.GlWorld.GlDocument.Graphic.DriverDutiesLevelsHeights)
                    {
                        levelHeights.Add(levelHeight.LevelId, levelHeight.Value);
                    }
                }

                SetDriverDutiesLevelsHeight(levelHeights);

                // Saved scroll offsets are only stored in fields here, not applied to the view in
                // this method.
                _horizontalScroll = info.GlGraphicDocument.TripHorizontalScroll;
                _tripsVerticalScroll = info.GlGraphicDocument.TripVerticalScroll;
                _vehicleDutyVerticalScroll = info.GlGraphicDocument.VehicleDutyVerticalScroll;
                _driverDutyVerticalScroll = info.GlGraphicDocument.DriverDutyVerticalScroll;

                LoadExpandersInformation(info);
            }
            else
            {
                // Only a new document is confirmed here. A loaded one is left as read, and the
                // constructor marks it unchanged after Start returns.
                _glElements.GlWorld.ConfirmChanges(false);
            }

            // Recent files, lines and vehicle duties are refreshed for new and loaded documents
            // alike.
            LoadMruList();
            UpdateLineList();
            UpdateVehicleDutyList();
        }
        #endregion

        #region Form Events (Load/Closing/Activated)
        /// <summary>
        /// Recent files are reloaded on every activation, not only at startup. This handler checks
        /// for autosave only when the window is activated, so it writes a recovery copy only at
        /// activation.
        /// </summary>
        private void MainWindow_Activated(object sender, EventArgs e)
        {
            LoadMruList();

            if (_fileOpen)
            {
                // Example: with AutoRecoverMinutes = 5, an activation 6 minutes after the last
                // copy saves one and resets the clock, while one after 4 minutes does nothing. A
                // setting of 0 or less turns autosave off.
                if ((DateTime.Now - LastAutoRecoverTime).TotalMinutes > LanvoLor.GUI.Properties.Settings.Default.AutoRecoverMinutes && LanvoLor.GUI.Properties.Settings.Default.AutoRecoverMinutes > 0)
                {
                    //Double times necessary to doesn't revert any "change"
                    bool saved = _isChanged;

                    // The clock is reset before saving, so if the save throws, the next attempt
                    // waits a full interval instead of running on the next activation.
                    LastAutoRecoverTime = DateTime.Now;
                    GlDocumentInfo info = GetGLDocumentInfo();
                    AutoRecover.SaveRecover(info, CurrentFilePath, ref _temporaryFilePath, MyResources);

                    // A document that was unchanged before the snapshot is set unchanged again, so
                    // gathering and saving the copy cannot leave it flagged as modified; a
                    // document with pending changes keeps its state.
                    if (!saved)
                    {
                        SetUnchanged();
                    }
                }
            }
        }
        #endregion
    }
}
