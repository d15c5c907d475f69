/*
 * Builds the main window's whole user interface in code: a ribbon with an application menu, a
 * quick access toolbar and eight tabs, a central grid holding the schedule container, and a status
 * bar of view buttons. InitializeComponent drives the construction. It calls CreateRibbon,
 * CreateMainArea and CreateStatusBar, then docks what they produced. Each builder stores the
 * controls it creates in the internal fields declared here. Most ribbon controls get their action
 * through AddCommand, which creates a routed command and binds it on the window to one of the
 * handlers further down, while Fill nests controls into their parents. The status bar buttons, the
 * help button and the recent items gallery use plain events instead of commands.
 */
#region Using Directives
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Microsoft.Windows.Controls.Ribbon;
#endregion

namespace LanvoLor.GUI
{
	/// <summary>
	/// Partial class Implementation for <see cref="MainWindow"><code>MainWindow</code></see>.
	/// </summary>
	public partial class MainWindow
	{
		#region Layout

		/// <summary>
		/// Refers to the window itself: InitializeComponent sets it first and attaches the window
		/// lifecycle events through it. Like every field below, it stays null until
		/// InitializeComponent has run.
		/// </summary>
		internal MainWindow mainRibbon;
		internal DockPanel dockPanel;
		/// <summary>
		/// The ribbon docked at the top; CreateRibbon creates it and gives it the application menu,
		/// quick access toolbar, help content and tabs.
		/// </summary>
		internal Ribbon mainRibbonControl;
		/// <summary>
		/// Application menu of the ribbon; its file items, footer buttons and auxiliary gallery are
		/// all set up in CreateRibbon.
		/// </summary>
		internal RibbonApplicationMenu roundButtonMenu;
		internal RibbonApplicationMenuItem RibbonApplicationMenuItemSave;
		internal RibbonApplicationMenuItem RibbonApplicationMenuItemSaveAs;
		internal RibbonApplicationMenuItem RibbonApplicationMenuItemImport;
		internal RibbonApplicationMenuItem RibbonApplicationMenuItemExport;
		internal RibbonApplicationMenuItem RibbonApplicationMenuItemClose;
		internal RibbonButton AppOptions;
		internal RibbonButton ExitApp;
		/// <summary>
		/// The single category inside the application menu's auxiliary gallery; it starts with no
		/// items.
		/// </summary>
		internal RibbonGalleryCategory RibbonGalleryCategoryForRecentItem;
		internal RibbonButton ribbonButtonQuickSave;
		internal RibbonButton ribbonButtonQuickUndo;
		internal RibbonButton ribbonButtonQuickRedo;
		/// <summary>
		/// From here down to RibbonReportTab the fields follow tab order, and each is assigned
		/// inside the Create...Tab method that builds its tab, so they are set only once
		/// CreateRibbon has called that method.
		/// </summary>
		internal RibbonTab RibbonDataTab;
		internal RibbonButton DataMap;
		internal RibbonButton DataNodesList;
		internal RibbonButton DataNodesCrewTravelTimesList;
		internal RibbonButton DataPathsList;
		internal RibbonButton DataLinesList;
		internal RibbonButton DataVehicleTypesList;
		internal RibbonTab RibbonTabTrips;
		internal RibbonButton DataTripsList;
		internal RibbonToggleButton btnInsertNewTrip;
		internal RibbonToggleButton btnInsertNewEmptyTrip;
		internal RibbonToggleButton btnInsertNewInformationPoint;
		internal RibbonMenuButton ViewTripsLineStyle;
		internal RibbonMenuItem rmi_ViewTab_Trips_LineStyleStraight;
		internal RibbonMenuItem rmi_ViewTab_Trips_LineStyleSegmented;
		internal RibbonMenuButton ViewTripsLineColorDuty;
		internal RibbonMenuItem rmi_ViewTab_Trips_LineColorVehicleDuty;
		internal RibbonMenuItem rmi_ViewTab_Trips_LineColorDriverDuty;
		internal RibbonMenuItem rmi_ViewTab_Trips_LineColorLines;
		internal RibbonButton LevelsZoomIn;
		internal RibbonButton LevelsZoomOut;
		internal RibbonMenuButton AdjustTripsButton;
		internal RibbonMenuItem btnTripsFitHeight;
		internal RibbonMenuItem btnTripsFitBest;
		internal RibbonMenuButton PointsAndTrips;
		internal RibbonMenuItem cbxShowHideTripsInformationPoints;
		internal RibbonMenuItem cbxShowHideTripsHoursLines;
		internal RibbonMenuItem cbxShowHideTripsLevelsLines;
		internal RibbonButton LevelsAutoSort;
		internal RibbonButton LevelsSort;
		internal RibbonSplitButton RibbonSplitButtonFilterTripsByLine;
		internal RibbonGallery RibbonGalleryFilterTripsByLine;
		internal RibbonGalleryCategory sbFilterTripsByLine;
		internal RibbonSplitButton RibbonSplitButtonSplitFilterTripsByVehicleDuty;
		internal RibbonGalleryCategory sbFilterTripsByVehicleDuty;
		internal RibbonGalleryCategory sbFilterTripsByDriverDuty;
		internal RibbonTab RibbonTabVehicleDuties;
		internal RibbonButton DataVehicleDutyList;
		internal RibbonToggleButton btnInsertNewWorkBlockVehicleDuty;
		internal RibbonToggleButton toggleButtonAutoAdjustVehicleDuties;
		internal RibbonButton VehicleDutiesLevelsZoomIn;
		internal RibbonButton VehicleDutiesLevelsZoomOut;
		internal RibbonButton VehicleDutiesLevelsSort;
		internal RibbonCheckBox cbxShowHideVehicleDutiesHoursLines;
		internal RibbonCheckBox cbxShowHideVehicleDutiesWorkBlockEdges;
		internal RibbonMenuButton AdjustVehicleDutiesButton;
		internal RibbonMenuItem btnVehicleDutiesFitHeight;
		internal RibbonMenuItem btnVehicleDutiesFitBest;
		internal RibbonToggleButton toggleButtonShowValidationWindowVehicleDuties;
		internal RibbonTab RibbonTabDriverDuties;
		internal RibbonButton DataDriverDutyTypeList;
		internal RibbonButton DataDriverDutyList;
		internal RibbonButton DataParametersMetrics;
		internal RibbonToggleButton btnInsertNewWorkBlockDriverDuty;
		internal RibbonToggleButton toggleButtonAutoAdjustDriverDuties;
		internal RibbonButton DriverDutiesLevelsZoomIn;
		internal RibbonButton DriverDutiesLevelsZoomOut;
		internal RibbonButton DriverDutiesLevelsSort;
		internal RibbonCheckBox cbxShowHideDriverDutiesHoursLines;
		internal RibbonCheckBox cbxShowHideDriverDutiesWorkBlockEdges;
		internal RibbonMenuButton AdjustDriverDutiesButton;
		internal RibbonMenuItem btnDriverDutiesFitHeight;
		internal RibbonMenuItem btnDriverDutiesFitBest;
		internal RibbonToggleButton toggleButtonShowValidationWindowDriverDuties;
		internal RibbonTab RibbonTabParameterization;
		internal RibbonButton DataGlobalParameters;
		internal RibbonGroup DynamicParametersGroup;
		internal RibbonButton DataDynamicParameters;
		internal RibbonTab RibbonTabSchedule;
		internal RibbonButton HoursZoomIn;
		internal RibbonButton HoursZoomOut;
		internal RibbonCheckBox cbxHoursResize;
		internal RibbonButton btnFitWidth;
		internal RibbonButton btnFitBest;
		internal RibbonTab RibbonAutomatedGenerationTab;
		internal RibbonButton GenerateCrewTravelTimes;
		internal RibbonButton BreakWorkBlocks;
		internal RibbonTab RibbonReportTab;
		/// <summary>
		/// Central grid; it becomes the last child of the dock panel, so it fills whatever space
		/// the ribbon and status bar leave.
		/// </summary>
		internal Grid gridMain;
		internal Dradetro.GraphicElements.Controls.ScheduleContainer scheduleContainer;
		internal StatusBar statusBar;
		/// <summary>
		/// Left status bar item; its content is gridDetailsStatusBar, which starts with no
		/// children.
		/// </summary>
		internal StatusBarItem detailsStatus;
		internal Grid gridDetailsStatusBar;
		/// <summary>
		/// Right-aligned status bar item whose content is gridForView with the seven view buttons.
		/// </summary>
		internal StatusBarItem viewStatus;
		internal Grid gridForView;
		internal Button btnTripsView;
		internal Button btnDriverDutiesView;
		internal Button btnVehicleDutiesView;
		internal Button btnDutiesAndTripsView;
		internal Button btnDutiesView;
		internal Button btnDriverDutiesAndTripsView;
		internal Button btnVehicleDutiesAndTripsView;

