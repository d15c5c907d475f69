/*
 * Declares a set of WPF routed UI commands as read-only static properties and creates each of them
 * once in a static constructor. The controls that trigger a command and the CommandBinding that
 * handles it both reach the same shared instance through these properties. That shared instance is
 * what routing uses to pair them. The commands carry no handlers, state or shortcuts of their own.
 * Each invocation is routed up the element tree to whichever binding handles that instance.
 */
namespace LanvoLor.GUI
{
    using System.Windows.Input;

    /// <summary>
    /// A static class has no instances, so these properties are the only way to reach the commands.
    /// Reading any one of them first triggers the static constructor, which fills them all.
    /// </summary>
    public static class GLCommands
    {
        /// <summary>
        /// The private setters mean only this class can assign a command. If outside code swapped
        /// in a new instance, controls that already hold the old one would stop matching bindings
        /// made for the new one. The reverse would also hold.
        /// </summary>
        public static RoutedUICommand NewFileCommand { get; private set; }
        public static RoutedUICommand OpenFileCommand { get; private set; }
        public static RoutedUICommand SaveFileCommand { get; private set; }
        public static RoutedUICommand SaveAsFileCommand { get; private set; }
        public static RoutedUICommand ImportFileCommand { get; private set; }
        public static RoutedUICommand ExportFileCommand { get; private set; }
        public static RoutedUICommand CloseFileCommand { get; private set; }

        /// <summary>
        /// These are separate objects from the file commands above. A binding for SaveFileCommand
        /// therefore does not handle SaveQuickAccessCommand. Each needs its own binding, though
        /// both bindings may point at one handler.
        /// </summary>
        public static RoutedUICommand SaveQuickAccessCommand { get; private set; }
        public static RoutedUICommand UndoQuickAccessCommand { get; private set; }
        public static RoutedUICommand RedoQuickAccessCommand { get; private set; }

        /// <summary>
        /// If no element on the route has a CommandBinding for a command, its CanExecute reports
        /// false. A button or menu item using that command is then shown disabled. Any command here
        /// needs a binding above the controls that use it.
        /// </summary>
        public static RoutedUICommand ExitApplicationCommand { get; private set; }
        public static RoutedUICommand ShowApplicationOptionsCommand { get; private set; }


        /// <summary>
        /// Hours zoom in and out are two commands, not one command with a parameter. A handler
        /// tells them apart by which command arrived, although a control may still pass a
        /// CommandParameter.
        /// </summary>
        public static RoutedUICommand ViewHoursZoomInCommand { get; private set; }
        public static RoutedUICommand ViewHoursZoomOutCommand { get; private set; }
        public static RoutedUICommand ViewTabResizeHoursPreviewCommand { get; private set; }
        public static RoutedUICommand ViewTabShowValidationVehicleDutiesCommand { get; private set; }
        public static RoutedUICommand ViewTabShowValidationDriverDutiesCommand { get; private set; }

        /// <summary>
        /// The three line-style commands are independent objects, and nothing in this class makes
        /// them mutually exclusive. Any one-of-three selection must be kept by the handlers or the
        /// controls bound to them.
        /// </summary>
        public static RoutedUICommand ViewTab_Trips_LineStyleHighlightCommand { get; private set; }
        public static RoutedUICommand ViewTab_Trips_StraightLineStyleCommand { get; private set; }
        public static RoutedUICommand ViewTab_Trips_SegmentedLineStyleCommand { get; private set; }

        /// <summary>
        /// As with the style commands, the four colour commands share no state. Which colour mode
        /// is current is not stored on the command objects, so handlers must track it.
        /// </summary>
        public static RoutedUICommand ViewTab_Trips_LineColorHighlightCommand { get; private set; }
        public static RoutedUICommand ViewTab_Trips_LineColorDriverDutyCommand { get; private set; }
        public static RoutedUICommand ViewTab_Trips_LineColorVehicleDutyCommand { get; private set; }
        public static RoutedUICommand ViewTab_Trips_LineColorLineCommand { get; private set; }

        /// <summary>
        /// These are kept distinct from the hours zoom commands above, so a binding for one pair is
        /// never reached by invoking the other. Auto sort and sort are likewise separate instances.
        /// </summary>
        public static RoutedUICommand ViewTripsLevelsZoomInCommand { get; private set; }
        public static RoutedUICommand ViewTripsLevelsZoomOutCommand { get; private set; }
        public static RoutedUICommand ViewTripsLevelsAutoSortCommand { get; private set; }
        public static RoutedUICommand ViewTripsLevelsSortCommand { get; private set; }

        public static RoutedUICommand ViewTab_Trips_CbxShowHideTripsInformationPointsCommand { get; private set; }
        public static RoutedUICommand ViewTab_Trips_CbxShowHideTripsHoursLinesCommand { get; private set; }
        public static RoutedUICommand ViewTab_Trips_CbxShowHideTripsLevelsLinesCommand { get; private set; }

        public static RoutedUICommand ViewTab_Trips_SplitFilterTripsByLineCommand { get; private set; }
        public static RoutedUICommand ViewTab_Trips_SplitFilterTripsByVehicleDutyCommand { get; private set; }
        public static RoutedUICommand ViewTab_Trips_SplitFilterTripsByDriverDutyCommand { get; private set; }

        /// <summary>
        /// The per-view fit commands and the two general fit commands are all distinct instances.
        /// Invoking a general one runs only its own handler, which would have to call the per-view
        /// behaviour itself if both are wanted.
        /// </summary>
        public static RoutedUICommand ViewTripsFitHeightCommand { get; private set; }
        public static RoutedUICommand ViewTripsFitBestCommand { get; private set; }
        public static RoutedUICommand ViewDriverDutiesFitHeightCommand { get; private set; }
        public static RoutedUICommand ViewDriverDutiesFitBestCommand { get; private set; }
        public static RoutedUICommand ViewVehicleDutiesFitHeightCommand { get; private set; }
        public static RoutedUICommand ViewVehicleDutiesFitBestCommand { get; private set; }
        public static RoutedUICommand ViewFitWidthCommand { get; private set; }
        public static RoutedUICommand ViewFitBestCommand { get; private set; }

        /// <summary>
        /// The vehicle-duty and driver-duty blocks hold matching sets of commands. Their
        /// declaration order differs slightly, which has no effect because routing matches each
        /// command by object reference, not by position or name.
        /// </summary>
        public static RoutedUICommand ViewVehicleDutiesLevelsZoomInCommand { get; private set; }
        public static RoutedUICommand ViewVehicleDutiesLevelsZoomOutCommand { get; private set; }
        public static RoutedUICommand ViewTab_VehicleDuties_CbxShowHideHoursLinesCommand { get; private set; }
        public static RoutedUICommand ViewTab_VehicleDuties_CbxShowHideWorkBlockEdgesCommand { get; private set; }
        public static RoutedUICommand ViewVehicleDutiesLevelsSortCommand { get; private set; }

        public static RoutedUICommand ViewDriverDutiesLevelsZoomInCommand { get; private set; }
        public static RoutedUICommand ViewDriverDutiesLevelsZoomOutCommand { get; private set; }
        public static RoutedUICommand ViewTab_DriverDuties_CbxShowHideHoursLinesCommand { get; private set; }
        public static RoutedUICommand ViewDriverDutiesLevelsSortCommand { get; private set; }
        public static RoutedUICommand ViewTab_DriverDuties_CbxShowHideWorkBlockEdgesCommand { get; private set; }


        /// <summary>
        /// Each command that opens an editing area is its own instance, so one window or view can
        /// bind some of them and leave others unbound. The unbound ones are then shown disabled
        /// there.
        /// </summary>
        public static RoutedUICommand NetworkMapCommand { get; private set; }
        public static RoutedUICommand NetworkNodesCommand { get; private set; }
        public static RoutedUICommand NetworkNodesCrewTravelTimesCommand { get; private set; }
        public static RoutedUICommand NetworkPathsCommand { get; private set; }
        public static RoutedUICommand NetworkLinesCommand { get; private set; }
        public static RoutedUICommand NetworkVehicleTypesCommand { get; private set; }

        public static RoutedUICommand ScheduleTripsCommand { get; private set; }
        public static RoutedUICommand ScheduleVehicleDutyCommand { get; private set; }
        public static RoutedUICommand ScheduleDriverDutyCommand { get; private set; }
        public static RoutedUICommand ScheduleDriverDutyTypeCommand { get; private set; }
        public static RoutedUICommand GeneralDynamicParametersCommand { get; private set; }
        public static RoutedUICommand GeneralGlobalParametersCommand { get; private set; }
        public static RoutedUICommand GeneralParametersMetricsCommand { get; private set; }