		/// <summary>
		/// Builds the window in a fixed order: attach the lifecycle handlers, create the three
		/// areas, then dock them. The Create calls must come first because the docking steps read
		/// mainRibbonControl, statusBar and gridMain, which are null before then. DockPanel lays
		/// out children in the order they were added, and by default the last child fills the rest.
		/// So the ribbon (top) and status bar (bottom) are added before gridMain, which then takes
		/// the whole middle area.
		/// </summary>
		private void InitializeComponent()
		{
			mainRibbon = this;
			mainRibbon.Activated += MainWindow_Activated;
			mainRibbon.Loaded += MainWindow_Loaded;
			mainRibbon.ContentRendered += MainWindow_ContentRendered;
			mainRibbon.StateChanged += MainWindow_StateChanged;
			mainRibbon.Closing += MainWindow_Closing;

			CreateRibbon();
			CreateMainArea();
			CreateStatusBar();

			dockPanel = new DockPanel();
			DockPanel.SetDock(mainRibbonControl, Dock.Top);
			DockPanel.SetDock(statusBar, Dock.Bottom);
			dockPanel.Children.Add(mainRibbonControl);
			dockPanel.Children.Add(statusBar);
			dockPanel.Children.Add(gridMain);
			Content = dockPanel;
		}

		/// <summary>
		/// Creates a routed command owned by MainWindow and binds it on this window to the given
		/// handler, returning it for a control's Command property. When such a control is clicked,
		/// the command routes up the element tree to the window, where this binding runs the
		/// handler. With no CanExecute handler, the binding treats the command as always
		/// executable. Each call makes a new command, so "Save" and "QuickSave" are distinct
		/// commands even though both reach btnSaveClick.
		/// </summary>
		private RoutedCommand AddCommand(string name, ExecutedRoutedEventHandler executed)
		{
			// The name is descriptive only; bindings match commands by object, not by name, so two
			// commands with the same name would still be told apart.
			var command = new RoutedCommand(name, typeof(MainWindow));
			// Without this binding the command would reach the window unhandled, and a control
			// using it would report that it cannot execute.
			CommandBindings.Add(new CommandBinding(command, executed));
			return command;
		}

		/// <summary>
		/// Adds each item to the control's Items in argument order and returns the same control, so
		/// calls can nest and build a whole tab in one expression. The item order becomes the
		/// display order: Fill(tab, groupA, groupB) shows groupA before groupB. With no items it
		/// returns the control unchanged.
		/// </summary>
		private static T Fill<T>(T control, params object[] items) where T : ItemsControl
		{
			// A lone null argument binds to the params array itself, leaving items null so this
			// loop throws; pass no items at all for an empty fill.
			foreach (var item in items)
			{
				// Items.Add accepts controls as they are, so each ribbon element placed here
				// appears directly as the child item.
				control.Items.Add(item);
			}
			return control;
		}

		/// <summary>
		/// Builds the ribbon top to bottom: the application menu with its file items, footer
		/// buttons and auxiliary gallery, then the quick access toolbar, the help pane, and finally
		/// the eight tabs. It also assigns the menu and toolbar fields along the way.
		/// </summary>
		private void CreateRibbon()
		{
			// Created first because every later step in this method attaches content to it.
			mainRibbonControl = new Ribbon();

			// Application menu
			var newFileItem = new RibbonApplicationMenuItem { Command = AddCommand("NewFile", BtnNewFile_Click) };
			// newFileItem and openFileItem live only in locals, while the other five file items
			// are also stored in fields.
			var openFileItem = new RibbonApplicationMenuItem { Command = AddCommand("OpenFile", btnOpenFile_Click) };
			// Bound to btnSaveClick, the same handler as the quick access save button below, but
			// through a separate command.
			RibbonApplicationMenuItemSave = new RibbonApplicationMenuItem { Command = AddCommand("Save", btnSaveClick) };
			RibbonApplicationMenuItemSaveAs = new RibbonApplicationMenuItem { Command = AddCommand("SaveAs", BtnSaveAsFile_Click) };
			RibbonApplicationMenuItemImport = new RibbonApplicationMenuItem { Command = AddCommand("ImportFile", BtnImportFile_Click) };
			RibbonApplicationMenuItemExport = new RibbonApplicationMenuItem { Command = AddCommand("ExportFile", BtnExportFile_Click) };
			RibbonApplicationMenuItemClose = new RibbonApplicationMenuItem { Command = AddCommand("CloseFile", btnCloseFile_Click) };
			// The seven file items show in this order: new, open, save, save as, import, export,
			// close.
			roundButtonMenu = Fill(new RibbonApplicationMenu(), newFileItem, openFileItem, RibbonApplicationMenuItemSave,
								   RibbonApplicationMenuItemSaveAs, RibbonApplicationMenuItemImport,
								   RibbonApplicationMenuItemExport, RibbonApplicationMenuItemClose);

			// These two buttons go into the menu footer rather than its item list, so they are not
			// added through Fill.
			AppOptions = new RibbonButton { Command = AddCommand("ShowApplicationOptions", ShowApplicationOptionsCommandExecuted) };
			ExitApp = new RibbonButton { Command = AddCommand("ExitApplication", ExitApplicationCommandExecuted) };
			// A right-aligned horizontal panel, so the options and exit buttons sit side by side
			// at the right edge of the footer, options first.
			var footer = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
			footer.Children.Add(AppOptions);
			footer.Children.Add(ExitApp);
			roundButtonMenu.FooterPaneContent = footer;

			// The gallery holds only this category, so any entries to be listed there must be
			// added to the category's items.
			RibbonGalleryCategoryForRecentItem = new RibbonGalleryCategory();
			var recentItemsGallery = Fill(new RibbonGallery(), RibbonGalleryCategoryForRecentItem);
			// Selection in this gallery goes to an event handler, not a command, unlike the file
			// items above.
			recentItemsGallery.SelectionChanged += RibbonGallery_SelectionChanged;
			roundButtonMenu.AuxiliaryPaneContent = recentItemsGallery;
			mainRibbonControl.ApplicationMenu = roundButtonMenu;

			// Quick access toolbar
			ribbonButtonQuickSave = new RibbonButton { Command = AddCommand("QuickSave", btnSaveClick) };
			// Undo and Redo are bound only here; no tab built in this class holds them.
			ribbonButtonQuickUndo = new RibbonButton { Command = AddCommand("Undo", BtnUndoClick) };
			ribbonButtonQuickRedo = new RibbonButton { Command = AddCommand("Redo", BtnRedoClick) };
			// Toolbar order is save, undo, redo.
			mainRibbonControl.QuickAccessToolBar = Fill(new RibbonQuickAccessToolBar(), ribbonButtonQuickSave,
														ribbonButtonQuickUndo, ribbonButtonQuickRedo);

			// Help
			var helpButton = new RibbonButton();
			// The help button uses a Click handler, so it does not depend on command routing or a
			// command binding.
			helpButton.Click += btnHelp_Click;
			mainRibbonControl.HelpPaneContent = helpButton;

			// Each Create...Tab call runs here, in argument order, so the tab fields they assign
			// are set once this line completes. The ribbon shows the tabs in the same order, from
			// data to report.
			Fill(mainRibbonControl, CreateDataTab(), CreateTripsTab(), CreateVehicleDutiesTab(), CreateDriverDutiesTab(),
				 CreateParameterizationTab(), CreateScheduleTab(), CreateAutomatedGenerationTab(), CreateReportTab());
		}

		/// <summary>
		/// Builds one group of six buttons for the data lists. Each button gets its own command and
		/// handler.
		/// </summary>
		private RibbonTab CreateDataTab()
		{
			DataMap = new RibbonButton { Command = AddCommand("Map", MapCommandExecuted) };
			DataNodesList = new RibbonButton { Command = AddCommand("Node", NodeCommandExecuted) };
			DataNodesCrewTravelTimesList = new RibbonButton { Command = AddCommand("NodesCrewTravelTimes", NodesCrewTravelTimesCommandExecuted) };
			DataPathsList = new RibbonButton { Command = AddCommand("Paths", PathsCommandExecuted) };
			DataLinesList = new RibbonButton { Command = AddCommand("Lines", LinesCommandExecuted) };
			DataVehicleTypesList = new RibbonButton { Command = AddCommand("VehicleTypes", VehicleTypesCommandExecuted) };

			// One tab containing one group; the outer Fill returns the tab, so it can be stored
			// and returned in one step.
			RibbonDataTab = Fill(new RibbonTab(),
								 Fill(new RibbonGroup(), DataMap, DataNodesList, DataNodesCrewTravelTimesList, DataPathsList,
									  DataLinesList, DataVehicleTypesList));
			return RibbonDataTab;
		}