        public static RoutedUICommand InsertNewTripCommand { get; private set; }
        public static RoutedUICommand InsertNewEmptyTripCommand { get; private set; }
        public static RoutedUICommand InsertNewInformationPointsCommand { get; private set; }
        public static RoutedUICommand InsertNewWorkBlockVehicleDutyCommand { get; private set; }
        public static RoutedUICommand InsertNewWorkBlockDriverDutyCommand { get; private set; }
        public static RoutedUICommand ActionsGenerateCrewTravelTimesCommand { get; private set; }
        public static RoutedUICommand ActionsBreakWorkBlocksCommand { get; private set; }


        /// <summary>
        /// Each filter command has a separate All variant. Handling the single-item form does not
        /// handle the All form, so each needs its own binding.
        /// </summary>
        public static RoutedUICommand LineFilterCommand { get; private set; }
        public static RoutedUICommand LineFilterAllCommand { get; private set; }
        public static RoutedUICommand VehicleDutyFilterCommand { get; private set; }
        public static RoutedUICommand VehicleDutyFilterAllCommand { get; private set; }

        public static RoutedUICommand AlgorithmGenerateCommand { get; private set; }
        public static RoutedUICommand AlgorithmRemoveCommand { get; private set; }
        public static RoutedUICommand AlgorithmConfigCommand { get; private set; }