		/// <summary>
		/// Builds the trips tab from four groups: the trips list, three insert toggles, a view
		/// group of menus and buttons, and three filter split buttons. Each drop-down is built by
		/// creating its items first and then nesting them with Fill.
		/// </summary>
		private RibbonTab CreateTripsTab()
		{
			DataTripsList = new RibbonButton { Command = AddCommand("Trips", TripsCommandExecuted) };
			// Toggle buttons keep a checked state across clicks, and their commands still run on
			// every click.
			btnInsertNewTrip = new RibbonToggleButton { Command = AddCommand("InsertTripsNewTrip", InsertTripsNewTrip_CommandExecuted) };
			btnInsertNewEmptyTrip = new RibbonToggleButton { Command = AddCommand("InsertTripsNewEmptyTrip", InsertTripsNewEmptyTrip_CommandExecuted) };
			btnInsertNewInformationPoint = new RibbonToggleButton { Command = AddCommand("InsertTripsNewInformationPoints", InsertTripsNewInformationPoints_CommandExecuted) };

			// Straight and segmented line styles are separate commands that share one drop-down,
			// ViewTripsLineStyle.
			rmi_ViewTab_Trips_LineStyleStraight = new RibbonMenuItem { Command = AddCommand("StraightLineStyle", ViewTab_Trips_StraightLineStyleCommand_Executed) };
			rmi_ViewTab_Trips_LineStyleSegmented = new RibbonMenuItem { Command = AddCommand("SegmentedLineStyle", ViewTab_Trips_SegmentedLineStyleCommand_Executed) };
			ViewTripsLineStyle = Fill(new RibbonMenuButton(), rmi_ViewTab_Trips_LineStyleStraight, rmi_ViewTab_Trips_LineStyleSegmented);

			// Three colouring choices, each with its own command, grouped under
			// ViewTripsLineColorDuty in the order vehicle duty, driver duty, line.
			rmi_ViewTab_Trips_LineColorVehicleDuty = new RibbonMenuItem { Command = AddCommand("LineColorVehicleDuty", ViewTab_Trips_LineColorVehicleDutyCommand_Executed) };
			rmi_ViewTab_Trips_LineColorDriverDuty = new RibbonMenuItem { Command = AddCommand("LineColorDriverDuty", ViewTab_Trips_LineColorDriverDutyCommand_Executed) };
			rmi_ViewTab_Trips_LineColorLines = new RibbonMenuItem { Command = AddCommand("LineColorLine", ViewTab_Trips_LineColorLineCommand_Executed) };
			ViewTripsLineColorDuty = Fill(new RibbonMenuButton(), rmi_ViewTab_Trips_LineColorVehicleDuty,
										  rmi_ViewTab_Trips_LineColorDriverDuty, rmi_ViewTab_Trips_LineColorLines);

			LevelsZoomIn = new RibbonButton { Command = AddCommand("TripsLevelsZoomIn", ViewTripsLevelsZoomIn_Executed) };
			LevelsZoomOut = new RibbonButton { Command = AddCommand("TripsLevelsZoomOut", ViewTripsLevelsZoomOut_Executed) };

			btnTripsFitHeight = new RibbonMenuItem { Command = AddCommand("TripsFitHeight", ViewTripsFitHeightCommand_Executed) };
			btnTripsFitBest = new RibbonMenuItem { Command = AddCommand("TripsFitBest", ViewTripsFitBestCommand_Executed) };
			AdjustTripsButton = Fill(new RibbonMenuButton(), btnTripsFitHeight, btnTripsFitBest);

			// IsCheckable makes each of these three items flip its IsChecked state when clicked,
			// giving each a show or hide state besides its command.
			cbxShowHideTripsInformationPoints = new RibbonMenuItem { IsCheckable = true, Command = AddCommand("ShowHideTripsInformationPoints", ViewTab_Trips_CbxShowHideTripsInformationPointsCommand_Executed) };
			cbxShowHideTripsHoursLines = new RibbonMenuItem { IsCheckable = true, Command = AddCommand("ShowHideTripsHoursLines", ViewTab_Trips_CbxShowHideTripsHoursLinesCommand_Executed) };
			cbxShowHideTripsLevelsLines = new RibbonMenuItem { IsCheckable = true, Command = AddCommand("ShowHideTripsLevelsLines", ViewTab_Trips_CbxShowHideTripsLevelsLinesCommand_Executed) };
			PointsAndTrips = Fill(new RibbonMenuButton(), cbxShowHideTripsInformationPoints, cbxShowHideTripsHoursLines,
								  cbxShowHideTripsLevelsLines);

			LevelsAutoSort = new RibbonButton { Command = AddCommand("TripsLevelsAutoSort", ViewTripsLevelsAutoSort_Executed) };
			LevelsSort = new RibbonButton { Command = AddCommand("TripsLevelsSort", ViewTripsLevelsSortCommand_Executed) };

			// The category that the line filter gallery wraps; it starts with no items.
			sbFilterTripsByLine = new RibbonGalleryCategory();
			// The gallery carries its own command, separate from the split button's. Choosing a
			// gallery entry and pressing the split button's main part therefore run different
			// handlers.
			RibbonGalleryFilterTripsByLine = Fill(new RibbonGallery { Command = AddCommand("LineFilter", LineFilterExecuted) }, sbFilterTripsByLine);
			var allLinesItem = new RibbonMenuItem { Command = AddCommand("LineFilterAll", LineFilterAllExecuted) };
			// The drop-down lists the LineFilterAll item above the gallery, following Fill order.
			RibbonSplitButtonFilterTripsByLine = Fill(new RibbonSplitButton { Command = AddCommand("SplitFilterTripsByLine", ViewTab_Trips_SplitFilterTripsByLineCommand_Executed) },
													  allLinesItem, RibbonGalleryFilterTripsByLine);

			// Same layout as the line filter: a category inside a gallery with its own command, an
			// item for the all-duties command, and a split button with its own command.
			sbFilterTripsByVehicleDuty = new RibbonGalleryCategory();
			var vehicleDutyGallery = Fill(new RibbonGallery { Command = AddCommand("VehicleDutyFilter", VehicleDutyFilterExecuted) }, sbFilterTripsByVehicleDuty);
			var allVehicleDutiesItem = new RibbonMenuItem { Command = AddCommand("VehicleDutyFilterAll", VehicleDutyFilterAllExecuted) };
			RibbonSplitButtonSplitFilterTripsByVehicleDuty = Fill(new RibbonSplitButton { Command = AddCommand("SplitFilterTripsByVehicleDuty", ViewTab_Trips_SplitFilterTripsByVehicleDutyCommand_Executed) },
																  allVehicleDutiesItem, vehicleDutyGallery);

			// The driver duty filter drop-down holds just the gallery, with no separate item above
			// it.
			sbFilterTripsByDriverDuty = new RibbonGalleryCategory();
			var driverDutyGallery = Fill(new RibbonGallery(), sbFilterTripsByDriverDuty);
			// This split button is kept only in a local, so after this method it is reachable only
			// through the tab's filter group.
			var filterTripsByDriverDuty = Fill(new RibbonSplitButton { Command = AddCommand("SplitFilterTripsByDriverDuty", ViewTab_Trips_SplitFilterTripsByDriverDutyCommand_Executed) },
											   driverDutyGallery);

			// Group order on the tab, left to right: list, insert toggles, view controls, filters.
			RibbonTabTrips = Fill(new RibbonTab(),
								  Fill(new RibbonGroup(), DataTripsList),
								  Fill(new RibbonGroup(), btnInsertNewTrip, btnInsertNewEmptyTrip, btnInsertNewInformationPoint),
								  Fill(new RibbonGroup(), ViewTripsLineStyle, ViewTripsLineColorDuty, LevelsZoomIn, LevelsZoomOut,
									   AdjustTripsButton, PointsAndTrips, LevelsAutoSort, LevelsSort),
								  Fill(new RibbonGroup(), RibbonSplitButtonFilterTripsByLine,
									   RibbonSplitButtonSplitFilterTripsByVehicleDuty, filterTripsByDriverDuty));
			return RibbonTabTrips;
		}

		/// <summary>
		/// Builds the vehicle duties tab from four groups. They hold the duty list, the insert and
		/// auto adjust toggles, the view controls (level zoom, sort, two check boxes and the fit
		/// menu), and the validation window toggle.
		/// </summary>
		private RibbonTab CreateVehicleDutiesTab()
		{
			DataVehicleDutyList = new RibbonButton { Command = AddCommand("VehicleDuty", VehicleDutyCommandExecuted) };
			btnInsertNewWorkBlockVehicleDuty = new RibbonToggleButton { Command = AddCommand("InsertWorkBlocksNewWorkBlockVehicleDuty", InsertWorkBlocksNewWorkBlockVehicleDuty_CommandExecuted) };
			toggleButtonAutoAdjustVehicleDuties = new RibbonToggleButton();
			VehicleDutiesLevelsZoomIn = new RibbonButton { Command = AddCommand("VehicleDutiesLevelsZoomIn", ViewVehicleDutiesLevelsZoomIn_Executed) };
			VehicleDutiesLevelsZoomOut = new RibbonButton { Command = AddCommand("VehicleDutiesLevelsZoomOut", ViewVehicleDutiesLevelsZoomOut_Executed) };
			VehicleDutiesLevelsSort = new RibbonButton { Command = AddCommand("VehicleDutiesLevelsSort", ViewVehicleDutiesLevelsSort_Executed) };
			// RibbonCheckBox keeps its own checked state and runs its command on each click.
			cbxShowHideVehicleDutiesHoursLines = new RibbonCheckBox { Command = AddCommand("ShowHideVehicleDutiesHoursLines", ViewTab_VehicleDuties_CbxShowHideHoursLinesCommand_Executed) };
			cbxShowHideVehicleDutiesWorkBlockEdges = new RibbonCheckBox { Command = AddCommand("ShowHideVehicleDutiesWorkBlockEdges", ViewTab_VehicleDuties_CbxShowHideWorkBlockEdgesCommand_Executed) };

			// Fit height and fit best share one drop-down, AdjustVehicleDutiesButton, placed last
			// in the view group.
			btnVehicleDutiesFitHeight = new RibbonMenuItem { Command = AddCommand("VehicleDutiesFitHeight", ViewVehicleDutiesFitHeightCommand_Executed) };
			btnVehicleDutiesFitBest = new RibbonMenuItem { Command = AddCommand("VehicleDutiesFitBest", ViewVehicleDutiesFitBestCommand_Executed) };
			AdjustVehicleDutiesButton = Fill(new RibbonMenuButton(), btnVehicleDutiesFitHeight, btnVehicleDutiesFitBest);

			toggleButtonShowValidationWindowVehicleDuties = new RibbonToggleButton { Command = AddCommand("ShowValidationVehicleDuties", ViewTab_ToggleButtonViewTabShowValidationVehicleDuties_Executed) };

			// The validation toggle ends up alone in the last group.
			RibbonTabVehicleDuties = Fill(new RibbonTab(),
										  Fill(new RibbonGroup(), DataVehicleDutyList),
										  Fill(new RibbonGroup(), btnInsertNewWorkBlockVehicleDuty, toggleButtonAutoAdjustVehicleDuties),
										  Fill(new RibbonGroup(), VehicleDutiesLevelsZoomIn, VehicleDutiesLevelsZoomOut,
											   VehicleDutiesLevelsSort, cbxShowHideVehicleDutiesHoursLines,
											   cbxShowHideVehicleDutiesWorkBlockEdges, AdjustVehicleDutiesButton),
										  Fill(new RibbonGroup(), toggleButtonShowValidationWindowVehicleDuties));
			return RibbonTabVehicleDuties;
		}

		/// <summary>
		/// Mirrors the vehicle duties tab control for control, but the first group holds three data
		/// buttons: duty types, duties and parameter metrics. Every command here has its own name
		/// and handler, distinct from its vehicle duty counterpart.
		/// </summary>
		private RibbonTab CreateDriverDutiesTab()
		{
			DataDriverDutyTypeList = new RibbonButton { Command = AddCommand("DriverDutyType", DriverDutyTypeCommandExecuted) };
			DataDriverDutyList = new RibbonButton { Command = AddCommand("DriverDuty", DriverDutyCommandExecuted) };
			DataParametersMetrics = new RibbonButton { Command = AddCommand("ParametersMetrics", ParametersMetricsCommandExecuted) };
			btnInsertNewWorkBlockDriverDuty = new RibbonToggleButton { Command = AddCommand("InsertWorkBlocksNewWorkBlockDriverDuty", InsertWorkBlocksNewWorkBlockDriverDuty_CommandExecuted) };
			toggleButtonAutoAdjustDriverDuties = new RibbonToggleButton();
			DriverDutiesLevelsZoomIn = new RibbonButton { Command = AddCommand("DriverDutiesLevelsZoomIn", ViewDriverDutiesLevelsZoomIn_Executed) };
			DriverDutiesLevelsZoomOut = new RibbonButton { Command = AddCommand("DriverDutiesLevelsZoomOut", ViewDriverDutiesLevelsZoomOut_Executed) };
			DriverDutiesLevelsSort = new RibbonButton { Command = AddCommand("DriverDutiesLevelsSort", ViewDriverDutiesLevelsSort_Executed) };
			cbxShowHideDriverDutiesHoursLines = new RibbonCheckBox { Command = AddCommand("ShowHideDriverDutiesHoursLines", ViewTab_DriverDuties_CbxShowHideHoursLinesCommand_Executed) };
			cbxShowHideDriverDutiesWorkBlockEdges = new RibbonCheckBox { Command = AddCommand("ShowHideDriverDutiesWorkBlockEdges", ViewTab_DriverDuties_CbxShowHideWorkBlockEdgesCommand_Executed) };

			// Fit height and fit best for driver duties share the AdjustDriverDutiesButton
			// drop-down.
			btnDriverDutiesFitHeight = new RibbonMenuItem { Command = AddCommand("DriverDutiesFitHeight", ViewDriverDutiesFitHeightCommand_Executed) };
			btnDriverDutiesFitBest = new RibbonMenuItem { Command = AddCommand("DriverDutiesFitBest", ViewDriverDutiesFitBestCommand_Executed) };
			AdjustDriverDutiesButton = Fill(new RibbonMenuButton(), btnDriverDutiesFitHeight, btnDriverDutiesFitBest);

			toggleButtonShowValidationWindowDriverDuties = new RibbonToggleButton { Command = AddCommand("ShowValidationDriverDuties", ViewTab_ToggleButtonViewTabShowValidationDriverDuties_Executed) };

			RibbonTabDriverDuties = Fill(new RibbonTab(),
										 Fill(new RibbonGroup(), DataDriverDutyTypeList, DataDriverDutyList, DataParametersMetrics),
										 Fill(new RibbonGroup(), btnInsertNewWorkBlockDriverDuty, toggleButtonAutoAdjustDriverDuties),
										 Fill(new RibbonGroup(), DriverDutiesLevelsZoomIn, DriverDutiesLevelsZoomOut,
											  DriverDutiesLevelsSort, cbxShowHideDriverDutiesHoursLines,
											  cbxShowHideDriverDutiesWorkBlockEdges, AdjustDriverDutiesButton),
										 Fill(new RibbonGroup(), toggleButtonShowValidationWindowDriverDuties));
			return RibbonTabDriverDuties;
		}