        /// <summary>
        /// The runtime runs this constructor exactly once, on one thread, before the first access
        /// to any property. After that, every getter returns the instance created here. Every
        /// property declared above is assigned once below. A property added above but not assigned
        /// here would stay null, and a control given that null has no command at all.
        /// </summary>
        static GLCommands()
        {
            // The arguments are the display text, the name and the owner type, and in most entries
            // the text and the name get the same string. A menu item with no header of its own
            // shows the text. No input gestures are passed, so a keyboard shortcut must come from
            // an InputBinding or be added to the command's InputGestures.
            NewFileCommand = new RoutedUICommand("NewFileCommand", "NewFileCommand", typeof(GLCommands));
            OpenFileCommand = new RoutedUICommand("OpenFileCommand", "OpenFileCommand", typeof(GLCommands));
            SaveFileCommand = new RoutedUICommand("SaveFileCommand", "SaveFileCommand", typeof(GLCommands));
            SaveAsFileCommand = new RoutedUICommand("SaveAsFileCommand", "SaveAsFileCommand", typeof(GLCommands));
            ImportFileCommand = new RoutedUICommand("ImportFileCommand", "ImportFileCommand", typeof(GLCommands));
            ExportFileCommand = new RoutedUICommand("ExportFileCommand", "ExportFileCommand", typeof(GLCommands));
            CloseFileCommand = new RoutedUICommand("CloseFileCommand", "CloseFileCommand", typeof(GLCommands));

            // These three reuse the same construction pattern. Their handlers decide whether they
            // repeat the file save or an undo history, since the command objects themselves do
            // nothing.
            SaveQuickAccessCommand = new RoutedUICommand("SaveQuickAccessCommand", "SaveQuickAccessCommand", typeof(GLCommands));
            UndoQuickAccessCommand = new RoutedUICommand("UndoQuickAccessCommand", "UndoQuickAccessCommand", typeof(GLCommands));
            RedoQuickAccessCommand = new RoutedUICommand("RedoQuickAccessCommand", "RedoQuickAccessCommand", typeof(GLCommands));

            ExitApplicationCommand = new RoutedUICommand("ExitApplicationCommand", "ExitApplicationCommand", typeof(GLCommands));
            ShowApplicationOptionsCommand = new RoutedUICommand("ShowApplicationOptionsCommand", "ShowApplicationOptionsCommand", typeof(GLCommands));

            ViewHoursZoomInCommand = new RoutedUICommand("ViewHoursZoomInCommand", "ViewHoursZoomInCommand", typeof(GLCommands));
            ViewHoursZoomOutCommand = new RoutedUICommand("ViewHoursZoomOutCommand", "ViewHoursZoomOutCommand", typeof(GLCommands));
            // From here the name strings drop the Command suffix that the property names carry.
            // Code reading Name or Text sees ViewTabResizeHoursPreview and similar, not the
            // property name. Routing is unaffected.
            ViewTabResizeHoursPreviewCommand = new RoutedUICommand("ViewTabResizeHoursPreview", "ViewTabResizeHoursPreview", typeof(GLCommands));
            ViewTabShowValidationVehicleDutiesCommand = new RoutedUICommand("ViewTabShowValidationVehicleDuties", "ViewTabShowValidationVehicleDuties", typeof(GLCommands));
            ViewTabShowValidationDriverDutiesCommand = new RoutedUICommand("ViewTabShowValidationDriverDuties", "ViewTabShowValidationDriverDuties", typeof(GLCommands));

            ViewTab_Trips_LineStyleHighlightCommand = new RoutedUICommand("ViewTab_Trips_LineStyleHighlightCommand", "ViewTab_Trips_LineStyleHighlightCommand", typeof(GLCommands));
            ViewTab_Trips_StraightLineStyleCommand = new RoutedUICommand("ViewTab_Trips_StraightLineStyleCommand", "ViewTab_Trips_StraightLineStyleCommand", typeof(GLCommands));
            ViewTab_Trips_SegmentedLineStyleCommand = new RoutedUICommand("ViewTab_Trips_SegmentedLineStyleCommand", "ViewTab_Trips_SegmentedLineStyleCommand", typeof(GLCommands));
            ViewTab_Trips_LineColorHighlightCommand = new RoutedUICommand("ViewTab_Trips_LineColorHighlightCommand", "ViewTab_Trips_LineColorHighlightCommand", typeof(GLCommands));
            ViewTab_Trips_LineColorDriverDutyCommand = new RoutedUICommand("ViewTab_Trips_LineColorDriverDutyCommand", "ViewTab_Trips_LineColorDriverDutyCommand", typeof(GLCommands));
            ViewTab_Trips_LineColorVehicleDutyCommand = new RoutedUICommand("ViewTab_Trips_LineColorVehicleDutyCommand", "ViewTab_Trips_LineColorVehicleDutyCommand", typeof(GLCommands));
            ViewTab_Trips_LineColorLineCommand = new RoutedUICommand("ViewTab_Trips_LineColorLineCommand", "ViewTab_Trips_LineColorLineCommand", typeof(GLCommands));

            ViewTripsLevelsZoomInCommand = new RoutedUICommand("ViewTripsLevelsZoomInCommand", "ViewTripsLevelsZoomInCommand", typeof(GLCommands));
            ViewTripsLevelsZoomOutCommand = new RoutedUICommand("ViewTripsLevelsZoomOutCommand", "ViewTripsLevelsZoomOutCommand", typeof(GLCommands));
            ViewTripsLevelsAutoSortCommand = new RoutedUICommand("ViewTripsLevelsAutoSortCommand", "ViewTripsLevelsAutoSortCommandx", typeof(GLCommands));
            ViewTripsLevelsSortCommand = new RoutedUICommand("ViewTripsLevelsSortCommand", "ViewTripsLevelsSortCommand", typeof(GLCommands));

            // These names also omit the Command suffix. The text shown by a menu item that takes
            // its header from one of these commands would read the same way.
            ViewTab_Trips_CbxShowHideTripsInformationPointsCommand = new RoutedUICommand("ViewTab_Trips_CbxShowHideTripsInformationPoints", "ViewTab_Trips_CbxShowHideTripsInformationPoints", typeof(GLCommands));
            ViewTab_Trips_CbxShowHideTripsHoursLinesCommand = new RoutedUICommand("ViewTab_Trips_CbxShowHideTripsHoursLines", "ViewTab_Trips_CbxShowHideTripsHoursLines", typeof(GLCommands));
            ViewTab_Trips_CbxShowHideTripsLevelsLinesCommand = new RoutedUICommand("ViewTab_Trips_CbxShowHideTripsLevelsLines", "ViewTab_Trips_CbxShowHideTripsLevelsLines", typeof(GLCommands));

            ViewTab_Trips_SplitFilterTripsByLineCommand = new RoutedUICommand("ViewTab_Trips_SplitFilterTripsByLine", "ViewTab_Trips_SplitFilterTripsByLine", typeof(GLCommands));
            ViewTab_Trips_SplitFilterTripsByVehicleDutyCommand = new RoutedUICommand("ViewTab_Trips_SplitFilterTripsByVehicleDuty", "ViewTab_Trips_SplitFilterTripsByVehicleDuty", typeof(GLCommands));
            ViewTab_Trips_SplitFilterTripsByDriverDutyCommand = new RoutedUICommand("ViewTab_Trips_SplitFilterTripsByDriverDuty", "ViewTab_Trips_SplitFilterTripsByDriverDuty", typeof(GLCommands));


            ViewTripsFitHeightCommand = new RoutedUICommand("ViewTripsFitHeightCommand", "ViewTripsFitHeightCommand", typeof(GLCommands));
            ViewTripsFitBestCommand = new RoutedUICommand("ViewTripsFitBestCommand", "ViewTripsFitBestCommand", typeof(GLCommands));
            ViewDriverDutiesFitHeightCommand = new RoutedUICommand("ViewDriverDutiesFitHeightCommand", "ViewDriverDutiesFitHeightCommand", typeof(GLCommands));
            ViewDriverDutiesFitBestCommand = new RoutedUICommand("ViewDriverDutiesFitBestCommand", "ViewDriverDutiesFitBestCommand", typeof(GLCommands));
            ViewVehicleDutiesFitHeightCommand = new RoutedUICommand("ViewVehicleDutiesFitHeightCommand", "ViewVehicleDutiesFitHeightCommand", typeof(GLCommands));
            ViewVehicleDutiesFitBestCommand = new RoutedUICommand("ViewVehicleDutiesFitBestCommand", "ViewVehicleDutiesFitBestCommand", typeof(GLCommands));

            ViewFitWidthCommand = new RoutedUICommand("ViewFitWidthCommand", "ViewFitWidthCommand", typeof(GLCommands));
            ViewFitBestCommand = new RoutedUICommand("ViewFitBestCommand", "ViewFitBestCommand", typeof(GLCommands));


            ViewVehicleDutiesLevelsZoomInCommand = new RoutedUICommand("ViewVehicleDutiesLevelsZoomInCommand", "ViewVehicleDutiesLevelsZoomInCommand", typeof(GLCommands));
            ViewVehicleDutiesLevelsZoomOutCommand = new RoutedUICommand("ViewVehicleDutiesLevelsZoomOutCommand", "ViewVehicleDutiesLevelsZoomOutCommand", typeof(GLCommands));
            // This name omits the suffix while the next one keeps it. Name need not match the
            // property for routing, which goes by instance, but any lookup by name must use the
            // exact string given here.
            ViewTab_VehicleDuties_CbxShowHideHoursLinesCommand = new RoutedUICommand("ViewTab_VehicleDuties_CbxShowHideHoursLines", "ViewTab_VehicleDuties_CbxShowHideHoursLines", typeof(GLCommands));
            ViewTab_VehicleDuties_CbxShowHideWorkBlockEdgesCommand = new RoutedUICommand("ViewTab_VehicleDuties_CbxShowHideWorkBlockEdgesCommand", "ViewTab_VehicleDuties_CbxShowHideWorkBlockEdgesCommand", typeof(GLCommands));
            ViewVehicleDutiesLevelsSortCommand = new RoutedUICommand("ViewVehicleDutiesLevelsSortCommand", "ViewVehicleDutiesLevelsSortCommand", typeof(GLCommands));

            ViewDriverDutiesLevelsZoomInCommand = new RoutedUICommand("ViewDriverDutiesLevelsZoomInCommand", "ViewDriverDutiesLevelsZoomInCommand", typeof(GLCommands));
            ViewDriverDutiesLevelsZoomOutCommand = new RoutedUICommand("ViewDriverDutiesLevelsZoomOutCommand", "ViewDriverDutiesLevelsZoomOutCommand", typeof(GLCommands));
            ViewTab_DriverDuties_CbxShowHideHoursLinesCommand = new RoutedUICommand("ViewTab_DriverDuties_CbxShowHideHoursLines", "ViewTab_DriverDuties_CbxShowHideHoursLines", typeof(GLCommands));
            ViewTab_DriverDuties_CbxShowHideWorkBlockEdgesCommand = new RoutedUICommand("ViewTab_DriverDuties_CbxShowHideWorkBlockEdgesCommand", "ViewTab_DriverDuties_CbxShowHideWorkBlockEdgesCommand", typeof(GLCommands));
            ViewDriverDutiesLevelsSortCommand = new RoutedUICommand("ViewDriverDutiesLevelsSortCommand", "ViewDriverDutiesLevelsSortCommand", typeof(GLCommands));


            // Plain constructions follow to the end of the constructor. Each creates a fresh
            // instance whose name and text match its property name, except for the final two.
            NetworkMapCommand = new RoutedUICommand("NetworkMapCommand", "NetworkMapCommand", typeof(GLCommands));
            NetworkNodesCommand = new RoutedUICommand("NetworkNodesCommand", "NetworkNodesCommand", typeof(GLCommands));
            NetworkNodesCrewTravelTimesCommand = new RoutedUICommand("NetworkNodesCrewTravelTimesCommand", "NetworkNodesCrewTravelTimesCommand", typeof(GLCommands));
            NetworkPathsCommand = new RoutedUICommand("NetworkPathsCommand", "NetworkPathsCommand", typeof(GLCommands));
            NetworkLinesCommand = new RoutedUICommand("NetworkLinesCommand", "NetworkLinesCommand", typeof(GLCommands));
            NetworkVehicleTypesCommand = new RoutedUICommand("NetworkVehicleTypesCommand", "NetworkVehicleTypesCommand", typeof(GLCommands));

            ScheduleTripsCommand = new RoutedUICommand("ScheduleTripsCommand", "ScheduleTripsCommand", typeof(GLCommands));
            ScheduleVehicleDutyCommand = new RoutedUICommand("ScheduleVehicleDutyCommand", "ScheduleVehicleDutyCommand", typeof(GLCommands));
            ScheduleDriverDutyCommand = new RoutedUICommand("ScheduleDriverDutyCommand", "ScheduleDriverDutyCommand", typeof(GLCommands));
            ScheduleDriverDutyTypeCommand = new RoutedUICommand("ScheduleDriverDutyTypeCommand", "ScheduleDriverDutyTypeCommand", typeof(GLCommands));

            GeneralDynamicParametersCommand = new RoutedUICommand("GeneralDynamicParametersCommand", "GeneralDynamicParametersCommand", typeof(GLCommands));
            GeneralGlobalParametersCommand = new RoutedUICommand("GeneralGlobalParametersCommand", "GeneralGlobalParametersCommand", typeof(GLCommands));
            GeneralParametersMetricsCommand = new RoutedUICommand("GeneralParametersMetricsCommand", "GeneralParametersMetricsCommand", typeof(GLCommands));


            InsertNewTripCommand = new RoutedUICommand("InsertNewTripCommand", "InsertNewTripCommand", typeof(GLCommands));
            InsertNewEmptyTripCommand = new RoutedUICommand("InsertNewEmptyTripCommand", "InsertNewEmptyTripCommand", typeof(GLCommands));
            InsertNewInformationPointsCommand = new RoutedUICommand("InsertNewInformationPointsCommand", "InsertNewInformationPointsCommand", typeof(GLCommands));
            InsertNewWorkBlockVehicleDutyCommand = new RoutedUICommand("InsertNewWorkBlockVehicleDutyCommand", "InsertNewWorkBlockVehicleDutyCommand", typeof(GLCommands));
            InsertNewWorkBlockDriverDutyCommand = new RoutedUICommand("InsertNewWorkBlockDriverDutyCommand", "InsertNewWorkBlockDriverDutyCommand", typeof(GLCommands));
            ActionsGenerateCrewTravelTimesCommand = new RoutedUICommand("ActionsGenerateCrewTravelTimesCommand", "ActionsGenerateCrewTravelTimesCommand", typeof(GLCommands));
            ActionsBreakWorkBlocksCommand = new RoutedUICommand("ActionsBreakWorkBlocksCommand", "ActionsBreakWorkBlocksCommand", typeof(GLCommands));

            LineFilterCommand = new RoutedUICommand("LineFilterCommand", "LineFilterCommand", typeof(GLCommands));
            LineFilterAllCommand = new RoutedUICommand("LineFilterAllCommand", "LineFilterAllCommand", typeof(GLCommands));
            VehicleDutyFilterCommand = new RoutedUICommand("VehicleDutyFilterCommand", "VehicleDutyFilterCommand", typeof(GLCommands));
            VehicleDutyFilterAllCommand = new RoutedUICommand("VehicleDutyFilterAllCommand", "VehicleDutyFilterAllCommand", typeof(GLCommands));

            AlgorithmGenerateCommand = new RoutedUICommand("AlgorithmGenerateCommand", "AlgorithmGenerateCommand", typeof(GLCommands));
            // The remove and configure commands get the name and text MenuItemRemoveCommand and
            // MenuItemConfigCommand rather than their property names. Anything reading Name or
            // Text on them sees those strings.
            AlgorithmRemoveCommand = new RoutedUICommand("MenuItemRemoveCommand", "MenuItemRemoveCommand", typeof(GLCommands));
            AlgorithmConfigCommand = new RoutedUICommand("MenuItemConfigCommand", "MenuItemConfigCommand", typeof(GLCommands));
        }
    }
}