		/// <summary>
		/// Builds a tab with two groups: global parameters alone, then the dynamic parameters
		/// group.
		/// </summary>
		private RibbonTab CreateParameterizationTab()
		{
			DataGlobalParameters = new RibbonButton { Command = AddCommand("GlobalParameters", GlobalParametersCommandExecuted) };
			DataDynamicParameters = new RibbonButton { Command = AddCommand("DynamicParameters", DynamicParametersCommandExecuted) };
			// Built before the tab so the group can be stored in DynamicParametersGroup and then
			// placed as the tab's second group.
			DynamicParametersGroup = Fill(new RibbonGroup(), DataDynamicParameters);

			RibbonTabParameterization = Fill(new RibbonTab(), Fill(new RibbonGroup(), DataGlobalParameters), DynamicParametersGroup);
			return RibbonTabParameterization;
		}

		/// <summary>
		/// Puts hour zoom and the resize check box in one group, and the width and best fit buttons
		/// in another.
		/// </summary>
		private RibbonTab CreateScheduleTab()
		{
			HoursZoomIn = new RibbonButton { Command = AddCommand("HoursZoomIn", ViewHoursZoomIn_Executed) };
			HoursZoomOut = new RibbonButton { Command = AddCommand("HoursZoomOut", ViewHoursZoomOut_Executed) };
			cbxHoursResize = new RibbonCheckBox { Command = AddCommand("ResizeHoursPreview", ViewTab_CbxResizeHoursPreviewCommand_Executed) };
			btnFitWidth = new RibbonButton { Command = AddCommand("FitWidth", ViewFitWidthCommand_Executed) };
			btnFitBest = new RibbonButton { Command = AddCommand("FitBest", ViewFitBestCommand_Executed) };

			RibbonTabSchedule = Fill(new RibbonTab(),
									 Fill(new RibbonGroup(), HoursZoomIn, HoursZoomOut, cbxHoursResize),
									 Fill(new RibbonGroup(), btnFitWidth, btnFitBest));
			return RibbonTabSchedule;
		}

		/// <summary>
		/// A single group with two buttons, each bound to its own command.
		/// </summary>
		private RibbonTab CreateAutomatedGenerationTab()
		{
			GenerateCrewTravelTimes = new RibbonButton { Command = AddCommand("GenerateCrewTravelTimes", GenerateCrewTravelTimesCommandExecuted) };
			BreakWorkBlocks = new RibbonButton { Command = AddCommand("BreakWorkBlocks", BreakWorkBlocksCommandExecuted) };

			RibbonAutomatedGenerationTab = Fill(new RibbonTab(), Fill(new RibbonGroup(), GenerateCrewTravelTimes, BreakWorkBlocks));
			return RibbonAutomatedGenerationTab;
		}

		/// <summary>
		/// Returns a tab with no groups. CreateRibbon still adds it as the last tab, and
		/// RibbonReportTab is the only field pointing to it.
		/// </summary>
		private RibbonTab CreateReportTab()
		{
			RibbonReportTab = new RibbonTab();
			return RibbonReportTab;
		}

		/// <summary>
		/// Makes the schedule container the only child of gridMain, which InitializeComponent later
		/// docks to fill the middle of the window.
		/// </summary>
		private void CreateMainArea()
		{
			scheduleContainer = new Dradetro.GraphicElements.Controls.ScheduleContainer();
			gridMain = new Grid();
			gridMain.Children.Add(scheduleContainer);
		}

		/// <summary>
		/// Builds the status bar from two items. The left one holds the details grid, which has no
		/// children yet. The right-aligned one holds seven view buttons, one per column. The
		/// buttons use Click events rather than routed commands.
		/// </summary>
		private void CreateStatusBar()
		{
			gridDetailsStatusBar = new Grid();
			detailsStatus = new StatusBarItem { Content = gridDetailsStatusBar };

			btnTripsView = new Button();
			btnTripsView.Click += btnTripsView_Click;
			btnDriverDutiesView = new Button();
			btnDriverDutiesView.Click += btnDriverDutiesView_Click;
			btnVehicleDutiesView = new Button();
			btnVehicleDutiesView.Click += btnVehicleDutiesView_Click;
			btnDutiesAndTripsView = new Button();
			btnDutiesAndTripsView.Click += btnDutiesAndTripsView_Click;
			btnDutiesView = new Button();
			btnDutiesView.Click += btnDutiesView_Click;
			btnDriverDutiesAndTripsView = new Button();
			btnDriverDutiesAndTripsView.Click += btnDriverDutiesAndTripsView_Click;
			btnVehicleDutiesAndTripsView = new Button();
			btnVehicleDutiesAndTripsView.Click += btnVehicleDutiesAndTripsView_Click;

			gridForView = new Grid();
			// Array order decides column order: trips, driver duties, vehicle duties, duties and
			// trips, duties, driver duties and trips, vehicle duties and trips.
			var viewButtons = new[]
				{
					btnTripsView, btnDriverDutiesView, btnVehicleDutiesView, btnDutiesAndTripsView, btnDutiesView,
					btnDriverDutiesAndTripsView, btnVehicleDutiesAndTripsView
				};
			// Each pass adds one column and puts button i in it, so the column count always
			// matches the button count. After seven passes, columns 0 to 6 hold one button each;
			// btnDutiesView, at index 4, lands in column 4.
			for (int i = 0; i < viewButtons.Length; i++)
			{
				// Auto width sizes each column to its button, so the buttons pack next to each
				// other without stretching.
				gridForView.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
				Grid.SetColumn(viewButtons[i], i);
				gridForView.Children.Add(viewButtons[i]);
			}
			// Right alignment keeps the view buttons at the right end of the status bar.
			viewStatus = new StatusBarItem { Content = gridForView, HorizontalAlignment = HorizontalAlignment.Right };

			statusBar = new StatusBar();
			// detailsStatus is added first, so it comes before viewStatus in the bar.
			statusBar.Items.Add(detailsStatus);
			statusBar.Items.Add(viewStatus);
		}

		#endregion

		#region Event Handlers

		/// <summary>
		/// Handlers for the application menu and quick access commands follow; each receives the
		/// routed command's arguments but reads none of them.
		/// </summary>
		private void BtnNewFile_Click(object sender, ExecutedRoutedEventArgs e)
		{
			Console.WriteLine("BtnNewFile");
		}

		private void btnOpenFile_Click(object sender, ExecutedRoutedEventArgs e)
		{
			Console.WriteLine("btnOpenFile");
		}

		/// <summary>
		/// Reached from two commands: Save in the application menu and QuickSave in the quick
		/// access toolbar.
		/// </summary>
		private void btnSaveClick(object sender, ExecutedRoutedEventArgs e)
		{
			Console.WriteLine("btnSave");
		}

		private void BtnSaveAsFile_Click(object sender, ExecutedRoutedEventArgs e)
		{
			Console.WriteLine("BtnSaveAsFile");
		}

		private void BtnImportFile_Click(object sender, ExecutedRoutedEventArgs e)
		{
			Console.WriteLine("BtnImportFile");
		}

		private void BtnExportFile_Click(object sender, ExecutedRoutedEventArgs e)
		{
			Console.WriteLine("BtnExportFile");
		}

		private void btnCloseFile_Click(object sender, ExecutedRoutedEventArgs e)
		{
			Console.WriteLine("BtnCloseFile");
		}


		/// <summary>
		/// Runs only for the quick access Undo command; Redo below is bound the same way.
		/// </summary>
		private void BtnUndoClick(object sender, ExecutedRoutedEventArgs e)
		{
			Console.WriteLine("BtnUndo");
		}

		private void BtnRedoClick(object sender, ExecutedRoutedEventArgs e)
		{
			Console.WriteLine("BtnRedo");
		}

		/// <summary>
		/// Runs for the ExitApplication command of the footer's exit button.
		/// </summary>
		private void ExitApplicationCommandExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			Console.WriteLine("ExitApplication");
		}

		private void ShowApplicationOptionsCommandExecuted(object sender, ExecutedRoutedEventArgs e)
		{
		}

		#endregion

		#region Varie

		/// <summary>
		/// Attached as the help button's Click handler, so it takes RoutedEventArgs rather than
		/// command arguments.
		/// </summary>
		private void btnHelp_Click(object sender, RoutedEventArgs e)
		{
			Console.WriteLine("bntHelp");
		}

		/// <summary>
		/// Runs for the schedule tab's HoursZoomIn command; zoom out has its own command and
		/// handler below.
		/// </summary>
		private void ViewHoursZoomIn_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			Console.WriteLine("ViewHoursZoomIn");
		}

		private void ViewHoursZoomOut_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			Console.WriteLine("ViewHoursZoomOut");
		}

		/// <summary>
		/// Runs on each click of the schedule tab's resize check box, whichever state the click
		/// leaves it in.
		/// </summary>
		private void ViewTab_CbxResizeHoursPreviewCommand_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			Console.WriteLine("ResizeHoursPreviewCommand");
		}

		/// <summary>
		/// Runs for the vehicle duties validation toggle; the driver duties toggle has a separate
		/// handler below.
		/// </summary>
		private void ViewTab_ToggleButtonViewTabShowValidationVehicleDuties_Executed(object sender,
																					 ExecutedRoutedEventArgs e)
		{
			Console.WriteLine("ShowValidationpane");
		}

		private void ViewTab_ToggleButtonViewTabShowValidationDriverDuties_Executed(object sender,
																					ExecutedRoutedEventArgs e)
		{
			Console.WriteLine("ShowValidationpane");
		}

		/// <summary>
		/// Trips line style and colour handlers follow, one per drop-down item.
		/// </summary>
		private void ViewTab_Trips_StraightLineStyleCommand_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			Console.WriteLine("LineStyleStraight");
		}

		private void ViewTab_Trips_SegmentedLineStyleCommand_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			Console.WriteLine("LineStyleSegmented");
		}

		private void ViewTab_Trips_LineColorDriverDutyCommand_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			Console.WriteLine("colorbyDriverDuty");
		}

		private void ViewTab_Trips_LineColorVehicleDutyCommand_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			Console.WriteLine("colorbyVehicleDuty");
		}

		private void ViewTab_Trips_LineColorLineCommand_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			Console.WriteLine("colorbyline");
		}

		/// <summary>
		/// Runs for the trips tab's level zoom-in button; the vehicle and driver duty tabs bind
		/// their zoom buttons to separate handlers further down.
		/// </summary>
		private void ViewTripsLevelsZoomIn_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			Console.WriteLine("VehicleDutiesLevelsZoomIn");
		}

		private void ViewTripsLevelsZoomOut_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			Console.WriteLine("VehicleDutiesLevelsZoomOut");
		}

		private void ViewTripsLevelsAutoSort_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			Console.WriteLine("VehicleDutiesLevelsAutoSort");
		}

		private void ViewTripsLevelsSortCommand_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			Console.WriteLine("VehicleDutiesLevelsSort");
		}

		/// <summary>
		/// Runs for the checkable information points item in the trips PointsAndTrips menu.
		/// </summary>
		private void ViewTab_Trips_CbxShowHideTripsInformationPointsCommand_Executed(object sender,
																					 ExecutedRoutedEventArgs e)
		{
			Console.WriteLine("showHideVehicleDutiesHoursLines");
		}

		private void ViewTab_Trips_CbxShowHideTripsHoursLinesCommand_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			Console.WriteLine("showHideVehicleDutiesWorlBlockEdges");
		}

		private void ViewTab_Trips_CbxShowHideTripsLevelsLinesCommand_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			Console.WriteLine("showHidewlocksEdges");
		}

		/// <summary>
		/// Runs for the schedule tab's fit width button.
		/// </summary>
		private void ViewFitWidthCommand_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			Console.WriteLine("adjustFitWidth");
		}

		private void ViewFitBestCommand_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			Console.WriteLine("adjustFitBest");
		}

		/// <summary>
		/// Fit handlers for the trips, driver duties and vehicle duties drop-downs follow; each
		/// menu item has its own command and handler.
		/// </summary>
		private void ViewTripsFitHeightCommand_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			Console.WriteLine("adjustVehicleDutiesFitHeightExecuted");
		}

		private void ViewTripsFitBestCommand_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			Console.WriteLine("adjustVehicleDutiesFitBestCommand");
		}

		private void ViewDriverDutiesFitHeightCommand_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			Console.WriteLine("adjustVehicleDutiesFitHeightCommand");
		}

		private void ViewDriverDutiesFitBestCommand_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			Console.WriteLine("adjustVehicleDutiesFitBestCommand");
		}

		private void ViewVehicleDutiesFitHeightCommand_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			Console.WriteLine("adjustVehicleDutiesFitHeightCommand");
		}

		private void ViewVehicleDutiesFitBestCommand_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			Console.WriteLine("adjustVehicleDutiesFitBestCommand");
		}

		/// <summary>
		/// Runs when the main part of the line filter split button is pressed. Choosing a gallery
		/// entry goes to LineFilterExecuted instead.
		/// </summary>
		private void ViewTab_Trips_SplitFilterTripsByLineCommand_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			Console.WriteLine("FilterTripsByLands");
		}

		private void ViewTab_Trips_SplitFilterTripsByVehicleDutyCommand_Executed(object sender,
																				 ExecutedRoutedEventArgs e)
		{
			Console.WriteLine("FilterTripsByVehicleDuties");
		}

		private void ViewTab_Trips_SplitFilterTripsByDriverDutyCommand_Executed(object sender,
																				ExecutedRoutedEventArgs e)
		{
			Console.WriteLine("FilterTripsByDriverDuties");
		}

		/// <summary>
		/// Level zoom, sort and display handlers for the vehicle duties tab follow, then the
		/// matching set for driver duties.
		/// </summary>
		private void ViewVehicleDutiesLevelsZoomIn_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			Console.WriteLine("VehicleDutiesLevelsZoomIn");
		}

		private void ViewVehicleDutiesLevelsZoomOut_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			Console.WriteLine("VehicleDutiesLevelsZoomOut");
		}

		private void ViewTab_VehicleDuties_CbxShowHideHoursLinesCommand_Executed(object sender,
																				 ExecutedRoutedEventArgs e)
		{
			Console.WriteLine("showHideVehicleDutiesHoursLines");
		}

		private void ViewTab_VehicleDuties_CbxShowHideWorkBlockEdgesCommand_Executed(object sender,
																					 ExecutedRoutedEventArgs e)
		{
			Console.WriteLine("showHideVehicleDutiesWorlBlockEdges");
		}

		private void ViewVehicleDutiesLevelsSort_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			Console.WriteLine("VehicleDutiesLevelsSort");
		}

		private void ViewDriverDutiesLevelsZoomIn_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			Console.WriteLine("VehicleDutiesLevelsZoomIn");
		}

		private void ViewDriverDutiesLevelsZoomOut_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			Console.WriteLine("VehicleDutiesLevelsZoomOut");
		}

		private void ViewTab_DriverDuties_CbxShowHideHoursLinesCommand_Executed(object sender,
																				ExecutedRoutedEventArgs e)
		{
			Console.WriteLine("showHideVehicleDutiesHoursLines");
		}

		private void ViewTab_DriverDuties_CbxShowHideWorkBlockEdgesCommand_Executed(object sender,
																					ExecutedRoutedEventArgs e)
		{
			Console.WriteLine("showHideVehicleDutiesWorlBlockEdges");
		}

		private void ViewDriverDutiesLevelsSort_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			Console.WriteLine("VehicleDutiesLevelsSort");
		}

		/// <summary>
		/// Data tab handlers follow, one per list button.
		/// </summary>
		private void MapCommandExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			Console.WriteLine("MapCommand");
		}

		private void NodeCommandExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			Console.WriteLine("NodeCommand");
		}

		private void NodesCrewTravelTimesCommandExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			Console.WriteLine("NodesCrewTravelTimesCommand");
		}

		private void PathsCommandExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			Console.WriteLine("PathsCommand");
		}

		private void LinesCommandExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			Console.WriteLine("LinesCommand");
		}

		private void VehicleTypesCommandExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			Console.WriteLine("VehicleTypesCommand");
		}

		/// <summary>
		/// Runs for the trips list button on the trips tab.
		/// </summary>
		private void TripsCommandExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			Console.WriteLine("TripsCommand");
			// Runs after the console write. schedulePresenter must be set before this command can
			// run, or the call throws NullReferenceException.
			schedulePresenter.TripsActive();
		}

		private void VehicleDutyCommandExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			Console.WriteLine("VehicleDutyCommand");
		}

		private void DriverDutyCommandExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			Console.WriteLine("DriverDutyCommand");
		}

		/// <summary>
		/// Runs for the duty type button in the first group of the driver duties tab.
		/// </summary>
		private void DriverDutyTypeCommandExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			Console.WriteLine("DrvierTypeCommand");
		}

		private void DynamicParametersCommandExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			Console.WriteLine("DynamicParametersCommand");
		}

		private void GlobalParametersCommandExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			Console.WriteLine("GlobalParametersCommand");
		}

		private void ParametersMetricsCommandExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			Console.WriteLine("ParametersMetrics");
		}

		/// <summary>
		/// Insert handlers run on every click of their toggle buttons, whether the click checks or
		/// unchecks them.
		/// </summary>
		private void InsertTripsNewTrip_CommandExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			Console.WriteLine("InsertTripsNewTrip");
		}

		private void InsertTripsNewEmptyTrip_CommandExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			Console.WriteLine("InsertTripsNewEmptyTrip");
		}

		private void InsertTripsNewInformationPoints_CommandExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			Console.WriteLine("InsertTripsNewInformationPoints");
		}

		private void InsertWorkBlocksNewWorkBlockVehicleDuty_CommandExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			Console.WriteLine("InsertWorkBlocksNewWorkBlockVehicleDuty");
		}

		private void InsertWorkBlocksNewWorkBlockDriverDuty_CommandExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			Console.WriteLine("InsertWorkBlocksNewWorkBlockDriverDuty");
		}

		/// <summary>
		/// Handlers for the two buttons of the automated generation tab.
		/// </summary>
		private void GenerateCrewTravelTimesCommandExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			Console.WriteLine("GenerateCrewTravelTimes");
		}

		private void BreakWorkBlocksCommandExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			Console.WriteLine("BreakWorkBlocks");
		}

		/// <summary>
		/// Runs for the line filter gallery's own command.
		/// </summary>
		private void LineFilterExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			Console.WriteLine("LineFilter");
		}

		/// <summary>
		/// Runs for the LineFilterAll item in the line filter drop-down.
		/// </summary>
		private void LineFilterAllExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			Console.WriteLine("LineFilterAll");
		}

		/// <summary>
		/// Runs for the vehicle duty filter gallery's own command, separate from its split
		/// button's.
		/// </summary>
		private void VehicleDutyFilterExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			Console.WriteLine("VehicleDutyFilter");
		}

		private void VehicleDutyFilterAllExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			Console.WriteLine("VehicleDutyFilterAll");
		}

		/// <summary>
		/// Returns the work block's Id; a null workBlock throws NullReferenceException. It is
		/// static because it reads no window state.
		/// </summary>
		private static int GetWorkBlockId(LanvoLor.Domain.Schedule.WorkBlock workBlock)
		{
			return workBlock.Id;
		}

		#endregion
	}
}
