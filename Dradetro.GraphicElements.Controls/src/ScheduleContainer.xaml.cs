/*
 * Hosts three stacked schedule panels (trips, vehicle duties and driver duties) and makes them act
 * as one. The constructor subscribes to the panels' events, and many handlers just re-raise them
 * as this class's own events for the hosting code. Scroll offsets, first-column widths, per-hour
 * widths and hours zoom are copied from whichever panel changed to the other two. Drag and drop
 * between panels runs through shared private fields: UpdateDutyDragImage picks a drag cursor from
 * the current selection, the duty canvases' mouse-move handlers collect dragged trip or work-block
 * ids and a time range for a dashed drop rectangle, and the left-button-up handlers raise add or
 * move events for the duty under the pointer before ClearTemporaryCanvasElements resets that
 * state. Row heights follow which panels are shown, and GetFirstAndLastTimeAndHours turns the
 * shown trips' and work blocks' times into an hour range.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Dradetro.GraphicElements.Controls.Duties;
using Dradetro.GraphicElements.Controls.Trips.Model;
using Dradetro.GraphicElements.Controls.Duties.Levels;
using Dradetro.GraphicElements.Controls.Duties.Model;
using Dradetro.GraphicElements.Controls.Duties.WorkBlocks;
using Dradetro.GraphicElements.Controls.Trips;
using Dradetro.WPF.UI.Controls;
using WorkBlock = Dradetro.GraphicElements.Controls.Duties.Model.WorkBlock;

namespace Dradetro.GraphicElements.Controls
{
    /// <summary>
    /// Interaction logic for ScheduleContainer.xaml
    /// </summary>
    public partial class ScheduleContainer
    {
        #region Variables

        public const double LevelDefaultHeight = 30d; 

        private const double ExpandersMinimum = 27;

        /// <summary>
        /// Id of the work block the pointer entered while the left button was held, written by
        /// DutyWorkBlockMouseEnter. -1 means none, and that handler sets it back to -1 before it
        /// returns.
        /// </summary>
        private int _workBlockOverId = -1;
        /// <summary>
        /// Id of the vehicle duty under the dashed drop rectangle, written through the out argument
        /// of ShowDashedRectangle during a drag. A value above -1 is what makes
        /// VehicleDutyScheduleControlMouseLeftButtonUp raise drop events. It is reset to -1 when a
        /// move ends the drag branch without a level drag, and by a full cleanup.
        /// </summary>
        private int _vehicleDutyOverId = -1;
        /// <summary>
        /// Driver panel counterpart of _vehicleDutyOverId, written by the driver canvas mouse-move
        /// handler and read by DriverDutyScheduleControlMouseLeftButtonUp.
        /// </summary>
        private int _driverDutyOverId = -1;
        /// <summary>
        /// Duty id of the duty level row being dragged, taken from the DutyLevelControl that
        /// received the left-button press. -1 means no level drag. It is cleared both by
        /// DutyWorkBlockMouseEnter and by ClearTemporaryCanvasElements(true, …).
        /// </summary>
        private int _draggedLevelDutyId = -1;
        /// <summary>
        /// Trip ids collected from the trips selection on each drag move over a duty canvas,
        /// without duplicates. ClearTemporaryCanvasElements assigns a new list rather than emptying
        /// this one, so a list already passed to OnDutyAddTripDelegate is not changed by that
        /// cleanup.
        /// </summary>
        private List<int> _draggedTripsIds = new List<int>();  
        /// <summary>
        /// Work block ids of a work-block drag, filled by the two rectangle-range methods. In the
        /// vehicle range method it also holds driver work blocks reached through shared trips, not
        /// only the selected blocks. Like the trips list, it is replaced by a new list on cleanup.
        /// </summary>
        private List<int> _draggedWorkBlocksIds = new List<int>(); 

        /// <summary>
        /// Earliest start and latest end, in seconds, of the work blocks dragged into the vehicle
        /// duty panel, used for the dashed rectangle there. int.MaxValue and -1 mean "not
        /// computed". The mouse-move handler recomputes only while a sentinel is present, so the
        /// range is found once per drag. It is kept until ClearTemporaryCanvasElements restores the
        /// sentinels.
        /// </summary>
        private int _moveWorkBlockToVehicleDutyStartTime = int.MaxValue;
        /// <summary>
        /// Driver panel counterparts of the range above, with the same sentinels, filled by
        /// GetDriverDutyRectangleStartEnd.
        /// </summary>
        private int _moveWorkBlockToDriverDutyStartTime = int.MaxValue;
        private int _moveWorkBlockToVehicleDutyEndTime = -1;
        private int _moveWorkBlockToDriverDutyEndTime = -1;

        /// <summary>
        /// Drag cursors read from TextBlock resources by UpdateDutyDragImage. A non-null cursor is
        /// what lets the canvas mouse-move handlers treat pointer movement as a drag.
        /// ClearTemporaryCanvasElements sets both back to null.
        /// </summary>
        private Cursor _addTripsCursor;
        private Cursor _addWorkBlocksCursor;

        /// <summary>
        /// Canvases of the two duty panels, captured in the constructor. Drag distance and the
        /// vertical position passed to ShowDashedRectangle are measured in their coordinates.
        /// </summary>
        private Canvas vehicleDutyScheduleControlCanvasArea;
        private Canvas driverDutyScheduleControlCanvasArea;
        /// <summary>
        /// Backing values for the three row heights. The height properties refresh them from the
        /// grid row definitions on every read, so they follow the grid and never lead it.
        /// </summary>
        private double _tripsControlHeight;
        private double _vehicleDutyControlHeight;
        private double _driverDutyControlHeight;
        private const double SpaceBetweenControls = 2;
        public DateTime _start;
        /// <summary>
        /// Set when a work block in the vehicle or driver panel is edited or double-clicked. The
        /// next drag move over that panel with that panel last selected consumes the flag and
        /// clears the temporary elements instead of starting a work-block drag.
        /// </summary>
        private bool _isVehicleDutyWorkBlockControlMouseDoubleClick;
        private bool _isDriverDutyWorkBlockControlMouseDoubleClick;
        /// <summary>
        /// Set by a right-button click on a work block in that panel. While it is set, a drag move
        /// records the pointer position, and the flag is cleared only once the pointer is seen
        /// somewhere else. The click therefore does not turn into a work-block move straight away.
        /// </summary>
        private bool _isVehicleDutyWorkBlockControlMouseRightButtonClick;
        private bool _isDriverDutyWorkBlockControlMouseRightButtonClick;
        /// <summary>
        /// Pointer position, relative to this container, stored on the first drag move after a
        /// right-button click on a work block. Null means nothing is recorded. It is reset whenever
        /// a move ends up outside the drag branch and by every cleanup.
        /// </summary>
        private Point? _lastRightMouseButtonClickPosition;

        /// <summary>
        /// Set by a double click on a duty level. The following left-button-down on a level only
        /// clears the flag, so the presses of a double click do not start a level drag.
        /// </summary>
        private bool _isVehicleDutyLevelControlMouseDoubleClick;
        private bool _isDriverDutyLevelControlMouseDoubleClick;
        /// <summary>
        /// True while work blocks are dragged over the same panel they were selected in. The drop
        /// then raises a move event instead of an add event. Each drag move starts by setting it
        /// false, and DutyWorkBlockMouseEnter also clears it.
        /// </summary>
        private bool _moveWorkBlock;
        /// <summary>
        /// Count of upcoming size-change notifications that ScheduleControl_SizeChanged swallows
        /// instead of raising OnScheduleControlSizeChanged. SetHeight sets it to 3 whenever at
        /// least one panel is shown.
        /// </summary>
        private int _resizeCount;
        #endregion

        /// <summary>
        /// Sets the three row heights before any handler is attached, then subscribes to the
        /// panels' events. Both duty panels share DutyWorkBlockMouseEnter,
        /// DutyWorkBlockMouseRightButtonClick and WorkBlockSelected, and these receive the panel
        /// type or raise one shared event. All three panels share GridHoursLevelsSizeChanged. The
        /// trips selection event is taken from both the visual layer and its inner schedule
        /// control, and node edit and node double click go to the same handler.
        /// </summary>
        public ScheduleContainer()
        {
            InitializeComponent();

            // Pixel heights for the driver, vehicle and trips rows. The property setters write
            // them straight into the grid's row definitions.
            DriverDutyControlHeight = 200d;
            VehicleDutyControlHeight = 200d;
            TripsControlHeight = 350d;

            tripsScheduleControl.MouseEnter += TripsScheduleControl_MouseEnter;
            tripsScheduleControl.scheduleControl.OnColumn0DragCompletedDelegate += TripsScheduleControlColumn0DragCompletedDelegate;
            tripsScheduleControl.scheduleControl.OnElementSelected += TripsScheduleControlElementSelectedDelegate;
            tripsScheduleControl.OnElementSelected += TripsScheduleControlElementSelectedDelegate;
            tripsScheduleControl.OnDeselectAll += TripsScheduleControlElementDeselectAllDelegate;
            tripsScheduleControl.OnPassingTimeDragCompleted += PassingTimeDragCompleted;
            tripsScheduleControl.OnPassingTimeDragDelta += PassingTimeDragDelta;
            tripsScheduleControl.OnNormalTripCreated += NormalTripCreated;
            tripsScheduleControl.OnEmptyTripCreated += EmptyTripCreated;
            tripsScheduleControl.OnTripDragCompletedDelegate += TripDragCompleted;
            tripsScheduleControl.OnTripsDragCompletedDelegate += TripsDragCompleted;
            tripsScheduleControl.OnTripEditDelegate += TripEditClick;
            tripsScheduleControl.OnTripCutDelegate += TripCutClick;
            tripsScheduleControl.OnTripCopyDelegate += TripCopyClick;
            tripsScheduleControl.OnTripPasteDelegate += TripPasteClick;
            tripsScheduleControl.OnTripsListDelegate += tripsListClick_Click;
            tripsScheduleControl.OnTripDeleteDelegate += TripDeleteClick;
            tripsScheduleControl.OnCreatePeriodicTripsDelegate += CreatePeriodicTripsClick;
            tripsScheduleControl.OnSelectTripsDelegate += SelectTripsClick;
            tripsScheduleControl.scheduleControl.OnGridHoursLevelsSizeChangedEventDelegate += GridHoursLevelsSizeChanged;
            vehicleDutyScheduleControl.dutyControl.scheduleControl.OnGridHoursLevelsSizeChangedEventDelegate += GridHoursLevelsSizeChanged;
            driverDutyScheduleControl.dutyControl.scheduleControl.OnGridHoursLevelsSizeChangedEventDelegate += GridHoursLevelsSizeChanged;
            tripsScheduleControl.OnTripDoubleClick += TripDoubleClick;
            tripsScheduleControl.OnInformationPointCreateDelegate += InformationPointCreate;
            tripsScheduleControl.OnInformationPointDoubleClickDelegate += InformationPointDoubleClick;
            tripsScheduleControl.OnInformationPointDragCompletedDelegate += InformationPointDragCompleted;
            tripsScheduleControl.OnInformationPointDeleteDelegate += InformationPointDeleteClick;
            tripsScheduleControl.OnNodeNameDoubleClickDelegate += NodeNameDoubleClick;
            tripsScheduleControl.OnNodeNameHideDelegate += NodeNameHideClick;
            tripsScheduleControl.OnNodeNameShowHiddenDelegate += NodeNameShowHiddenClick;
            tripsScheduleControl.OnNodeNameDeleteDelegate += NodeNameDeleteClick;
            tripsScheduleControl.OnNodeNameEditDelegate += NodeNameDoubleClick;
            tripsScheduleControl.OnNodeNameMovedDelegate += NodeNameMovedEvent;
            tripsScheduleControl.scheduleControl.OnScrollViewerHoursChangedEventDelegate += TripsScheduleScrollViewerHoursChanged;
            tripsScheduleControl.scheduleControl.OnGridHoursSplittersDragCompletedEventDelegate += TripsScheduleControlGridHoursSplittersDragCompleted;
            tripsScheduleControl.scheduleControl.OnAddLevelDelegate += TripsLevelAdd;

            vehicleDutyScheduleControl.MouseEnter += VehicleDutyScheduleControl_MouseEnter;
            vehicleDutyScheduleControlCanvasArea = vehicleDutyScheduleControl.dutyControl.scheduleControl.CanvasArea;
            vehicleDutyScheduleControl.dutyControl.scheduleControl.OnColumn0DragCompletedDelegate += VehicleDutyScheduleControlColumn0DragCompletedDelegate;
            vehicleDutyScheduleControl.dutyControl.OnElementSelected += VehicleDutyScheduleControlElementSelectedDelegate;
            vehicleDutyScheduleControl.dutyControl.scheduleControl.OnScrollViewerHoursChangedEventDelegate += VehicleDutyScheduleControlScrollViewerHoursChanged;
            vehicleDutyScheduleControl.dutyControl.scheduleControl.OnGridHoursSplittersDragCompletedEventDelegate += VehicleDutyScheduleControlGridHoursSplittersDragCompleted;
            vehicleDutyScheduleControl.dutyControl.scheduleControl.MouseLeftButtonUp += VehicleDutyScheduleControlMouseLeftButtonUp;
            vehicleDutyScheduleControl.dutyControl.scheduleControl.MouseEnter += VehicleDutyScheduleControlMouseEnter;
            vehicleDutyScheduleControl.dutyControl.scheduleControl.MouseLeave += VehicleDutyScheduleControlMouseLeave;
            vehicleDutyScheduleControl.dutyControl.scheduleControl.MouseMove += VehicleDutyScheduleControlCanvasMouseMove;
            vehicleDutyScheduleControl.OnWorkBlockSelectedEventDelegate += WorkBlockSelected;
            vehicleDutyScheduleControl.dutyControl.OnWorkBlockDutySelectedDelegate += VehicleWorkBlockDutySelected;
            vehicleDutyScheduleControl.dutyControl.OnWorkBlockSelectedDelegate += WorkBlockSelected;
            vehicleDutyScheduleControl.dutyControl.OnResizeWorkBlockCompletedEventDelegate += VehicleDutyWorkBlockResizeCompleted;
            vehicleDutyScheduleControl.OnWorkBlockControlDeleteEventDelegate += VehicleDutyWorkBlockDelete;
            vehicleDutyScheduleControl.dutyControl.OnWorkBlocksJoinDelegate += VehicleDutyWorkBlocksJoin;
            vehicleDutyScheduleControl.dutyControl.OnWorkBlockBreakDelegate += VehicleDutyWorkBlockBreak;
            vehicleDutyScheduleControl.OnWorkBlockControlDeleteTripEventDelegate += VehicleDutyWorkBlockDeleteTripEventDelegate;
            vehicleDutyScheduleControl.OnWorkBlockControlViewTripEventDelegate += VehicleDutyWorkBlockViewTripEventDelegate;
            vehicleDutyScheduleControl.OnWorkBlockControlEditTripEventDelegate += VehicleDutyWorkBlockEditTripEventDelegate;
            vehicleDutyScheduleControl.dutyControl.OnWorkBlockDisassociateDutyDelegate += VehicleDutyWorkBlockDisassociateDutyEventDelegate;
            vehicleDutyScheduleControl.dutyControl.OnWorkBlockDeleteTripsDelegate += VehicleDutyWorkBlockDeleteTripsEventDelegate;
            vehicleDutyScheduleControl.dutyControl.OnWorkBlockCreateDelegate += VehicleDutyWorkBlockCreate;
            vehicleDutyScheduleControl.dutyControl.OnWorkBlockEditDelegate += VehicleDutyWorkBlockEdit;
            vehicleDutyScheduleControl.dutyControl.OnWorkBlockDoubleClickDelegate += VehicleDutyWorkBlockDoubleClick;
            vehicleDutyScheduleControl.dutyControl.OnWorkBlockActivateDelegate += VehicleDutyWorkBlockActivate;
            vehicleDutyScheduleControl.dutyControl.OnWorkBlockDeactivateDelegate += VehicleDutyWorkBlockDeactivate;
            vehicleDutyScheduleControl.dutyControl.OnWorkBlockSnapToTripStart += VehicleDutyWorkBlockSnapToTripStart;
            vehicleDutyScheduleControl.dutyControl.OnWorkBlockSnapToTripEnd += VehicleDutyWorkBlockSnapToTripEnd;
            vehicleDutyScheduleControl.dutyControl.OnWorkBlockMouseEnter += DutyWorkBlockMouseEnter;
            vehicleDutyScheduleControl.dutyControl.OnWorkBlockMouseRightButtonClick += DutyWorkBlockMouseRightButtonClick;
            vehicleDutyScheduleControl.OnWorkBlockInsertNewDutyDelegate += VehicleDutyWorkBlockInsertNewDutyEventDelegate;
            vehicleDutyScheduleControl.dutyControl.OnWorkBlockDeleteDutyDelegate += VehicleDutyWorkBlockDeleteDutyEventDelegate;
            vehicleDutyScheduleControl.dutyControl.OnWorkBlockInsertCurrentDutyDelegate += VehicleDutyWorkBlockInsertCurrentDutyEventDelegate;
            vehicleDutyScheduleControl.dutyControl.OnLevelClickDelegate += VehicleDutyLevelClick;
            vehicleDutyScheduleControl.dutyControl.OnLevelMovedDelegate += VehicleDutyLevelMoved;
            vehicleDutyScheduleControl.dutyControl.OnLevelMouseLeftButtonDownDelegate += VehicleDutyLevelMouseLeftButtonDown;
            vehicleDutyScheduleControl.dutyControl.OnLevelControlMouseDoubleClick += VehicleDutyLevelControlMouseDoubleClick;
            vehicleDutyScheduleControl.dutyControl.OnLevelControlGenerateNewColor += VehicleDutyLevelControlGenerateNewColor;
            vehicleDutyScheduleControl.dutyControl.OnLevelControlBreakDutyWorkblocksDelegate += VehicleDutyLevelControlBreakDutyWorkblocks;
            vehicleDutyScheduleControl.dutyControl.OnLevelControlJoinDutyWorkblocksDelegate += VehicleDutyLevelControlJoinDutyWorkblocks;
            vehicleDutyScheduleControl.dutyControl.OnLevelEditDelegate += VehicleDutyLevelEditClick;
            vehicleDutyScheduleControl.dutyControl.OnLevelDeleteDelegate += VehicleDutyLevelDeleteClick;
            vehicleDutyScheduleControl.dutyControl.OnLevelActivateDutyWorkBlocks += VehicleDutyLevelActivateDutyWorkBlocks;
            vehicleDutyScheduleControl.dutyControl.OnLevelDeactivateDutyWorkBlocks += VehicleDutyLevelDeactivateDutyWorkBlocks;
            vehicleDutyScheduleControl.dutyControl.OnLevelJoinWorkBlocksDelegate += VehicleDutyLevelJoinWorkBlocks;
            vehicleDutyScheduleControl.dutyControl.scheduleControl.OnAddLevelDelegate += VehicleDutyLevelAdd;
            vehicleDutyScheduleControl.dutyControl.FillColorChanged += VehicleDutyControlFillColorChanged;
            vehicleDutyScheduleControl.DeselectAllWorkBlocks += VehicleDutyScheduleControlDeselectAllWorkBlocks;
            vehicleDutyScheduleControl.dutyControl.OnDutiesListDelegate += VehicleDutiesListClick;

            driverDutyScheduleControl.MouseEnter += DriverDutyScheduleControl_MouseEnter;
            driverDutyScheduleControlCanvasArea = driverDutyScheduleControl.dutyControl.scheduleControl.CanvasArea;
            driverDutyScheduleControl.dutyControl.scheduleControl.OnColumn0DragCompletedDelegate += DriverDutyScheduleControlColumn0DragCompletedDelegate;
            driverDutyScheduleControl.dutyControl.OnElementSelected += DriverDutyScheduleControlElementSelectedDelegate;
            driverDutyScheduleControl.dutyControl.scheduleControl.OnScrollViewerHoursChangedEventDelegate += DriverDutyScheduleControlScrollViewerHoursChanged;
            driverDutyScheduleControl.dutyControl.scheduleControl.OnGridHoursSplittersDragCompletedEventDelegate += DriverDutyScheduleControlGridHoursSplittersDragCompleted;
            driverDutyScheduleControl.dutyControl.scheduleControl.MouseLeftButtonUp += DriverDutyScheduleControlMouseLeftButtonUp;
            driverDutyScheduleControl.dutyControl.scheduleControl.MouseEnter += DriverDutyScheduleControlMouseEnter;
            driverDutyScheduleControl.dutyControl.scheduleControl.MouseLeave += DriverDutyScheduleControlMouseLeave;
            driverDutyScheduleControl.dutyControl.scheduleControl.MouseMove += DriverDutyScheduleControlCanvasMouseMove;
            driverDutyScheduleControl.dutyControl.OnWorkBlockDutySelectedDelegate += DriverWorkBlockDutySelected;
            driverDutyScheduleControl.dutyControl.OnWorkBlockSelectedDelegate += WorkBlockSelected;
            driverDutyScheduleControl.dutyControl.OnResizeWorkBlockCompletedEventDelegate += DriverDutyWorkBlockResizeCompleted;
            driverDutyScheduleControl.OnWorkBlockControlDeleteEventDelegate += DriverDutyWorkBlockDelete;
            driverDutyScheduleControl.dutyControl.OnWorkBlocksJoinDelegate += DriverDutyWorkBlocksJoin;
            driverDutyScheduleControl.dutyControl.OnWorkBlockBreakDelegate += DriverDutyWorkBlockBreak;
            driverDutyScheduleControl.OnWorkBlockControlDeleteTripEventDelegate += DriverDutyWorkBlockDeleteTripEventDelegate;
            driverDutyScheduleControl.OnWorkBlockControlViewTripEventDelegate += DriverDutyWorkBlockViewTripEventDelegate;
            driverDutyScheduleControl.OnWorkBlockControlEditTripEventDelegate += DriverDutyWorkBlockEditTripEventDelegate;
            driverDutyScheduleControl.dutyControl.OnWorkBlockDeleteTripsDelegate += DriverDutyWorkBlockDeleteTripsEventDelegate;
            driverDutyScheduleControl.dutyControl.OnWorkBlockDisassociateDutyDelegate += DriverDutyWorkBlockDisassociateDutyEventDelegate;
            driverDutyScheduleControl.dutyControl.OnWorkBlockCreateDelegate += DriverDutyWorkBlockCreate;
            driverDutyScheduleControl.dutyControl.OnWorkBlockEditDelegate += DriverDutyWorkBlockEdit;
            driverDutyScheduleControl.dutyControl.OnWorkBlockDoubleClickDelegate += DriverDutyWorkBlockDoubleClick;
            driverDutyScheduleControl.dutyControl.OnWorkBlockSnapToTripStart += DriverDutyWorkBlockSnapToTripStart;
            driverDutyScheduleControl.dutyControl.OnWorkBlockSnapToTripEnd += DriverDutyWorkBlockSnapToTripEnd;
            driverDutyScheduleControl.dutyControl.OnWorkBlockMouseEnter += DutyWorkBlockMouseEnter;
            driverDutyScheduleControl.dutyControl.OnWorkBlockMouseRightButtonClick += DutyWorkBlockMouseRightButtonClick;
            driverDutyScheduleControl.OnWorkBlockInsertNewDutyDelegate += DriverDutyWorkBlockInsertNewDutyEventDelegate;
            driverDutyScheduleControl.dutyControl.OnWorkBlockDeleteDutyDelegate += DriverDutyWorkBlockDeleteDutyEventDelegate;
            driverDutyScheduleControl.dutyControl.OnWorkBlockInsertCurrentDutyDelegate += DriverDutyWorkBlockInsertCurrentDutyEventDelegate;
            driverDutyScheduleControl.dutyControl.OnLevelClickDelegate += DriverDutyLevelClick;
            driverDutyScheduleControl.dutyControl.OnLevelMovedDelegate += DriverDutyLevelMoved;
            driverDutyScheduleControl.dutyControl.OnLevelMouseLeftButtonDownDelegate += DriverDutyLevelMouseLeftButtonDown;
            driverDutyScheduleControl.dutyControl.OnLevelControlMouseDoubleClick += DriverDutyLevelControlMouseDoubleClick;
            driverDutyScheduleControl.dutyControl.OnLevelControlGenerateNewColor += DriverDutyLevelControlGenerateNewColor;
            driverDutyScheduleControl.dutyControl.OnLevelControlBreakDutyWorkblocksDelegate += DriverDutyLevelControlBreakDutyWorkblocks;
            driverDutyScheduleControl.dutyControl.OnLevelControlJoinDutyWorkblocksDelegate += DriverDutyLevelControlJoinDutyWorkblocks;
            driverDutyScheduleControl.dutyControl.OnLevelControlGenerateCrewTravelTimesDelegate += DriverDutyLevelControlGenerateCrewTravelTimesDelegate;
            driverDutyScheduleControl.dutyControl.OnLevelEditDelegate += DriverDutyLevelEditClick;
            driverDutyScheduleControl.dutyControl.OnLevelDeleteDelegate += DriverDutyLevelDeleteClick;
            driverDutyScheduleControl.dutyControl.OnLevelJoinWorkBlocksDelegate += DriverDutyLevelJoinWorkBlocks;
            driverDutyScheduleControl.dutyControl.scheduleControl.OnAddLevelDelegate += DriverDutyLevelAdd;
            driverDutyScheduleControl.dutyControl.FillColorChanged += DriverDutyControlFillColorChanged;
            driverDutyScheduleControl.DeselectAllWorkBlocks += DriverDutyScheduleControlDeselectAllWorkBlocks;
            driverDutyScheduleControl.dutyControl.OnDutiesListDelegate += DriverDutiesListClick;

            // Preview wheel events tunnel from this container down to its children, so Ctrl+wheel
            // zoom is handled here before any inner scroll viewer sees the wheel.
            PreviewMouseWheel += ScheduleContainerMouseWheel;
        }

        /// <summary>
        /// Public view of _draggedLevelDutyId. -1 means no duty level is being dragged.
        /// </summary>
        public int DraggedLevelDutyId
        {
            get
            {
                return _draggedLevelDutyId;
            }
            set
            {
                _draggedLevelDutyId = value;
            }
        }

        #region Trips

        /// <summary>
        ///   The visual layer trips schedule control.
        /// </summary>
        public TripsScheduleControlVisualLayer TripsScheduleControl
        {
            get
            {
                return tripsScheduleControl;
            }
        }

        public TripsColors TripsLineColors
        {
            get
            {
                return tripsScheduleControl.TripsLineColors;
            }
            set
            {
                tripsScheduleControl.TripsLineColors = value;
            }
        }

        public bool TripsLineStyleNormal
        {
            get
            {
                return tripsScheduleControl.TripsLineStyleNormal;
            }
            set
            {
                tripsScheduleControl.TripsLineStyleNormal = value;
            }
        }

        public bool TripsHoursLinesVisible
        {
            get
            {
                return tripsScheduleControl.scheduleControl.IsHoursLinesVisible;
            }
        }

        public bool TripsLevelsLinesVisible
        {
            get
            {
                return tripsScheduleControl.scheduleControl.IsLevelsLinesVisible;
            }
        }

        public OrderedDictionary TripsNodesHeights
        {
            get 
            {
                return tripsScheduleControl.TripsNodesHeights; 
            }
            set
            {
                tripsScheduleControl.TripsNodesHeights = value;
            }
        }
        /// <summary>
        /// Reads the row's current height on every get, so a height changed on the grid row is what
        /// gets returned. Set writes a pixel GridLength. SetHeight uses 0 to collapse the row, and
        /// GetFirstAndLastTimeAndHours leaves the trips out while the row height is 0.
        /// </summary>
        public double TripsControlHeight
        {
            
            get
            {
                _tripsControlHeight = TripsRowDefinition.Height.Value;
                return _tripsControlHeight;
            }
            set
            {
                _tripsControlHeight = value;
                TripsRowDefinition.Height = new GridLength(_tripsControlHeight);
            }
        }

        /// <summary>
        /// Plain flag with no side effects in this class.
        /// </summary>
        public bool IsTripsControlExpanded { get; set; }

        /// <summary>
        /// Set when a trip is selected. UpdateDutyDragImage offers the trip drag cursor only while
        /// this is true and at least one trip is selected.
        /// </summary>
        public bool IsTripSelectedMousePressed { get; set; }

        public bool IsIndividualTripLineStyle
        {
            get
            {
                return tripsScheduleControl.IsIndividualTripLineStyle;
            }
            set
            {
                tripsScheduleControl.IsIndividualTripLineStyle = value;
            }
        }

        #endregion Trips

        #region Vehicles

        public VehicleDutyControl VehicleDutyScheduleControl
        {
            get
            {
                return vehicleDutyScheduleControl;
            }
        }

        /// <summary>
        /// Vehicle duty row height, read back from the grid on each get and written as pixels. A
        /// height of 0 collapses the row and leaves vehicle duties out of
        /// GetFirstAndLastTimeAndHours.
        /// </summary>
        public double VehicleDutyControlHeight
        {
            
            get
            {
                _vehicleDutyControlHeight = VehicleDutyRowDefinition.Height.Value;
                return _vehicleDutyControlHeight;
            }
            set
            {
                _vehicleDutyControlHeight = value;
                VehicleDutyRowDefinition.Height = new GridLength(_vehicleDutyControlHeight);
            }
        }

        public bool IsVehicleDutyControlExpanded { get; set; }

        /// <summary>
        /// Per-level heights held by the vehicle duty control itself. ResetValues sets this to
        /// null.
        /// </summary>
        public OrderedDictionary VehicleDutiesLevelsHeights
        {
            get
            {
                return vehicleDutyScheduleControl.dutyControl.LevelsHeights;
            }
            set
            {
                vehicleDutyScheduleControl.dutyControl.LevelsHeights = value; 
            }
        }
        
        /// <summary>
        /// Set when a vehicle work block is selected outside a zoom, and cleared by the mouse-up
        /// cleanup. UpdateDutyDragImage needs it, together with selected vehicle work blocks,
        /// before it offers a work-block cursor.
        /// </summary>
        public bool IsVehicleDutyWorkBlockSelectedMousePressed { get; set; }

        /// <summary>
        /// Set by a left press on a vehicle duty level, which clears the driver flag, and cleared
        /// by a duty panel's mouse-up. While either level flag is set, a non-drag move leaves the
        /// cursor and drop target as they are, and DutyWorkBlockMouseEnter can add work blocks to
        /// the dragged level's duty.
        /// </summary>
        public bool IsVehicleDutyLevelSelectedMousePressed { get; set; }

        /// <summary>
        /// Set whenever the vehicle duty control reports a level move. Nothing in this class resets
        /// it.
        /// </summary>
        public bool IsVehicleDutyLevelMoved { get; set; }

        #endregion Vehicles

        #region Drivers

        public DriverDutyControl DriverDutyScheduleControl
        {
            get
            {
                return driverDutyScheduleControl;
            }
        }


        /// <summary>
        /// Driver duty row height, read back from the grid on each get and written as pixels. A
        /// height of 0 collapses the row and leaves driver duties out of
        /// GetFirstAndLastTimeAndHours.
        /// </summary>
        public double DriverDutyControlHeight
        {
            
            get
            {
                _driverDutyControlHeight = DriverDutyRowDefinition.Height.Value;
                return _driverDutyControlHeight;
            }
            set
            {
                _driverDutyControlHeight = value;
                DriverDutyRowDefinition.Height = new GridLength(_driverDutyControlHeight);
            }
        }

        public bool IsDriverDutyControlExpanded { get; set; }

        /// <summary>
        /// Per-level heights held by the driver duty control itself. ResetValues sets this to null.
        /// </summary>
        public OrderedDictionary DriverDutiesLevelsHeights
        {
            get
            {
                return driverDutyScheduleControl.dutyControl.LevelsHeights;
            }
            set
            {
                driverDutyScheduleControl.dutyControl.LevelsHeights = value;
            }
        }

        /// <summary>
        /// Driver counterpart of IsVehicleDutyWorkBlockSelectedMousePressed. It is set on a driver
        /// selection outside a zoom and cleared on mouse-up.
        /// </summary>
        public bool IsDriverDutyWorkBlockSelectedMousePressed { get; set; }

        /// <summary>
        /// Driver counterpart of IsVehicleDutyLevelSelectedMousePressed. A left press on a driver
        /// level sets it and clears the vehicle flag.
        /// </summary>
        public bool IsDriverDutyLevelSelectedMousePressed { get; set; }

        /// <summary>
        /// Set whenever the driver duty control reports a level move. Nothing in this class resets
        /// it.
        /// </summary>
        public bool IsDriverDutyLevelMoved { get; set; }

        #endregion Drivers

        /// <summary>
        /// Panel that the last selection, level action, list click or drop came from. It chooses
        /// the branch in both canvas mouse-move handlers and in UpdateDutyDragImage, which throws
        /// for any value outside the three panel types. Several level handlers set it first so that
        /// listeners of a shared event can tell the source panel.
        /// </summary>
        public ScheduleControlTypes LastSelectedScheduleControl { get; set; }
        /// <summary>
        /// Panel the pointer last entered, set by each panel's MouseEnter handler.
        /// </summary>
        public ScheduleControlTypes LastOverScheduleControl { get; set; }

        public Window Owner { get; set; }

        /// <summary>
        /// Column count of the trips panel only. RefreshHours gives all three panels the same
        /// count.
        /// </summary>
        public int NumberHours
        {
            get { return tripsScheduleControl.scheduleControl.NumberColumns; }
        }

        #region Events

        /// <summary>
        /// Raised from ScheduleControl_SizeChanged, but only once no SetHeight resize notifications
        /// are left to swallow.
        /// </summary>
        public event ScheduleControlSizeChanged OnScheduleControlSizeChanged;

        public event PassingTimeDragCompletedDelegate OnPassingTimeDragCompleted;

        public event PassingTimeDragDeltaDelegate OnPassingTimeDragDelta;

        public event GridHoursLevelsSizeChangedDelegate OnGridHoursLevelsSizeChanged;

        public event TripSelectedChanged OnTripSelectedChanged;

        public event TripDoubleClickDelegate OnTripDoubleClick;

        public event NormalTripCreatedDelegate OnNormalTripCreated;

        public event EmptyTripCreatedDelegate OnEmptyTripCreated;

        public event TripDragCompletedDelegate OnTripDragCompleted;

        public event TripsDragCompletedDelegate OnTripsDragCompleted;

        public event TripDeleteDelegate OnTripsDeleteClick;

        public event TripEditDelegate OnTripsEditClick;

        public event TripCopyDelegate OnTripsCutClick;

        public event TripCopyDelegate OnTripsCopyClick;

        public event TripPasteDelegate OnTripsPasteClick;

        public event TripsListDelegate OnTripsListClick;

        public event VehicleDutiesListDelegate OnVehicleDutiesListClick;

        public event DriverDutiesListDelegate OnDriverDutiesListClick;

        public event CreatePeriodicTripsDelegate OnCreatePeriodicTripsDelegate;

        public event SelectTripsDelegate OnSelectTripsDelegate;
        
        public event TripsLevelAddDelegate OnTripsLevelAddDelegate;

        public event VehicleDutyDeselectAllWorkBlocksDelegate VehicleDutyDeselectAllWorkBlocks;

        public event DriverDutyDeselectAllWorkBlocksDelegate DriverDutyDeselectAllWorkBlocks;

        public event InformationPointCreateDelegate OnInformationPointCreateDelegate;
        public event InformationPointDoubleClickDelegate OnInformationPointDoubleClickDelegate;
        public event InformationPointDragCompletedDelegate OnInformationPointDragCompletedDelegate;
        public event InformationPointDeleteDelegate OnInformationPointDeleteDelegate;

        public event NodeNameDoubleClickDelegate OnNodeNameDoubleClickDelegate;

        public event NodeNameHideDelegate OnNodeNameHideDelegate;

        public event NodeNameShowHiddenDelegate OnNodeNameShowHiddenDelegate;

        public event NodeNameDeleteDelegate OnNodeNameDeleteDelegate;

        /// <summary>
        /// Raised on a drop over a duty with the dragged work block ids and the target panel type.
        /// Also raised when a dragged duty level meets a work block in the other panel: then the
        /// first argument is the level's duty id, the list holds one work block id, and the type is
        /// the level's own panel.
        /// </summary>
        public event DutyAddWorkBlockDelegate OnDutyAddWorkBlockDelegate;

        /// <summary>
        /// Raised instead of the add event when the dragged work blocks were selected in the same
        /// panel they are dropped on.
        /// </summary>
        public event DutyMoveWorkBlockDelegate OnDutyMoveWorkBlockDelegate;

        /// <summary>
        /// Raised on a drop over a duty with the trip ids collected from the trips selection during
        /// the drag.
        /// </summary>
        public event DutyAddTripDelegate OnDutyAddTripDelegate;

        public event VehicleDutyLevelDoubleClickDelegate OnVehicleDutyLevelDoubleClickDelegate;

        public event VehicleDutyWorkBlockEditDelegate OnVehicleDutyWorkBlockEditDelegate;

        public event VehicleDutyWorkBlockDoubleClickDelegate OnVehicleDutyWorkBlockDoubleClickDelegate;
        
        public event VehicleDutyWorkBlockSelectedDelegate OnVehicleDutyWorkBlockSelectedDelegate;

        public event VehicleDutyWorkBlockDeleteDelegate OnVehicleDutyWorkBlockDeleteDelegate;

        public event VehicleDutyWorkBlockActivateDelegate OnVehicleDutyWorkBlockActivateDelegate;

        public event VehicleDutyWorkBlockDeactivateDelegate OnVehicleDutyWorkBlockDeactivateDelegate;

        public event VehicleDutyWorkBlockCreateDelegate OnVehicleDutyWorkBlockCreateDelegate;

        public event VehicleDutyWorkBlocksJoinDelegate OnVehicleDutyWorkBlocksJoinDelegate;

        public event VehicleDutyWorkBlockResizeCompletedDelegate OnVehicleDutyWorkBlockResizeCompletedDelegate;

        public event VehicleDutyWorkBlockBreakDelegate OnVehicleDutyWorkBlockBreakDelegate;

        public event VehicleDutyWorkBlockDeleteTripDelegate OnVehicleDutyWorkBlockDeleteTripEventDelegate;

        public event VehicleDutyWorkBlockViewTripDelegate OnVehicleDutyWorkBlockViewTripEventDelegate;

        public event VehicleDutyWorkBlockEditTripDelegate OnVehicleDutyWorkBlockEditTripEventDelegate;

        public event VehicleDutyWorkBlockInsertNewDutyDelegate OnVehicleDutyWorkBlockInsertNewDutyEventDelegate;

        public event VehicleDutyWorkBlockInsertCurrentDutyDelegate OnVehicleDutyWorkBlockInsertCurrentDutyEventDelegate;

        public event VehicleDutyWorkBlockDeleteDutyDelegate OnVehicleDutyWorkBlockDeleteDutyEventDelegate;

        public event VehicleDutyWorkBlockDisassociateDutyDelegate OnVehicleDutyWorkBlockDisassociateDutyDelegate;

        public event VehicleDutyWorkBlockDeleteTripsDelegate OnVehicleDutyWorkBlockDeleteTripsDelegate;

        public event VehicleDutyWorkBlockSnapToTripStartDelegate OnVehicleDutyWorkBlockSnapToTripStartDelegate;

        public event VehicleDutyWorkBlockSnapToTripEndDelegate OnVehicleDutyWorkBlockSnapToTripEndDelegate;

        /// <summary>
        /// Carries either a fresh brush from Utils.GetNewColor or a colour the vehicle duty control
        /// reported through FillColorChanged. Listeners get both cases through this one event.
        /// </summary>
        public event VehicleDutyLevelControlGenerateNewColorClickDelegate OnVehicleDutyLevelControlGenerateNewColorClickDelegate;

        public event VehicleDutyLevelEditClickDelegate OnVehicleDutyLevelEditClickDelegate;

        public event VehicleDutyLevelDeleteClickDelegate OnVehicleDutyLevelDeleteClickDelegate;

        public event VehicleDutyLevelActivateDutyWorkBlocksClickDelegate OnVehicleDutyLevelActivateDutyWorkBlocksClickDelegate;

        public event VehicleDutyLevelDeactivateDutyWorkBlocksClickDelegate OnVehicleDutyLevelDeactivateDutyWorkBlocksClickDelegate;

        public event VehicleDutyLevelJoinWorkBlocksDelegate OnVehicleDutyLevelJoinWorkBlocksDelegate;

        public event VehicleDutyLevelAddDelegate OnVehicleDutyLevelAddDelegate;

        public event VehicleDutyLevelMovedDelegate OnVehicleDutyLevelMovedDelegate;

        public event VehicleDutyLevelClickDelegate OnVehicleDutyLevelClickDelegate;

        public event DriverDutyLevelDoubleClickDelegate OnDriverDutyLevelDoubleClickDelegate;

        public event DriverDutyWorkBlockEditDelegate OnDriverDutyWorkBlockEditDelegate;

        public event DriverDutyWorkBlockDoubleClickDelegate OnDriverDutyWorkBlockDoubleClickDelegate;        

        public event DriverDutyWorkBlockDeleteDelegate OnDriverDutyWorkBlockDeleteDelegate;

        public event DriverDutyWorkBlockBreakDelegate OnDriverDutyWorkBlockBreakDelegate;

        public event DriverDutyWorkBlocksJoinDelegate OnDriverDutyWorkBlocksJoinDelegate;

        public event DriverDutyWorkBlockResizeCompletedDelegate OnDriverDutyWorkBlockResizeCompletedDelegate;

        public event DriverDutyWorkBlockCreateDelegate OnDriverDutyWorkBlockCreateDelegate;

        public event DriverDutyWorkBlockDeleteTripDelegate OnDriverDutyWorkBlockDeleteTripEventDelegate;

        public event DriverDutyWorkBlockViewTripDelegate OnDriverDutyWorkBlockViewTripEventDelegate;

        public event DriverDutyWorkBlockEditTripDelegate OnDriverDutyWorkBlockEditTripEventDelegate;

        public event DriverDutyWorkBlockInsertNewDutyDelegate OnDriverDutyWorkBlockInsertNewDutyEventDelegate;

        public event DriverDutyWorkBlockInsertCurrentDutyDelegate OnDriverDutyWorkBlockInsertCurrentDutyEventDelegate;

        public event DriverDutyWorkBlockDeleteDutyDelegate OnDriverDutyWorkBlockDeleteDutyEventDelegate;

        public event DriverDutyWorkBlockDisassociateDutyDelegate OnDriverDutyWorkBlockDisassociateDutyDelegate;

        public event DriverDutyWorkBlockDeleteTripsDelegate OnDriverDutyWorkBlockDeleteTripsDelegate;

        public event DriverDutyWorkBlockSnapToTripStartDelegate OnDriverDutyWorkBlockSnapToTripStartDelegate;

        public event DriverDutyWorkBlockSnapToTripEndDelegate OnDriverDutyWorkBlockSnapToTripEndDelegate;

        public event DriverDutyLevelControlGenerateNewColorClickDelegate OnDriverDutyLevelControlGenerateNewColorClickDelegate;

        /// <summary>
        /// Shared by the vehicle and driver level break handlers even though its delegate type is
        /// driver-named. Each handler sets LastSelectedScheduleControl before raising it, which is
        /// the only way to tell the source panel.
        /// </summary>
        public event DriverDutyLevelControlBreakDutyWorkblocksDelegate OnDutyLevelControlBreakDutyWorkblocksDelegate;

        /// <summary>
        /// Shared by both panels' level join handlers in the same way as the break event above.
        /// </summary>
        public event DriverDutyLevelControlJoinDutyWorkblocksDelegate OnDutyLevelControlJoinDutyWorkblocksDelegate;

        public event DriverDutyLevelControlGenerateCrewTravelTimesClickDelegate OnDriverDutyLevelControlGenerateCrewTravelTimesClickDelegate;

        public event DriverDutyLevelEditClickDelegate OnDriverDutyLevelEditClickDelegate;

        public event DriverDutyLevelDeleteClickDelegate OnDriverDutyLevelDeleteClickDelegate;

        public event DriverDutyLevelJoinWorkBlocksDelegate OnDriverDutyLevelJoinWorkBlocksDelegate;

        public event DriverDutyLevelAddDelegate OnDriverDutyLevelAddDelegate;

        public event DriverDutyLevelMovedDelegate OnDriverDutyLevelMovedDelegate;

        public event DriverDutyLevelClickDelegate OnDriverDutyLevelClickDelegate;

        /// <summary>
        /// Raised with no arguments when either duty panel reports a work block selection. The
        /// selected ids are not passed on.
        /// </summary>
        public event WorkBlockSelectedChanged OnWorkBlockSelectedChanged;

        /// <summary>
        /// Raised when either duty panel reports a duty selected through a work block.
        /// LastSelectedScheduleControl is set first to name the panel, and the id may be null.
        /// </summary>
        public event WorkBlockDutySelectedChanged OnWorkBlockDutySelectedChanged;
        #region GET

        /// <summary>
        /// Write-only property. It pushes the same value to both duty controls.
        /// </summary>
        public bool IsEmptySpaceReliefPointsVisible
        {
            set
            {   
                vehicleDutyScheduleControl.DutyControl.IsEmptySpaceReliefPointsVisible = value;
                driverDutyScheduleControl.DutyControl.IsEmptySpaceReliefPointsVisible = value;
            }
        }

        /// <summary>
        /// True only while an hours or levels zoom method runs. The duty panels' element-selected
        /// handlers do nothing while it is set, so selections reported during a zoom do not mark a
        /// work block as pressed.
        /// </summary>
        public bool IsZoomHappening { get; set; }
        #endregion GET
        #endregion Events

        #region Interface

        public event MouseWheelRotatedDelegate OnMouseWheelRotatedDelegate;

        /// <summary>
        /// Ctrl+wheel zooms the hours of all three panels. The modifier test is an equality, so
        /// Ctrl combined with Shift or Alt does nothing. Zooming in clears the trips panel's
        /// minimum flag and zooming out clears its maximum flag, so after one limit is reached the
        /// other direction works again. Handled is set to false, so the wheel event continues to
        /// the children.
        /// </summary>
        private void ScheduleContainerMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (Keyboard.Modifiers != ModifierKeys.Control) return;
            if (!TripsScheduleControl.ZoomDisabled)
            {
                if (e.Delta > 0)
                {
                    if (!tripsScheduleControl.scheduleControl.IsZoomInMax)
                    {
                        tripsScheduleControl.scheduleControl.IsZoomOutMin = false;
                        IncreaseHoursZoom();
                    }
                }
                else if (e.Delta < 0)
                {
                    if (!tripsScheduleControl.scheduleControl.IsZoomOutMin)
                    {
                        tripsScheduleControl.scheduleControl.IsZoomInMax = false;
                        DecreaseHoursZoom();
                    }
                }
                e.Handled = false;
            }
        }
        #region Trips
        /// <summary>
        /// Records the panel the pointer is over. The vehicle and driver panels have matching
        /// handlers.
        /// </summary>
        private void TripsScheduleControl_MouseEnter(object sender, MouseEventArgs e)
        {
            LastOverScheduleControl = ScheduleControlTypes.Trips;
        }

        /// <summary>
        /// This and many handlers below only re-raise a panel event through this class's matching
        /// event, and do nothing when no handler is attached.
        /// </summary>
        private void TripDoubleClick(int tripId)
        {
            if (OnTripDoubleClick != null) OnTripDoubleClick(tripId);
        }

        /// <summary>
        /// Receives hours-grid size changes from all three panels and passes on the nullable panel
        /// type unchanged.
        /// </summary>
        private void GridHoursLevelsSizeChanged(ScheduleControlTypes? scheduleControlType)
        {
            if (OnGridHoursLevelsSizeChanged != null) OnGridHoursLevelsSizeChanged(scheduleControlType);
        }

        private void PassingTimeDragCompleted(int time, int passingTimeId, int tripId)
        {
            if (OnPassingTimeDragCompleted != null) OnPassingTimeDragCompleted(time, passingTimeId, tripId);
        }

        private void PassingTimeDragDelta(string dislocationText)
        {
            if (OnPassingTimeDragDelta != null) OnPassingTimeDragDelta(dislocationText);
        }
        
        private void NormalTripCreated(List<NodeIdTime> tripPassingTimeList)
        {
            if (OnNormalTripCreated != null) OnNormalTripCreated(tripPassingTimeList);
        }

        private void EmptyTripCreated(List<NodeIdTime> tripPassingTimeList)
        {
            if (OnEmptyTripCreated != null) OnEmptyTripCreated(tripPassingTimeList);
        }

        private void TripDragCompleted(int dislocation, int tripId)
        {
            if (OnTripDragCompleted != null) OnTripDragCompleted(dislocation, tripId);

        }

        private void TripsDragCompleted(int dislocation, List<int> tripsIds)
        {
            if (OnTripsDragCompleted != null) OnTripsDragCompleted(dislocation, tripsIds);
        }

        private void TripEditClick(int tripsId, bool isReadOnly)
        {
            if (OnTripsEditClick != null) OnTripsEditClick(tripsId, isReadOnly);
        }

        private void TripCutClick(List<int> tripsIds)
        {
            if (OnTripsCutClick != null) OnTripsCutClick(tripsIds);
        }

        private void TripCopyClick(List<int> tripsIds)
        {
            if (OnTripsCopyClick != null) OnTripsCopyClick(tripsIds);
        }

        private void TripPasteClick(int time) 
        {
            if (OnTripsPasteClick != null) OnTripsPasteClick(time);
        }

        private void tripsListClick_Click()
        {
            if (OnTripsListClick != null) OnTripsListClick();
        }

        private void TripDeleteClick(List<int> tripsIds)
        {
            if (OnTripsDeleteClick != null) OnTripsDeleteClick(tripsIds);
        }

        private void CreatePeriodicTripsClick(List<int> tripsIds)
        {
            if (OnCreatePeriodicTripsDelegate != null) OnCreatePeriodicTripsDelegate(tripsIds);
        }

        private void SelectTripsClick(List<int> tripsIds, int selectedOption)
        {
            if (OnSelectTripsDelegate != null) OnSelectTripsDelegate(tripsIds, selectedOption);
        }


        #region InformationPoints
        private void InformationPointCreate(int nodeId, int time)
        {
            if (OnInformationPointCreateDelegate != null) OnInformationPointCreateDelegate(nodeId, time);
        }

        private void InformationPointDoubleClick(int nodeId, int informationPointId)
        {
            if (OnInformationPointDoubleClickDelegate != null) OnInformationPointDoubleClickDelegate(nodeId, informationPointId);
        }

        private void InformationPointDragCompleted(int nodeId, int informationPointId, int time)
        {
            if (OnInformationPointDragCompletedDelegate != null) OnInformationPointDragCompletedDelegate(nodeId, informationPointId, time);
        }

        private void InformationPointDeleteClick(int nodeId, int informationPointId)
        {
            if (OnInformationPointDeleteDelegate != null) OnInformationPointDeleteDelegate(nodeId, informationPointId);
        }
        #endregion InformationPoints

        #region NodeNames
        private void NodeNameDoubleClick(int nodeId)
        {
            if (OnNodeNameDoubleClickDelegate != null) OnNodeNameDoubleClickDelegate(nodeId);
        }

        private void NodeNameHideClick(int nodeId)
        {
            if (OnNodeNameHideDelegate != null) OnNodeNameHideDelegate(nodeId);
        }

        private void NodeNameShowHiddenClick(int callingNodeId)
        {
            if (OnNodeNameShowHiddenDelegate != null) OnNodeNameShowHiddenDelegate(callingNodeId);
        }

        private void NodeNameDeleteClick(int callingNodeId)
        {
            if (OnNodeNameDeleteDelegate != null) OnNodeNameDeleteDelegate(callingNodeId);
        }

        private void NodeNameMovedEvent(int oldIndex, int newIndex, int nodeId)
        {
            
        }
        #endregion NodeNames

        /// <summary>
        /// Keeps horizontal scrolling in step. A scroll change in the trips panel is replayed on
        /// both duty panels with the original sender and arguments, and the two handlers below do
        /// the same from each duty panel to the other two. The source panel is never replayed on
        /// itself.
        /// </summary>
        private void TripsScheduleScrollViewerHoursChanged(object sender, ScrollChangedEventArgs e)
        {
            vehicleDutyScheduleControl.dutyControl.scheduleControl.ScrollViewerHoursChange(sender, e);
            driverDutyScheduleControl.dutyControl.scheduleControl.ScrollViewerHoursChange(sender, e);
        }

        private void VehicleDutyScheduleControlScrollViewerHoursChanged(object sender, ScrollChangedEventArgs e)
        {
            tripsScheduleControl.scheduleControl.ScrollViewerHoursChange(sender, e);
            driverDutyScheduleControl.dutyControl.scheduleControl.ScrollViewerHoursChange(sender, e);
        }

        private void DriverDutyScheduleControlScrollViewerHoursChanged(object sender, ScrollChangedEventArgs e)
        {
            tripsScheduleControl.scheduleControl.ScrollViewerHoursChange(sender, e);
            vehicleDutyScheduleControl.dutyControl.scheduleControl.ScrollViewerHoursChange(sender, e);
        }

        /// <summary>
        /// Copies the trips panel's first-column width to both duty panels, then re-clips both duty
        /// controls' labels to it. The vehicle and driver versions further down copy from their own
        /// panel and also re-clip both duty panels.
        /// </summary>
        private void TripsScheduleControlColumn0DragCompletedDelegate()
        {
            var width = tripsScheduleControl.scheduleControl.Column0.Width;
            driverDutyScheduleControl.dutyControl.scheduleControl.Column0.Width = width;
            vehicleDutyScheduleControl.dutyControl.scheduleControl.Column0.Width = width;
            vehicleDutyScheduleControl.dutyControl.ClipLabels();
            driverDutyScheduleControl.dutyControl.ClipLabels();
        }

        /// <summary>
        /// After hour splitters are dragged in the trips panel, its per-hour widths are copied to
        /// both duty panels. Their element positions are recomputed only after the widths change.
        /// Both duty controls' hours-or-levels zoom field is then set.
        /// </summary>
        private void TripsScheduleControlGridHoursSplittersDragCompleted(object sender, DragCompletedEventArgs e)
        {
            var hoursWidth = tripsScheduleControl.scheduleControl.GetHoursWidth();
            vehicleDutyScheduleControl.dutyControl.scheduleControl.SetHoursWidth(hoursWidth);
            driverDutyScheduleControl.dutyControl.scheduleControl.SetHoursWidth(hoursWidth);

            vehicleDutyScheduleControl.dutyControl.UpdateElementsPositions();
            driverDutyScheduleControl.dutyControl.UpdateElementsPositions();

            vehicleDutyScheduleControl.DutyControl._isHoursOrLevelsZoom = true;
            driverDutyScheduleControl.DutyControl._isHoursOrLevelsZoom = true;
        }
        #endregion Trips

        /// <summary>
        /// Marks the trip press that UpdateDutyDragImage needs before it offers the trip drag
        /// cursor, records trips as the last selected panel, and raises OnTripSelectedChanged.
        /// </summary>
        private void TripsScheduleControlElementSelectedDelegate()
        {
            IsTripSelectedMousePressed = true;
            LastSelectedScheduleControl = ScheduleControlTypes.Trips;

            if (OnTripSelectedChanged != null) OnTripSelectedChanged();
        }

        /// <summary>
        /// Raises the same change event as a selection, but leaves IsTripSelectedMousePressed as it
        /// is.
        /// </summary>
        private void TripsScheduleControlElementDeselectAllDelegate()
        {
            LastSelectedScheduleControl = ScheduleControlTypes.Trips;

            if (OnTripSelectedChanged != null) OnTripSelectedChanged();
        }

        #region Levels

        private void TripsLevelAdd()
        {
            if (OnTripsLevelAddDelegate != null) OnTripsLevelAddDelegate();
        }
        #endregion Levels

        /// <summary>
        /// Called when the pointer enters a work block in either duty panel. While the button is
        /// held it handles a duty level dragged from the other panel: the entered work block is
        /// added to the dragged level's duty. Whether pressed or not, every call ends by clearing
        /// _workBlockOverId, _moveWorkBlock and _draggedLevelDutyId, so entering any work block
        /// ends the level drag.
        /// </summary>
        private void DutyWorkBlockMouseEnter(int dutyid, int workblockid, ScheduleControlTypes scheduleControlTypes, bool isPressed)
        {
            if (isPressed)
            {
                _workBlockOverId = workblockid;
                if (scheduleControlTypes == ScheduleControlTypes.VehicleDuties)
                {
                    // A driver level dragged onto a vehicle work block adds that block to the
                    // driver duty. This is skipped while a work-block move is in progress.
                    if (!_moveWorkBlock && IsDriverDutyLevelSelectedMousePressed && _draggedLevelDutyId > -1 && OnDutyAddWorkBlockDelegate != null)
                    {
                        List<int> ids = new List<int> { _workBlockOverId };
                        OnDutyAddWorkBlockDelegate(_draggedLevelDutyId, ids, ScheduleControlTypes.DriverDuties);
                    }
                }
                else if (scheduleControlTypes == ScheduleControlTypes.DriverDuties)
                {
                    // Mirror case: a vehicle level dragged onto a driver work block adds that
                    // block to the vehicle duty. This branch does not test _moveWorkBlock.
                    if (IsVehicleDutyLevelSelectedMousePressed && _draggedLevelDutyId > -1 && OnDutyAddWorkBlockDelegate != null)
                    {
                        List<int> ids = new List<int> { _workBlockOverId };
                        OnDutyAddWorkBlockDelegate(_draggedLevelDutyId, ids, ScheduleControlTypes.VehicleDuties);
                    }
                }
            }
            _workBlockOverId = -1;
            _moveWorkBlock = false;
            _draggedLevelDutyId = -1;
        }

        /// <summary>
        /// A right click only sets the flag for its panel. The mouse-move handler then holds off
        /// the work-block drag until the pointer has moved away from where it was first seen. Trips
        /// right clicks are ignored, and any other panel type throws.
        /// </summary>
        private void DutyWorkBlockMouseRightButtonClick(ScheduleControlTypes scheduleControlTypes)
        {
            switch (scheduleControlTypes)
            {
                case ScheduleControlTypes.VehicleDuties:
                    VehicleDutyWorkBlockControlMouseRightButtonClick();
                    break;
                case ScheduleControlTypes.DriverDuties:
                    DriverDutyWorkBlockControlMouseRightButtonClick();
                    break;
                case ScheduleControlTypes.Trips:
                    break;
                default:
                    throw new ArgumentOutOfRangeException("scheduleControlTypes");
            }
        }


        #region Vehicles

        private void VehicleDutyScheduleControl_MouseEnter(object sender, MouseEventArgs e)
        {
            LastOverScheduleControl = ScheduleControlTypes.VehicleDuties;
        }

        /// <summary>
        /// Ignored during a zoom. Otherwise it marks the vehicle work block as pressed for
        /// UpdateDutyDragImage and records the vehicle panel as last selected.
        /// </summary>
        private void VehicleDutyScheduleControlElementSelectedDelegate()
        {
            if (!IsZoomHappening)
            {
                IsVehicleDutyWorkBlockSelectedMousePressed = true;
                LastSelectedScheduleControl = ScheduleControlTypes.VehicleDuties;
            }
        }

        /// <summary>
        /// Same as the trips splitter handler, but the widths come from the vehicle panel. The
        /// trips panel's flag is set through its IsHoursOrLevelsZoom property, and the driver
        /// control's field is set directly.
        /// </summary>
        private void VehicleDutyScheduleControlGridHoursSplittersDragCompleted(object sender, DragCompletedEventArgs e)
        {
            List<double> hoursWidth = vehicleDutyScheduleControl.dutyControl.scheduleControl.GetHoursWidth();
            tripsScheduleControl.scheduleControl.SetHoursWidth(hoursWidth);
            driverDutyScheduleControl.dutyControl.scheduleControl.SetHoursWidth(hoursWidth);
            
            tripsScheduleControl.UpdateElementsPositions();
            driverDutyScheduleControl.dutyControl.UpdateElementsPositions();

            tripsScheduleControl.IsHoursOrLevelsZoom = true;
            driverDutyScheduleControl.DutyControl._isHoursOrLevelsZoom = true;
        }

        /// <summary>
        /// Drives dragging over the vehicle duty canvas. A move counts as a drag only with the left
        /// button held, a drag cursor available and the pointer more than 5 pixels from the last
        /// left click. The branch for LastSelectedScheduleControl gathers what is dragged and its
        /// time span. ShowDashedRectangle then draws the drop rectangle and reports the vehicle
        /// duty under the pointer for the mouse-up handler.
        /// </summary>
        private void VehicleDutyScheduleControlCanvasMouseMove(object sender, MouseEventArgs e)
        {
            // With no left button there is no drag: the temporary visuals and drag state are
            // dropped, unless the vehicle panel is drawing a new work block.
            if (e.LeftButton != MouseButtonState.Pressed)
            {
                if (!vehicleDutyScheduleControl.IsDrawingWorkBlock)
                {
                    ClearTemporaryCanvasElements();
                }
                return;
            }

            // The drag cursors are re-evaluated on every held move. When both come back null, the
            // drag branch below is skipped.
            UpdateDutyDragImage();

            Point absoluteMousePosition = e.GetPosition(vehicleDutyScheduleControlCanvasArea);
            // 6 is used when no click position is known; it is just above the threshold, so the
            // drag goes ahead. Example: a click at (100,50) with the pointer at (103,54) gives 5.0
            // and no drag yet; at (104,54) it gives about 5.66 and the drag starts.
            double distance = 6;
            if (vehicleDutyScheduleControl.dutyControl.LastLeftMouseButtonClickPosition != null)
            {
                Point point = ((Point) vehicleDutyScheduleControl.dutyControl.LastLeftMouseButtonClickPosition);
                distance = Math.Sqrt(Math.Pow(absoluteMousePosition.X - point.X, 2) + Math.Pow(absoluteMousePosition.Y - point.Y, 2));
            }

            if ((_addTripsCursor != null || _addWorkBlocksCursor != null) && distance > 5)
            {
                // Each drag move starts as an add. Only a work-block drag inside this same panel
                // sets it back to a move.
                _moveWorkBlock = false;
                // Start and end hour and minute for the dashed rectangle. These sentinels stay
                // when no branch below fills them.
                int startHour = int.MaxValue;
                int startMin = int.MaxValue;
                int endHour = -1;
                int endMin = -1;
                Cursor addCursor = Cursors.Arrow;

                switch (LastSelectedScheduleControl)
                {
                    // Dragging trips: the rectangle runs from the earliest first active passing
                    // time to the latest last active passing time over all selected trips. Times
                    // are compared in Time and stored as Hour and Min. Example: selected trips
                    // spanning 07:10–08:00 and 06:50–07:30 give a start of 6:50 and an end of
                    // 8:00.
                    case ScheduleControlTypes.Trips:
                        // The id list is rebuilt from the current selection on every move.
                        _draggedTripsIds = new List<int>();

                        int firstTime = int.MaxValue;
                        int lastTime = - 1;
                        foreach (var designerElement in tripsScheduleControl.scheduleControl.SelectedTrips)
                        {
                            Trip trip = (Trip)designerElement.DomainData;
                            PassingTime firstPassingTime = trip.GetFirstActivePassingTime();
                            PassingTime lastPassingTime = trip.GetLastActivePassingTime();
                            
                            if (firstPassingTime.Time < firstTime)
                            {
                                firstTime = firstPassingTime.Time;
                                startHour = firstPassingTime.Hour;
                                startMin = firstPassingTime.Min;
                            }
                            if (lastPassingTime.Time > lastTime)
                            {
                                lastTime = lastPassingTime.Time;
                                endHour = lastPassingTime.Hour;
                                endMin = lastPassingTime.Min;
                            }

                            if (!_draggedTripsIds.Contains(trip.Id))
                            {
                                _draggedTripsIds.Add(trip.Id);
                            }
                        }

                        addCursor = _addTripsCursor;
                        break;

                    case ScheduleControlTypes.VehicleDuties:
                        // A double click just before this move cancels the work-block drag once;
                        // see the else branch.
                        if (!_isVehicleDutyWorkBlockControlMouseDoubleClick)
                        {
                            if (_addWorkBlocksCursor != null)
                            {
                                if (!_isVehicleDutyWorkBlockControlMouseRightButtonClick)
                                {
                                    // Vehicle work blocks dragged over their own panel are a move,
                                    // not an add.
                                    _moveWorkBlock = true;
                                    // The range is computed on the first move of the drag only.
                                    // The sentinels show whether it has been computed.
                                    if (_moveWorkBlockToVehicleDutyStartTime == int.MaxValue ||
                                        _moveWorkBlockToVehicleDutyEndTime == -1)
                                    {
                                        GetVehicleDutyRectangleStartEnd(
                                            VehicleDutyScheduleControl.dutyControl.scheduleControl.SelectedWorkBlocks);
                                    }

                                    // Convert the range from seconds to the hour and minute that
                                    // ShowDashedRectangle takes.
                                    GetHourMin(_moveWorkBlockToVehicleDutyStartTime, out startHour, out startMin);
                                    GetHourMin(_moveWorkBlockToVehicleDutyEndTime, out endHour, out endMin);
                                    addCursor = _addWorkBlocksCursor;
                                }
                                else
                                {
                                    // After a right click, the first move stores the pointer
                                    // position and later moves compare against it. Once the
                                    // pointer is somewhere else, the right-click flag is cleared,
                                    // so the next move takes the normal move branch.
                                    if (_lastRightMouseButtonClickPosition == null)
                                    {
                                        _lastRightMouseButtonClickPosition = e.GetPosition(this);
                                    }
                                    else
                                    {
                                        Point currentPosition = e.GetPosition(this);
                                        if (_lastRightMouseButtonClickPosition == null ||
                                            currentPosition != (Point) _lastRightMouseButtonClickPosition)
                                        {
                                            _isVehicleDutyWorkBlockControlMouseRightButtonClick = false;
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Consumes the double-click flag. The cleanup clears the work-block
                            // pressed flags but keeps any level drag state.
                            _isVehicleDutyWorkBlockControlMouseDoubleClick = false;
                            ClearTemporaryCanvasElements(false, true);
                        }
                        break;

                    case ScheduleControlTypes.DriverDuties:
                        // Driver work blocks dragged over the vehicle panel are an add. The range
                        // goes into the vehicle fields because this panel draws the rectangle. It
                        // is computed with the vehicle range method over the driver selection,
                        // which also pulls in driver blocks that share trips. The computation is
                        // skipped while the driver control holds a right-button position, but the
                        // hour and minute conversion still runs on whatever the fields contain.
                        if (_addWorkBlocksCursor != null)
                        {
                            if (_moveWorkBlockToVehicleDutyStartTime == int.MaxValue ||
                                _moveWorkBlockToVehicleDutyEndTime == -1)
                            {
                                if (driverDutyScheduleControl.dutyControl.MouseRightButtonPosition == null)
                                {
                                    GetVehicleDutyRectangleStartEnd(driverDutyScheduleControl.dutyControl.scheduleControl.SelectedWorkBlocks);  
                                }
                            }
                            GetHourMin(_moveWorkBlockToVehicleDutyStartTime, out startHour, out startMin);
                            GetHourMin(_moveWorkBlockToVehicleDutyEndTime, out endHour, out endMin);
                            addCursor = _addWorkBlocksCursor;
                        }
                        break;
                }
                // dashed rectangle
                if (vehicleDutyScheduleControl.dutyControl.ShowDashedRectangle(startHour, startMin, endHour, endMin, absoluteMousePosition.Y, ScheduleControlTypes.VehicleDuties, out _vehicleDutyOverId))
                {
                    // A true result from ShowDashedRectangle shows the cursor chosen above. The
                    // same call has already written the duty under the pointer into
                    // _vehicleDutyOverId for the mouse-up handler.
                    Cursor = addCursor;
                }
                else
                {
                    Cursor = Cursors.Arrow;
                }
            }
            else if (!(IsVehicleDutyLevelSelectedMousePressed || IsDriverDutyLevelSelectedMousePressed))
            {
                // No drag is possible: reset the cursor, the drop target and the right-click
                // position. This is skipped while a duty level is being dragged, so that drag
                // keeps its state for the mouse-up handler.
                Cursor = Cursors.Arrow;
                _vehicleDutyOverId = -1;
                _lastRightMouseButtonClickPosition = null;
            }
        }

        /// <summary>
        /// Entering the panel with the button already held refreshes the drag cursors, so a drag
        /// that began in another panel continues here.
        /// </summary>
        private void VehicleDutyScheduleControlMouseEnter(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                UpdateDutyDragImage();
            }
        }

        /// <summary>
        /// Leaving the panel drops the drag visuals, ids, ranges and cursors, but keeps the pressed
        /// flags and level drag state.
        /// </summary>
        private void VehicleDutyScheduleControlMouseLeave(object sender, MouseEventArgs e)
        {
            ClearTemporaryCanvasElements();
        }

        /// <summary>
        /// Drop handler for the vehicle panel. Events are raised only when a drag move left a
        /// target duty in _vehicleDutyOverId, and dragged trips, dragged work blocks and a dragged
        /// driver level can each raise their own event in one drop. The final cleanup also clears
        /// the pressed flags, level state and drop targets, so the next press starts fresh.
        /// </summary>
        private void VehicleDutyScheduleControlMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            LastSelectedScheduleControl = ScheduleControlTypes.VehicleDuties;
            if (_vehicleDutyOverId > -1)
            {
                if (_draggedTripsIds.Count > 0 && OnDutyAddTripDelegate != null)
                {
                    OnDutyAddTripDelegate(_vehicleDutyOverId, _draggedTripsIds, ScheduleControlTypes.VehicleDuties);
                }
                // Work blocks from this panel are moved to the target duty, and work blocks from
                // the driver panel are added to it. With _moveWorkBlock set but no move
                // subscriber, the add event is raised instead.
                if (_draggedWorkBlocksIds.Count > 0)
                {
                    if (_moveWorkBlock && OnDutyMoveWorkBlockDelegate != null)
                    {
                        OnDutyMoveWorkBlockDelegate(_vehicleDutyOverId, _draggedWorkBlocksIds, ScheduleControlTypes.VehicleDuties);
                    }
                    else if (OnDutyAddWorkBlockDelegate != null)
                    {
                        OnDutyAddWorkBlockDelegate(_vehicleDutyOverId, _draggedWorkBlocksIds, ScheduleControlTypes.VehicleDuties);
                    }
                }
                // A driver duty level released here raises an add for the driver duty with the id
                // currently in _workBlockOverId.
                if (IsDriverDutyLevelSelectedMousePressed && _draggedLevelDutyId > -1 && OnDutyAddWorkBlockDelegate != null)
                {
                    List<int> ids = new List<int> {_workBlockOverId};
                    OnDutyAddWorkBlockDelegate(_draggedLevelDutyId, ids, ScheduleControlTypes.DriverDuties);
                }                
            }
            ClearTemporaryCanvasElements(true, true);
        }

        private void VehicleDutyWorkBlockResizeCompleted(int dutyId, int workBlockId, int newTime, bool resizeEnd)
        {
            if (OnVehicleDutyWorkBlockResizeCompletedDelegate != null)
            {
                OnVehicleDutyWorkBlockResizeCompletedDelegate(dutyId, workBlockId, newTime, resizeEnd);
            }
        }

        private void VehicleDutyWorkBlockActivate(IEnumerable<int> workBlocksIds)
        {
            if (OnVehicleDutyWorkBlockActivateDelegate != null)
            {
                OnVehicleDutyWorkBlockActivateDelegate(workBlocksIds);
            }
        }

        private void VehicleDutyWorkBlockDeactivate(IEnumerable<int> workBlocksIds)
        {
            if (OnVehicleDutyWorkBlockDeactivateDelegate != null)
            {
                OnVehicleDutyWorkBlockDeactivateDelegate(workBlocksIds);
            }
        }

        private void VehicleDutyWorkBlockCreate(int dutyId, int startTime, int endTime)
        {
            if (OnVehicleDutyWorkBlockCreateDelegate != null)
            {
                OnVehicleDutyWorkBlockCreateDelegate(dutyId, startTime, endTime);
            }
        }

        /// <summary>
        /// Sets the double-click flag so the next drag move in the vehicle panel is cancelled
        /// rather than treated as a move, then forwards the edit request.
        /// </summary>
        private void VehicleDutyWorkBlockEdit(int dutyId, int workBlockId)
        {
            _isVehicleDutyWorkBlockControlMouseDoubleClick = true;
            if (OnVehicleDutyWorkBlockEditDelegate != null)
            {
                OnVehicleDutyWorkBlockEditDelegate(dutyId, workBlockId);
            }
        }

        /// <summary>
        /// Same flag as the edit handler. The optional other duty id is passed on unchanged.
        /// </summary>
        private void VehicleDutyWorkBlockDoubleClick(int dutyId, int workBlockId, int? otherDutyId)
        {
            _isVehicleDutyWorkBlockControlMouseDoubleClick = true;
            if (OnVehicleDutyWorkBlockDoubleClickDelegate != null)
            {
                OnVehicleDutyWorkBlockDoubleClickDelegate(dutyId, workBlockId, otherDutyId);
            }
        }

        private void VehicleDutyWorkBlockDelete()
        {
            if (OnVehicleDutyWorkBlockDeleteDelegate != null)
            {
                OnVehicleDutyWorkBlockDeleteDelegate();
            }
        }

        private void VehicleDutyWorkBlocksJoin(bool? isStart)
        {
            if (OnVehicleDutyWorkBlocksJoinDelegate != null)
            {
                OnVehicleDutyWorkBlocksJoinDelegate(isStart);
            }
        }

        private void VehicleDutyWorkBlockBreak(int dutyId, int time)
        {
            if (OnVehicleDutyWorkBlockBreakDelegate != null)
            {
                OnVehicleDutyWorkBlockBreakDelegate(dutyId, time);
            }
        }

        private void VehicleDutyWorkBlockDeleteTripEventDelegate(int dutyId, int workBlockId, int tripId)
        {
            if (OnVehicleDutyWorkBlockDeleteTripEventDelegate != null)
            {
                OnVehicleDutyWorkBlockDeleteTripEventDelegate(dutyId, workBlockId, tripId);
            }
        }

        private void VehicleDutyWorkBlockViewTripEventDelegate(int dutyId, int workBlockId, int tripId)
        {
            if (OnVehicleDutyWorkBlockViewTripEventDelegate != null)
            {
                OnVehicleDutyWorkBlockViewTripEventDelegate(dutyId, workBlockId, tripId);
            }
        }

        private void VehicleDutyWorkBlockEditTripEventDelegate(int dutyId, int workBlockId, int tripId)
        {
            if (OnVehicleDutyWorkBlockEditTripEventDelegate != null)
            {
                OnVehicleDutyWorkBlockEditTripEventDelegate(dutyId, workBlockId, tripId);
            }
        }

        private void VehicleDutyWorkBlockDisassociateDutyEventDelegate(List<int> workBlocksIds)
        {
            if (OnVehicleDutyWorkBlockDisassociateDutyDelegate != null)
            {
                OnVehicleDutyWorkBlockDisassociateDutyDelegate(workBlocksIds);
            }
        }

        private void VehicleDutyWorkBlockDeleteTripsEventDelegate(int workBlocksId)
        {
            if (OnVehicleDutyWorkBlockDeleteTripsDelegate != null)
            {
                OnVehicleDutyWorkBlockDeleteTripsDelegate(workBlocksId);
            }
        }

        private void VehicleDutyWorkBlockSnapToTripStart(int dutyId, int workBlockId)
        {
            if (OnVehicleDutyWorkBlockSnapToTripStartDelegate != null)
            {
                OnVehicleDutyWorkBlockSnapToTripStartDelegate(dutyId, workBlockId);
            }
        }

        private void VehicleDutyWorkBlockSnapToTripEnd(int dutyId, int workBlockId)
        {
            if (OnVehicleDutyWorkBlockSnapToTripEndDelegate != null)
            {
                OnVehicleDutyWorkBlockSnapToTripEndDelegate(dutyId, workBlockId);
            }
        }

        private void VehicleDutyWorkBlockControlMouseRightButtonClick()
        {
            _isVehicleDutyWorkBlockControlMouseRightButtonClick = true;
        }

        private void VehicleDutyWorkBlockDeleteDutyEventDelegate(List<int> workblockids)
        {
            if (OnVehicleDutyWorkBlockDeleteDutyEventDelegate != null)
            {
                OnVehicleDutyWorkBlockDeleteDutyEventDelegate(workblockids);
            }
        }

        private void VehicleDutyWorkBlockInsertNewDutyEventDelegate(List<int> workblockids)
        {
            if (OnVehicleDutyWorkBlockInsertNewDutyEventDelegate != null)
            {
                OnVehicleDutyWorkBlockInsertNewDutyEventDelegate(workblockids);
            }
        }

        private void VehicleDutyWorkBlockInsertCurrentDutyEventDelegate(List<int> workblockids)
        {
            if (OnVehicleDutyWorkBlockInsertCurrentDutyEventDelegate != null)
            {
                OnVehicleDutyWorkBlockInsertCurrentDutyEventDelegate(workblockids);
            }
        }


        /// <summary>
        /// Starts a vehicle level drag unless this press belongs to a double click, in which case
        /// it only clears the double-click flag. The driver level flag is cleared, so only one
        /// panel's level drag is active. The dragged duty id is taken only when the sender is a
        /// DutyLevelControl; otherwise the previous id stays.
        /// </summary>
        private void VehicleDutyLevelMouseLeftButtonDown(object sender)
        {
            if (!_isVehicleDutyLevelControlMouseDoubleClick)
            {
                IsVehicleDutyLevelSelectedMousePressed = true;
                IsDriverDutyLevelSelectedMousePressed = false;
                LastSelectedScheduleControl = ScheduleControlTypes.VehicleDuties;
                if (sender is DutyLevelControl)
                {
                    DutyLevelControl child = (DutyLevelControl)sender;
                    _draggedLevelDutyId = child.DutyId;
                }
            }
            else
            {
                _isVehicleDutyLevelControlMouseDoubleClick = false;
            }
        }

        /// <summary>
        /// Setting the flag makes the next level press in this panel clear it instead of starting a
        /// drag.
        /// </summary>
        private void VehicleDutyLevelControlMouseDoubleClick(int dutyId)
        {
            LastSelectedScheduleControl = ScheduleControlTypes.VehicleDuties;
            _isVehicleDutyLevelControlMouseDoubleClick = true;
            if (OnVehicleDutyLevelDoubleClickDelegate != null)
            {
                OnVehicleDutyLevelDoubleClickDelegate(dutyId);
            }
        }

        /// <summary>
        /// A new brush is created here from Utils.GetNewColor. VehicleDutyControlFillColorChanged
        /// raises the same event with a brush chosen in the control.
        /// </summary>
        private void VehicleDutyLevelControlGenerateNewColor(int dutyid)
        {
            LastSelectedScheduleControl = ScheduleControlTypes.VehicleDuties;
            if (OnVehicleDutyLevelControlGenerateNewColorClickDelegate != null)
            {
                OnVehicleDutyLevelControlGenerateNewColorClickDelegate(dutyid, new SolidColorBrush(Utils.GetNewColor()));
            }
        }

        /// <summary>
        /// Raises the break event shared with the driver panel. The LastSelectedScheduleControl
        /// value set here is what identifies the vehicle panel.
        /// </summary>
        private void VehicleDutyLevelControlBreakDutyWorkblocks(int dutyId)
        {
            LastSelectedScheduleControl = ScheduleControlTypes.VehicleDuties;
            if (OnDutyLevelControlBreakDutyWorkblocksDelegate != null)
            {
                OnDutyLevelControlBreakDutyWorkblocksDelegate(dutyId);
            }
        }

        private void VehicleDutyLevelControlJoinDutyWorkblocks(int dutyId)
        {
            LastSelectedScheduleControl = ScheduleControlTypes.VehicleDuties;
            if (OnDutyLevelControlJoinDutyWorkblocksDelegate != null)
            {
                OnDutyLevelControlJoinDutyWorkblocksDelegate(dutyId);
            }
        }

        private void VehicleDutyLevelEditClick(int callingdutyid)
        {
            LastSelectedScheduleControl = ScheduleControlTypes.VehicleDuties;
            if (OnVehicleDutyLevelEditClickDelegate != null)
            {
                OnVehicleDutyLevelEditClickDelegate(callingdutyid);
            }
        }

        private void VehicleDutyLevelDeleteClick(int callingdutyid)
        {
            LastSelectedScheduleControl = ScheduleControlTypes.VehicleDuties;
            if (OnVehicleDutyLevelDeleteClickDelegate != null)
            {
                OnVehicleDutyLevelDeleteClickDelegate(callingdutyid);
            }
        }

        private void VehicleDutyLevelActivateDutyWorkBlocks(int callingdutyid)
        {
            LastSelectedScheduleControl = ScheduleControlTypes.VehicleDuties;
            if (OnVehicleDutyLevelActivateDutyWorkBlocksClickDelegate != null)
            {
                OnVehicleDutyLevelActivateDutyWorkBlocksClickDelegate(callingdutyid);
            }
        }

        private void VehicleDutyLevelDeactivateDutyWorkBlocks(int callingdutyid)
        {
            LastSelectedScheduleControl = ScheduleControlTypes.VehicleDuties;
            if (OnVehicleDutyLevelDeactivateDutyWorkBlocksClickDelegate != null)
            {
                OnVehicleDutyLevelDeactivateDutyWorkBlocksClickDelegate(callingdutyid);
            }
        }

        private void VehicleDutyLevelJoinWorkBlocks(int callingdutyid)
        {
            LastSelectedScheduleControl = ScheduleControlTypes.VehicleDuties;
            if (OnVehicleDutyLevelJoinWorkBlocksDelegate != null)
            {
                OnVehicleDutyLevelJoinWorkBlocksDelegate(callingdutyid);
            }
        }

        private void VehicleDutyLevelAdd()
        {
            if (OnVehicleDutyLevelAddDelegate != null)
            {
                OnVehicleDutyLevelAddDelegate();
            }
        }

        /// <summary>
        /// Flags that a level moved and raises a no-argument event. The old and new indexes and the
        /// level id are not passed on.
        /// </summary>
        private void VehicleDutyLevelMoved(int oldindex, int newindex, int levelId)
        {
            IsVehicleDutyLevelMoved = true;
            if (OnVehicleDutyLevelMovedDelegate != null)
            {
                OnVehicleDutyLevelMovedDelegate();
            }
        }

        private void VehicleDutyLevelClick(int levelid)
        {
            if (OnVehicleDutyLevelClickDelegate != null)
            {
                OnVehicleDutyLevelClickDelegate(levelid);
            }
        }

        /// <summary>
        /// The vehicle panel's first-column width is copied to the driver and trips panels, then
        /// both duty panels re-clip their labels.
        /// </summary>
        private void VehicleDutyScheduleControlColumn0DragCompletedDelegate()
        {
            var width = vehicleDutyScheduleControl.dutyControl.scheduleControl.Column0.Width;
            driverDutyScheduleControl.dutyControl.scheduleControl.Column0.Width = width;
            tripsScheduleControl.scheduleControl.Column0.Width = width;
            vehicleDutyScheduleControl.dutyControl.ClipLabels();
            driverDutyScheduleControl.dutyControl.ClipLabels();
        }

        private void VehicleDutyScheduleControlDeselectAllWorkBlocks()
        {
            if (VehicleDutyDeselectAllWorkBlocks != null)
            {
                VehicleDutyDeselectAllWorkBlocks();
            }
        }

        /// <summary>
        /// Fill colour changes made in the vehicle control reuse the generate-new-colour event,
        /// carrying the control's own brush.
        /// </summary>
        private void VehicleDutyControlFillColorChanged(int dutyId, SolidColorBrush newColor)
        {
            if (OnVehicleDutyLevelControlGenerateNewColorClickDelegate != null)
            {
                OnVehicleDutyLevelControlGenerateNewColorClickDelegate(dutyId, newColor);
            }
        }

        private void VehicleDutiesListClick()
        {
            LastSelectedScheduleControl = ScheduleControlTypes.VehicleDuties;
            if (OnVehicleDutiesListClick != null) OnVehicleDutiesListClick();
        }
        #endregion Vehicles

        #region Drivers

        private void DriverDutyScheduleControl_MouseEnter(object sender, MouseEventArgs e)
        {
            LastOverScheduleControl = ScheduleControlTypes.DriverDuties;
        }

        /// <summary>
        /// Driver counterpart of VehicleDutyScheduleControlElementSelectedDelegate: ignored during
        /// a zoom, otherwise it marks the driver work-block press and the last selected panel.
        /// </summary>
        private void DriverDutyScheduleControlElementSelectedDelegate()
        {
            if (!IsZoomHappening)
            {
                IsDriverDutyWorkBlockSelectedMousePressed = true;
                LastSelectedScheduleControl = ScheduleControlTypes.DriverDuties;
            }
        }

        /// <summary>
        /// Copies the driver panel's per-hour widths to the trips and vehicle panels, repositions
        /// their elements and sets their zoom flags.
        /// </summary>
        private void DriverDutyScheduleControlGridHoursSplittersDragCompleted(object sender, DragCompletedEventArgs e)
        {
            List<double> hoursWidth = driverDutyScheduleControl.dutyControl.scheduleControl.GetHoursWidth();
            tripsScheduleControl.scheduleControl.SetHoursWidth(hoursWidth);
            vehicleDutyScheduleControl.dutyControl.scheduleControl.SetHoursWidth(hoursWidth);
            
            tripsScheduleControl.UpdateElementsPositions();
            vehicleDutyScheduleControl.dutyControl.UpdateElementsPositions();

            tripsScheduleControl.IsHoursOrLevelsZoom = true;
            vehicleDutyScheduleControl.DutyControl._isHoursOrLevelsZoom = true;
        }

        /// <summary>
        /// Driver canvas counterpart of VehicleDutyScheduleControlCanvasMouseMove. It uses the same
        /// 5-pixel threshold, cursor rules and cleanup, and writes the duty under the pointer into
        /// _driverDutyOverId. Driver work blocks over this panel are a move, while vehicle work
        /// blocks and trips are adds.
        /// </summary>
        private void DriverDutyScheduleControlCanvasMouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed)
            {
                if (!driverDutyScheduleControl.IsDrawingWorkBlock)
                {
                    ClearTemporaryCanvasElements();
                }
                return;
            }

            UpdateDutyDragImage();

            Point absoluteMousePosition = e.GetPosition(driverDutyScheduleControlCanvasArea);
            double distance = 6;
            if (driverDutyScheduleControl.dutyControl.LastLeftMouseButtonClickPosition != null)
            {
                Point point = ((Point)driverDutyScheduleControl.dutyControl.LastLeftMouseButtonClickPosition);
                distance = Math.Sqrt(Math.Pow(absoluteMousePosition.X - point.X, 2) + Math.Pow(absoluteMousePosition.Y - point.Y, 2));
            }

            if ((_addTripsCursor != null || _addWorkBlocksCursor != null) && distance > 5)
            {
                _moveWorkBlock = false;
                // In this handler startHour holds the earliest first-passing Time found, in
                // seconds, and startTime and endTime receive that trip's Hour and Min.
                // ShowDashedRectangle receives startTime, endTime, endHour and endMin as start
                // hour, start minute, end hour and end minute.
                int startHour = int.MaxValue;
                int startTime = int.MaxValue;
                int endHour = 0;
                int endTime = int.MaxValue;
                int endMin = 0;
                // Latest last-passing Time seen so far, starting from 0.
                int lastTime = 0;
                Cursor addCursor = Cursors.Arrow;

                switch (LastSelectedScheduleControl)
                {
                    // Trip drag span, the same as in the vehicle handler: the earliest first
                    // active passing time to the latest last active passing time of the selected
                    // trips, with ids collected without duplicates.
                    case ScheduleControlTypes.Trips:
                        _draggedTripsIds = new List<int>();
                        foreach (var designerElement in tripsScheduleControl.scheduleControl.SelectedTrips)
                        {
                            Trip trip = (Trip)designerElement.DomainData;
                            PassingTime firstPassingTime = trip.GetFirstActivePassingTime();
                            PassingTime lastPassingTime = trip.GetLastActivePassingTime();

                            if (firstPassingTime.Time < startHour)
                            {
                                startHour = firstPassingTime.Time;
                                startTime = firstPassingTime.Hour;
                                endTime = firstPassingTime.Min;
                            }
                            if (lastPassingTime.Time > lastTime)
                            {
                                lastTime = lastPassingTime.Time;
                                endHour = lastPassingTime.Hour;
                                endMin = lastPassingTime.Min;
                            }

                            if (!_draggedTripsIds.Contains(trip.Id))
                            {
                                _draggedTripsIds.Add(trip.Id);
                            }
                        }
                        addCursor = _addTripsCursor;
                        break;

                    // Driver work blocks over their own panel: a move, unless the double-click or
                    // right-click flag intervenes as in the vehicle handler.
                    case ScheduleControlTypes.DriverDuties:
                        if (!_isDriverDutyWorkBlockControlMouseDoubleClick)
                        {
                            if (_addWorkBlocksCursor != null)
                            {
                                if (!_isDriverDutyWorkBlockControlMouseRightButtonClick)
                                {
                                    _moveWorkBlock = true;
                                    // The range is computed once per drag from the driver
                                    // selection alone, with no related-block walk.
                                    if (_moveWorkBlockToDriverDutyStartTime == int.MaxValue ||
                                     _moveWorkBlockToDriverDutyEndTime == -1)
                                    {
                                        GetDriverDutyRectangleStartEnd(
                                            driverDutyScheduleControl.dutyControl.scheduleControl.SelectedWorkBlocks);
                                    }
                                
                                    // The start hour and minute go into startTime and endTime,
                                    // which are passed to ShowDashedRectangle as start hour and
                                    // start minute.
                                    GetHourMin(_moveWorkBlockToDriverDutyStartTime, out startTime, out endTime);
                                    GetHourMin(_moveWorkBlockToDriverDutyEndTime, out endHour, out endMin);
                                    addCursor = _addWorkBlocksCursor;
                                }
                                else //right click
                                {
                                    // After a right click, the first move stores the pointer
                                    // position. The flag is cleared once the pointer has moved
                                    // from it.
                                    if (_lastRightMouseButtonClickPosition == null)
                                    {
                                        _lastRightMouseButtonClickPosition = e.GetPosition(this);
                                    }
                                    else
                                    {
                                        Point currentPosition = e.GetPosition(this);
                                        if (_lastRightMouseButtonClickPosition == null || currentPosition != (Point)_lastRightMouseButtonClickPosition)
                                        {
                                            _isDriverDutyWorkBlockControlMouseRightButtonClick = false;
                                        }
                                    }
                                }

                                
                            }
                        }
                        else
                        {
                            // Consumes the double-click flag and ends this drag move. The
                            // work-block pressed flags are cleared and level state is kept.
                            _isDriverDutyWorkBlockControlMouseDoubleClick = false;
                            ClearTemporaryCanvasElements(false, true);
                        }
                        break;

                    // Vehicle work blocks dragged into the driver panel are an add. Their range
                    // fills the driver fields using the driver range method over the vehicle
                    // selection. It is skipped while the vehicle control reports its right button
                    // down, and the conversion still runs on the current field values.
                    case ScheduleControlTypes.VehicleDuties:
                        if (_moveWorkBlockToDriverDutyStartTime == int.MaxValue ||
                            _moveWorkBlockToDriverDutyEndTime == -1)
                        {
                            if (!vehicleDutyScheduleControl.dutyControl._isRightMouseButtonDown)
                            {
                                GetDriverDutyRectangleStartEnd(vehicleDutyScheduleControl.dutyControl.scheduleControl.SelectedWorkBlocks);
                            }
                        }
                        GetHourMin(_moveWorkBlockToDriverDutyStartTime, out startTime, out endTime);
                        GetHourMin(_moveWorkBlockToDriverDutyEndTime, out endHour, out endMin);
                        addCursor = _addWorkBlocksCursor;
                        break;
                }
                // dashed rectangle
                if (driverDutyScheduleControl.dutyControl.ShowDashedRectangle(startTime, endTime, endHour, endMin, absoluteMousePosition.Y, ScheduleControlTypes.DriverDuties, out _driverDutyOverId))
                {
                    // ShowDashedRectangle has written the driver duty under the pointer into
                    // _driverDutyOverId. A true result shows the chosen cursor.
                    Cursor = addCursor;
                }
                else
                {
                    Cursor = Cursors.Arrow;
                }
            }
            else if (!(IsVehicleDutyLevelSelectedMousePressed || IsDriverDutyLevelSelectedMousePressed))
            {
                // No drag is possible: reset the cursor, drop target and right-click position,
                // unless a duty level is being dragged.
                Cursor = Cursors.Arrow;
                _driverDutyOverId = -1;
                _lastRightMouseButtonClickPosition = null;
            }
        }

        /// <summary>
        /// Refreshes the drag cursors when the pointer enters with the button held, so a drag from
        /// another panel carries on here.
        /// </summary>
        private void DriverDutyScheduleControlMouseEnter(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                UpdateDutyDragImage();
            }
        }

        /// <summary>
        /// Leaving the panel drops the drag visuals and drag state, but keeps the pressed flags and
        /// level state.
        /// </summary>
        private void DriverDutyScheduleControlMouseLeave(object sender, MouseEventArgs e)
        {

            ClearTemporaryCanvasElements();
        }
        
        /// <summary>
        /// Drop handler for the driver panel, the mirror of the vehicle one. It raises events for
        /// trips, work blocks and a dragged vehicle level only when a target duty was recorded,
        /// then clears all drag and level state.
        /// </summary>
        private void DriverDutyScheduleControlMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            LastSelectedScheduleControl = ScheduleControlTypes.DriverDuties;
            if (_driverDutyOverId > -1)
            {
                if (_draggedTripsIds.Count > 0 && OnDutyAddTripDelegate != null)
                {
                    OnDutyAddTripDelegate(_driverDutyOverId, _draggedTripsIds, ScheduleControlTypes.DriverDuties);
                }
                // Driver work blocks are moved and vehicle work blocks are added. Without a move
                // subscriber, a move falls through to the add event.
                if (_draggedWorkBlocksIds.Count > 0)
                {
                    if (_moveWorkBlock && OnDutyMoveWorkBlockDelegate != null)
                    {
                        OnDutyMoveWorkBlockDelegate(_driverDutyOverId, _draggedWorkBlocksIds, ScheduleControlTypes.DriverDuties);
                    }
                    else if (OnDutyAddWorkBlockDelegate != null)
                    {
                        OnDutyAddWorkBlockDelegate(_driverDutyOverId, _draggedWorkBlocksIds, ScheduleControlTypes.DriverDuties);
                    }
                }
                // A vehicle duty level released here raises an add for the vehicle duty with the
                // id currently in _workBlockOverId.
                if (IsVehicleDutyLevelSelectedMousePressed && _draggedLevelDutyId > -1 && OnDutyAddWorkBlockDelegate != null)
                {
                    List<int> ids = new List<int> { _workBlockOverId };
                    OnDutyAddWorkBlockDelegate(_draggedLevelDutyId, ids, ScheduleControlTypes.VehicleDuties);
                } 
            }
            ClearTemporaryCanvasElements(true, true);
        }

        private void DriverDutyWorkBlockResizeCompleted(int dutyId, int workBlockId, int newTime, bool resizeEnd)
        {
            if (OnDriverDutyWorkBlockResizeCompletedDelegate != null)
            {
                OnDriverDutyWorkBlockResizeCompletedDelegate(dutyId, workBlockId, newTime, resizeEnd);
            }
        }
         
        private void DriverDutyWorkBlockCreate(int dutyId, int startTime, int endTime)
        {
            if (OnDriverDutyWorkBlockCreateDelegate != null)
            {
                OnDriverDutyWorkBlockCreateDelegate(dutyId, startTime, endTime);
            }
        }

        /// <summary>
        /// Sets the driver double-click flag so the next drag move in this panel is cancelled, then
        /// forwards the edit.
        /// </summary>
        private void DriverDutyWorkBlockEdit(int dutyId, int workBlockId)
        {
            _isDriverDutyWorkBlockControlMouseDoubleClick = true;
            if (OnDriverDutyWorkBlockEditDelegate != null)
            {
                OnDriverDutyWorkBlockEditDelegate(dutyId, workBlockId);
            }
        }

        /// <summary>
        /// The driver double-click event takes no other-duty argument, so otherDutyId is received
        /// but not passed on.
        /// </summary>
        private void DriverDutyWorkBlockDoubleClick(int dutyId, int workBlockId, int? otherDutyId)
        {
            _isDriverDutyWorkBlockControlMouseDoubleClick = true;
            if (OnDriverDutyWorkBlockDoubleClickDelegate != null)
            {
                OnDriverDutyWorkBlockDoubleClickDelegate(dutyId, workBlockId);
            }
        }

        private void DriverDutyWorkBlockDelete()
        {
            if (OnDriverDutyWorkBlockDeleteDelegate != null)
            {
                OnDriverDutyWorkBlockDeleteDelegate();
            }
        }

        private void DriverDutyWorkBlocksJoin(bool? isStart)
        {
            if (OnDriverDutyWorkBlocksJoinDelegate != null)
            {
                OnDriverDutyWorkBlocksJoinDelegate(isStart);
            }
        }


        private void DriverDutyWorkBlockBreak(int dutyId, int time)
        {
            if (OnDriverDutyWorkBlockBreakDelegate != null)
            {
                OnDriverDutyWorkBlockBreakDelegate(dutyId, time);
            }
        }

        /// <summary>
        /// The driver delete-trip event carries a nullable work block id, unlike the vehicle
        /// version.
        /// </summary>
        private void DriverDutyWorkBlockDeleteTripEventDelegate(int dutyId, int? workBlockId, int tripId)
        {
            if (OnDriverDutyWorkBlockDeleteTripEventDelegate != null)
            {
                OnDriverDutyWorkBlockDeleteTripEventDelegate(dutyId, workBlockId, tripId);
            }
        }

        private void DriverDutyWorkBlockViewTripEventDelegate(int dutyId, int workBlockId, int tripId)
        {
            if (OnDriverDutyWorkBlockViewTripEventDelegate != null)
            {
                OnDriverDutyWorkBlockViewTripEventDelegate(dutyId, workBlockId, tripId);
            }
        }

        private void DriverDutyWorkBlockEditTripEventDelegate(int dutyId, int workBlockId, int tripId)
        {
            if (OnDriverDutyWorkBlockEditTripEventDelegate != null)
            {
                OnDriverDutyWorkBlockEditTripEventDelegate(dutyId, workBlockId, tripId);
            }
        }

        private void DriverDutyWorkBlockDisassociateDutyEventDelegate(List<int> workBlocksIds)
        {
            if (OnDriverDutyWorkBlockDisassociateDutyDelegate != null)
            {
                OnDriverDutyWorkBlockDisassociateDutyDelegate(workBlocksIds);
            }
        }

        private void DriverDutyWorkBlockDeleteTripsEventDelegate(int workBlocksId)
        {
            if (OnDriverDutyWorkBlockDeleteTripsDelegate != null)
            {
                OnDriverDutyWorkBlockDeleteTripsDelegate(workBlocksId);
            }
        }

        private void DriverDutyWorkBlockSnapToTripStart(int dutyId, int workBlockId)
        {
            if (OnDriverDutyWorkBlockSnapToTripStartDelegate != null)
            {
                OnDriverDutyWorkBlockSnapToTripStartDelegate(dutyId, workBlockId);
            }
        }

        private void DriverDutyWorkBlockSnapToTripEnd(int dutyId, int workBlockId)
        {
            if (OnDriverDutyWorkBlockSnapToTripEndDelegate != null)
            {
                OnDriverDutyWorkBlockSnapToTripEndDelegate(dutyId, workBlockId);
            }
        }

        private void DriverDutyWorkBlockControlMouseRightButtonClick()
        {
            _isDriverDutyWorkBlockControlMouseRightButtonClick = true;
        }

        private void DriverDutyWorkBlockDeleteDutyEventDelegate(List<int> workblockids)
        {
            if (OnDriverDutyWorkBlockDeleteDutyEventDelegate != null)
            {
                OnDriverDutyWorkBlockDeleteDutyEventDelegate(workblockids);
            }
        }

        /// <summary>
        /// The driver insert-new-duty event carries a Dictionary&lt;int, List&lt;int&gt;&gt;, where
        /// the vehicle version carries a flat id list.
        /// </summary>
        private void DriverDutyWorkBlockInsertNewDutyEventDelegate(Dictionary<int, List<int>> dutiesWorkBlocks)
        {
            if (OnDriverDutyWorkBlockInsertNewDutyEventDelegate != null)
            {
                OnDriverDutyWorkBlockInsertNewDutyEventDelegate(dutiesWorkBlocks);
            }
        }

        private void DriverDutyWorkBlockInsertCurrentDutyEventDelegate(List<int> workblockids)
        {
            if (OnDriverDutyWorkBlockInsertCurrentDutyEventDelegate != null)
            {
                OnDriverDutyWorkBlockInsertCurrentDutyEventDelegate(workblockids);
            }
        }


        /// <summary>
        /// Driver mirror of VehicleDutyLevelMouseLeftButtonDown. It starts a driver level drag,
        /// clears the vehicle level flag and records the sender's DutyId, unless this press follows
        /// a double click, in which case it only clears that flag.
        /// </summary>
        private void DriverDutyLevelMouseLeftButtonDown(object sender)
        {
            if (!_isDriverDutyLevelControlMouseDoubleClick)
            {
                IsDriverDutyLevelSelectedMousePressed = true;
                IsVehicleDutyLevelSelectedMousePressed = false;
                LastSelectedScheduleControl = ScheduleControlTypes.DriverDuties;
                if (sender is DutyLevelControl)
                {
                    DutyLevelControl child = (DutyLevelControl)sender;
                    _draggedLevelDutyId = child.DutyId;
                }
            }
            else
            {
                _isDriverDutyLevelControlMouseDoubleClick = false;
            }
        }

        /// <summary>
        /// Sets the flag that makes the next driver level press only clear it. Unlike the vehicle
        /// version, it does not set LastSelectedScheduleControl.
        /// </summary>
        private void DriverDutyLevelControlMouseDoubleClick(int dutyId)
        {
            _isDriverDutyLevelControlMouseDoubleClick = true;
            if (OnDriverDutyLevelDoubleClickDelegate != null)
            {
                OnDriverDutyLevelDoubleClickDelegate(dutyId);
            }
        }

        /// <summary>
        /// A fresh brush from Utils.GetNewColor is sent with the duty id.
        /// DriverDutyControlFillColorChanged reuses this event for colours picked in the control.
        /// </summary>
        private void DriverDutyLevelControlGenerateNewColor(int dutyid)
        {
            LastSelectedScheduleControl = ScheduleControlTypes.DriverDuties;
            if (OnDriverDutyLevelControlGenerateNewColorClickDelegate != null)
            {
                OnDriverDutyLevelControlGenerateNewColorClickDelegate(dutyid, new SolidColorBrush(Utils.GetNewColor()));
            }
        }

        /// <summary>
        /// Raises the break event shared with the vehicle panel after recording the driver panel as
        /// last selected.
        /// </summary>
        private void DriverDutyLevelControlBreakDutyWorkblocks(int dutyId)
        {
            LastSelectedScheduleControl = ScheduleControlTypes.DriverDuties;
            if (OnDutyLevelControlBreakDutyWorkblocksDelegate != null)
            {
                OnDutyLevelControlBreakDutyWorkblocksDelegate(dutyId);
            }
        }

        private void DriverDutyLevelControlJoinDutyWorkblocks(int dutyId)
        {
            LastSelectedScheduleControl = ScheduleControlTypes.DriverDuties;
            if (OnDutyLevelControlJoinDutyWorkblocksDelegate != null)
            {
                OnDutyLevelControlJoinDutyWorkblocksDelegate(dutyId);
            }
        }

        /// <summary>
        /// Crew travel time generation exists only for driver duty levels.
        /// </summary>
        private void DriverDutyLevelControlGenerateCrewTravelTimesDelegate(int dutyid)
        {
            LastSelectedScheduleControl = ScheduleControlTypes.DriverDuties;
            if (OnDriverDutyLevelControlGenerateCrewTravelTimesClickDelegate != null)
            {
                OnDriverDutyLevelControlGenerateCrewTravelTimesClickDelegate(dutyid);
            }
        }

        /// <summary>
        /// The driver edit, delete and join level handlers forward without setting
        /// LastSelectedScheduleControl, unlike their vehicle counterparts.
        /// </summary>
        private void DriverDutyLevelEditClick(int callingdutyid)
        {
            if (OnDriverDutyLevelEditClickDelegate != null)
            {
                OnDriverDutyLevelEditClickDelegate(callingdutyid);
            }
        }

        private void DriverDutyLevelDeleteClick(int callingdutyid)
        {
            if (OnDriverDutyLevelDeleteClickDelegate != null)
            {
                OnDriverDutyLevelDeleteClickDelegate(callingdutyid);
            }
        }

        private void DriverDutyLevelJoinWorkBlocks(int callingdutyid)
        {
            if (OnDriverDutyLevelJoinWorkBlocksDelegate != null)
            {
                OnDriverDutyLevelJoinWorkBlocksDelegate(callingdutyid);
            }
        }

        private void DriverDutyLevelAdd()
        {
            if (OnDriverDutyLevelAddDelegate != null)
            {
                OnDriverDutyLevelAddDelegate();
            }
        }

        /// <summary>
        /// Flags that a driver level moved and raises a no-argument event. The indexes and level id
        /// are dropped.
        /// </summary>
        private void DriverDutyLevelMoved(int oldindex, int newindex, int levelId)
        {
            IsDriverDutyLevelMoved = true;
            if (OnDriverDutyLevelMovedDelegate != null)
            {
                OnDriverDutyLevelMovedDelegate();
            }
        }

        private void DriverDutyLevelClick(int levelid)
        {
            if (OnDriverDutyLevelClickDelegate != null)
            {
                OnDriverDutyLevelClickDelegate(levelid);
            }
        }

        /// <summary>
        /// The driver panel's first-column width is copied to the trips and vehicle panels, then
        /// both duty panels re-clip their labels.
        /// </summary>
        private void DriverDutyScheduleControlColumn0DragCompletedDelegate()
        {
            var width = driverDutyScheduleControl.dutyControl.scheduleControl.Column0.Width;
            tripsScheduleControl.scheduleControl.Column0.Width = width;
            vehicleDutyScheduleControl.dutyControl.scheduleControl.Column0.Width = width;
            vehicleDutyScheduleControl.dutyControl.ClipLabels();
            driverDutyScheduleControl.dutyControl.ClipLabels();
        }

        private void DriverDutyScheduleControlDeselectAllWorkBlocks()
        {
            if (DriverDutyDeselectAllWorkBlocks != null)
            {
                DriverDutyDeselectAllWorkBlocks();
            }
        }

        private void DriverDutyControlFillColorChanged(int dutyId, SolidColorBrush newColor)
        {
            if (OnDriverDutyLevelControlGenerateNewColorClickDelegate != null)
            {
                OnDriverDutyLevelControlGenerateNewColorClickDelegate(dutyId, newColor);
            }
        }

        private void DriverDutiesListClick()
        {
            LastSelectedScheduleControl = ScheduleControlTypes.DriverDuties;
            if (OnDriverDutiesListClick != null) OnDriverDutiesListClick();
        }
        #endregion Drivers

        #endregion Interface



        #region AUX Methods
        #region ApplyAll

        /// <summary>
        /// StartEmpty and Start each call the matching method on all three panels in the same
        /// order, trips first.
        /// </summary>
        public void StartEmpty()
        {
            tripsScheduleControl.StartEmpty();
            vehicleDutyScheduleControl.StartEmtpy();
            driverDutyScheduleControl.StartEmtpy();
        }

        public void Start()
        {
            tripsScheduleControl.Start();
            vehicleDutyScheduleControl.Start();
            driverDutyScheduleControl.Start();
        }

        

        /// <summary>
        /// Gives all three panels the same hour column count, which NumberHours later reads back
        /// from the trips panel.
        /// </summary>
        public void RefreshHours(int numberColumns)
        {
            tripsScheduleControl.RefreshHours(numberColumns);
            vehicleDutyScheduleControl.RefreshHours(numberColumns);
            driverDutyScheduleControl.RefreshHours(numberColumns);
        }

        /// <summary>
        /// IsZoomHappening brackets the three zoom calls, so element-selected callbacks that arrive
        /// meanwhile are ignored by the duty handlers. It is set back to false afterwards.
        /// </summary>
        public void IncreaseHoursZoom()
        {
            IsZoomHappening = true;
            tripsScheduleControl.IncreaseHoursZoom();
            vehicleDutyScheduleControl.IncreaseHoursZoom();
            driverDutyScheduleControl.IncreaseHoursZoom();
            IsZoomHappening = false;
        }

        public void DecreaseHoursZoom()
        {
            IsZoomHappening = true;
            tripsScheduleControl.DecreaseHoursZoom();
            vehicleDutyScheduleControl.DecreaseHoursZoom();
            driverDutyScheduleControl.DecreaseHoursZoom();
            IsZoomHappening = false;
        }

        /// <summary>
        /// Levels zoom applies to the trips panel only. The zoom flag is set around it as for hours
        /// zoom.
        /// </summary>
        public void IncreaseLevelsZoom()
        {
            IsZoomHappening = true;
            tripsScheduleControl.IncreaseLevelsZoom();
            IsZoomHappening = false;
        }

        /// <summary>
        /// Levels zoom out applies to the trips panel only.
        /// </summary>
        public void DecreaseLevelsZoom()
        {
            tripsScheduleControl.DecreaseLevelsZoom();
        }

        /// <summary>
        /// Stores the style in the trips panel, then redraws every trip line with it.
        /// </summary>
        public void UpdateLineStyle(bool straight)
        {
            TripsLineStyleNormal = straight;
            tripsScheduleControl.UpdateAllLineStyle(straight);
        }

        /// <summary>
        /// Recolours the trip line with this line id, then asks both duty controls to recolour the
        /// work blocks they match by that line id.
        /// </summary>
        public void UpdateLineColor(int lineId, SolidColorBrush color)
        {
            TripsScheduleControl.UpdateTripLineColor(lineId, color);
            DriverDutyScheduleControl.DutyControl.UpdateWorkBlocksByLineId(lineId, color);
            VehicleDutyScheduleControl.DutyControl.UpdateWorkBlocksByLineId(lineId, color);
        }

        /// <summary>
        /// Shows only the listed trips, or every trip when the list is null. Elements flagged as
        /// changed are redrawn rather than just shown. Trips that have no designer element yet are
        /// drawn through DrawTripsNotVisible. The virtual canvas is applied once at the end, after
        /// every visibility change.
        /// </summary>
        public void UpdateTripsVisibility(List<int> tripsIds)
        {
            List<int> tripsIdsInList;
            List<DesignerElementVisualLayer> designerElements = tripsScheduleControl.ScheduleControl.TripsDesignerElements;
            int totalDesigners = designerElements.Count;

            if (tripsIds == null)
            {
                //get all tripsIds and after removing the tripsIds from designerElement we will have the trips that aren't visible
                tripsIdsInList = tripsScheduleControl.TripsList.Trips.Select(t => t.Id).ToList();

                // Every trip, round trip and connector element is shown. Unchanged elements of any
                // other type are left as they are.
                for (int i = 0; i < totalDesigners; i++)
                {
                    DesignerElementVisualLayer designerElement = designerElements[i];
                    // ReDrawTrip redraws trip elements and clears IsChanged.
                    if (designerElement.IsChanged)
                    {
                        ReDrawTrip(designerElement);
                    }
                    else
                    {
                        switch (designerElement.DesignerElementType)
                        {
                            case DesignerElementType.Trip:
                            case DesignerElementType.RoundTrip:
                            case DesignerElementType.TripConnector:
                                designerElement.UpdateVisibility(true);
                                break;
                        }
                    }

                    // Ids that already have a designer element are removed, so what remains are
                    // trips with no element, which DrawTripsNotVisible draws.
                    if (designerElement.DomainData is Trip)
                    {
                        tripsIdsInList.Remove(((Trip)designerElement.DomainData).Id);
                    }
                }

                DrawTripsNotVisible(tripsIdsInList);
            }
            else
            {
                //remove the trips visible from tripsIds, after all the ones that aren't visible and draw them
                tripsIdsInList = tripsIds.ToList();
                // Changed elements of listed trips are collected here and redrawn only after the
                // scan.
                List<DesignerElementVisualLayer> designerElementsChanged = new List<DesignerElementVisualLayer>();

                for (int i = 0; i < totalDesigners; i++)
                {
                    DesignerElementVisualLayer designerElement = designerElements[i];
                    switch (designerElement.DesignerElementType)
                    {
                        case DesignerElementType.Trip:
                        case DesignerElementType.RoundTrip:
                            // Linear search of the listed ids. A match is removed from the
                            // remaining list and the element is shown, or queued for redraw if it
                            // has changed.
                            int tripId = ((Trip)designerElement.DomainData).Id;
                            bool found = false;
                            for (int j = 0; j < tripsIds.Count; j++)
                            {
                                int visibleTripId = tripsIds[j];
                                if (tripId == visibleTripId)
                                {
                                    tripsIdsInList.Remove(visibleTripId);
                                    if (designerElement.IsChanged)
                                    {
                                        designerElementsChanged.Add(designerElement);
                                    }
                                    else
                                    {
                                        designerElement.UpdateVisibility(true);
                                    }

                                    found = true;
                                    break;
                                }
                            }
                            // An unlisted trip is hidden. If it is selected, every element in its
                            // selection group, found by GroupName, is also hidden and deselected,
                            // so no part of that selection stays on screen.
                            if (!found)
                            {
                                designerElement.UpdateVisibility(false);
                                if (designerElement.IsSelected)
                                {
                                    string groupName = designerElement.GroupName;
                                    List<DesignerElementVisualLayer> designerElementsInGroup = tripsScheduleControl.scheduleControl.GroupDesignerElements[groupName];
                                    foreach (DesignerElementVisualLayer designerElementInGroup in designerElementsInGroup)
                                    {
                                        designerElementInGroup.UpdateVisibility(false);
                                        designerElementInGroup.IsSelected = false;
                                    }
                                }
                            }
                            break;
                        case DesignerElementType.TripConnector:
                            // A connector stays visible only when every trip it joins is listed.
                            // Each of those trips' IsVisible is set from the list on the way, and
                            // GetFirstAndLastTimeAndHours reads that flag. A connector whose data
                            // is not a List<Trip> is left unchanged.
                            bool visible = true;
                            if (designerElement.DomainData is List<Trip>)
                            {
                                List<Trip> tripsInConnector = (List<Trip>)designerElement.DomainData;
                                foreach (var trip in tripsInConnector)
                                {
                                    trip.IsVisible = tripsIds.Contains(trip.Id);
                                    visible &= trip.IsVisible;
                                }
                                if (visible) //we can see all trips that pass the connector
                                {
                                    designerElement.UpdateVisibility(true);
                                }
                                else
                                {
                                    designerElement.UpdateVisibility(false);
                                }
                            }
                            break;
                    }
                }

                foreach (DesignerElementVisualLayer changedElement in designerElementsChanged)
                {
                    ReDrawTrip(changedElement);
                }
                DrawTripsNotVisible(tripsIdsInList);
            }

            tripsScheduleControl.ScheduleControl.ApplyVirtualCanvas();
        }

        /// <summary>
        /// The horizontal offset is read from the trips panel's lower-right scroll viewer.
        /// </summary>
        public double  GetHorizontalScroll()
        {

            return tripsScheduleControl.scheduleControl.svLowerRight.HorizontalOffset;
        }

        public double GetTripsVerticalScroll()
        {
            

            return tripsScheduleControl.scheduleControl.svLowerRight.VerticalOffset;
        }

        /// <summary>
        /// Vertical offsets are read from each panel's lower-right scroll viewer, while the setters
        /// below scroll the lower-left ones.
        /// </summary>
        public double GetVehicleDutyVerticalScroll()
        {
            
            return VehicleDutyScheduleControl.dutyControl.scheduleControl.svLowerRight.VerticalOffset;
        }

        public double GetDriverDutyVerticalScroll()
        {
            
            return DriverDutyScheduleControl.dutyControl.scheduleControl.svLowerRight.VerticalOffset;
        }

        /// <summary>
        /// Layout is updated first so the scroll viewer's extent is current when the offset is
        /// applied, since ScrollViewer clamps offsets to its extent.
        /// </summary>
        public void SetHorizontalScroll(double scroll)
        {
            tripsScheduleControl.scheduleControl.svUpperRight.UpdateLayout();
            tripsScheduleControl.scheduleControl.svUpperRight.ScrollToHorizontalOffset(scroll);
        }

        public void SetTripsVerticalScroll(double scroll)
        {
            tripsScheduleControl.scheduleControl.svLowerLeft.ScrollToVerticalOffset(scroll);
        }

        /// <summary>
        /// Applies the level visuals, then keeps the same dictionary as the trips node heights.
        /// </summary>
        public void SetTripsLevelsVisuals(OrderedDictionary dictionary)
        {
            tripsScheduleControl.SetLevelsVisuals(dictionary);
            tripsScheduleControl.TripsNodesHeights = dictionary;
        }

        /// <summary>
        /// Applies the vehicle level visuals, then stores the dictionary as the duty control's
        /// level heights.
        /// </summary>
        public void SetVehicleDutiesLevelsVisuals(OrderedDictionary dictionary)
        {
            vehicleDutyScheduleControl.SetLevelsVisuals(dictionary);
            vehicleDutyScheduleControl.DutyControl.LevelsHeights = dictionary;
        }

        /// <summary>
        /// Only applies the visuals. The driver control's LevelsHeights is not assigned here.
        /// </summary>
        public void SetDriverDutiesLevelsVisuals(OrderedDictionary dictionary)
        {
            driverDutyScheduleControl.SetLevelsVisuals(dictionary);
        }


        public void SetVehicleDutyVerticalScroll(double scroll)
        {
            VehicleDutyScheduleControl.dutyControl.scheduleControl.svLowerLeft.ScrollToVerticalOffset(scroll);
        }

        public void SetDriverDutyVerticalScroll(double scroll)
        {
            DriverDutyScheduleControl.dutyControl.scheduleControl.svLowerLeft.ScrollToVerticalOffset(scroll);
        }

        /// <summary>
        /// Adds an entry for a node that has none, using the trips panel's default row height. An
        /// existing entry keeps its height.
        /// </summary>
        public void AddNodeHeight(int nodeId)
        {
            if (!TripsNodesHeights.Contains(nodeId))
            {
                TripsNodesHeights.Add(nodeId, tripsScheduleControl.RowDefaultHeight);
            }
        }

        public List<double> GetHoursWidth()
        {
            return tripsScheduleControl.scheduleControl.GetHoursWidth();
        }

        /// <summary>
        /// Applies one list of per-hour widths to all three panels, then repositions every element
        /// against it.
        /// </summary>
        public void SetHoursWidth(List<double> hoursWidth)
        {
            tripsScheduleControl.scheduleControl.SetHoursWidth(hoursWidth);
            vehicleDutyScheduleControl.dutyControl.scheduleControl.SetHoursWidth(hoursWidth);
            driverDutyScheduleControl.dutyControl.scheduleControl.SetHoursWidth(hoursWidth);

            UpdateAllElementsPositions();
        }

        /// <summary>
        /// Returns the container to an empty state: default row heights, with trips at 300 rather
        /// than the constructor's 350, no stored level heights, empty level and hour grids, scroll
        /// at the origin, reset node labels, cleared canvases and designer collections, and default
        /// hour widths.
        /// </summary>
        public void ResetValues()
        {
            DriverDutyControlHeight = 200d; 
            VehicleDutyControlHeight = 200d;
            TripsControlHeight = 300d; 
            TripsNodesHeights = null;
            VehicleDutiesLevelsHeights = null;
            DriverDutiesLevelsHeights = null;

            // Row definitions are cleared before children in each levels panel. The hour grids
            // lose only their row definitions.
            tripsScheduleControl.scheduleControl.gridLevelsPanel.RowDefinitions.Clear();
            tripsScheduleControl.scheduleControl.gridLevelsPanel.Children.Clear();

            driverDutyScheduleControl.ScheduleControl.gridLevelsPanel.RowDefinitions.Clear();
            driverDutyScheduleControl.ScheduleControl.gridLevelsPanel.Children.Clear();

            vehicleDutyScheduleControl.ScheduleControl.gridLevelsPanel.RowDefinitions.Clear();
            vehicleDutyScheduleControl.ScheduleControl.gridLevelsPanel.Children.Clear();

            tripsScheduleControl.scheduleControl.gridHoursLevels.RowDefinitions.Clear();
            driverDutyScheduleControl.ScheduleControl.gridHoursLevels.RowDefinitions.Clear();
            vehicleDutyScheduleControl.ScheduleControl.gridHoursLevels.RowDefinitions.Clear();

            SetHorizontalScroll(0);
            SetTripsVerticalScroll(0);

            tripsScheduleControl.ResetNodesLabels();

            // The trips canvas is emptied with ClearChildrenFast and the duty canvases with
            // ClearChildren, before their designer collections are cleared.
            tripsScheduleControl.scheduleControl.CanvasArea.ClearChildrenFast();
            driverDutyScheduleControl.ScheduleControl.CanvasArea.ClearChildren();
            vehicleDutyScheduleControl.ScheduleControl.CanvasArea.ClearChildren();
            
            tripsScheduleControl.scheduleControl.TripsDesignerElements.Clear();
            tripsScheduleControl.scheduleControl.DesignerElements.Clear();
            tripsScheduleControl.scheduleControl.GroupDesignerElements.Clear();

            driverDutyScheduleControl.ScheduleControl.DesignerElements.Clear();
            driverDutyScheduleControl.ScheduleControl.TripsDesignerElements.Clear();
            driverDutyScheduleControl.ScheduleControl.GroupDesignerElements.Clear();
            
            vehicleDutyScheduleControl.ScheduleControl.DesignerElements.Clear();
            vehicleDutyScheduleControl.ScheduleControl.TripsDesignerElements.Clear();
            vehicleDutyScheduleControl.ScheduleControl.GroupDesignerElements.Clear();

            tripsScheduleControl.scheduleControl.ResetHoursWidth();
            driverDutyScheduleControl.ScheduleControl.ResetHoursWidth();
            vehicleDutyScheduleControl.ScheduleControl.ResetHoursWidth();
        }

        public List<SelectedWorkBlock> GetVehicleDutiesSelectedWorkBlocks()
        {
            return vehicleDutyScheduleControl.dutyControl.GetSelectedWorkblocks();
        }

        /// <summary>
        /// First relief point found in the vehicle panel, or -1 with both ids -1.
        /// </summary>
        public int GetVehicleDutiesReliefPointTime(out int vehicleDutyId, out int workBlockId)
        {
            return GetReliefPointTime(VehicleDutyScheduleControl, out vehicleDutyId, out workBlockId);
        }

        /// <summary>
        /// Same search as the vehicle version, over the driver panel's designer elements.
        /// </summary>
        public int GetDriverDutiesReliefPointTime(out int driverDutyId, out int workBlockId)
        {
            return GetReliefPointTime(DriverDutyScheduleControl, out driverDutyId, out workBlockId);
        }

        public List<SelectedWorkBlock> GetDriverDutiesSelectedWorkBlocks()
        {
            return driverDutyScheduleControl.dutyControl.GetSelectedWorkblocks();
        }

        public List<int> GetSelectedTrips()
        {
            return tripsScheduleControl.GetSelectedTrips();        
        }


        public void ShowHideTripHoursLines(bool isLinesVisible)
        {
            tripsScheduleControl.ShowHideTripHoursLines(isLinesVisible);
        }

        public void ShowHideTripLevelsLines(bool isLinesVisible)
        {
            tripsScheduleControl.ShowHideTripLevelsLines(isLinesVisible);
        }

        public void ShowHideVehicleDutyHoursLines(bool isLinesVisible)
        {
            vehicleDutyScheduleControl.ShowHideHoursLines(isLinesVisible);
        }

        /// <summary>
        /// The edges flag is changed first and positions are recomputed right after.
        /// </summary>
        public void ShowHideVehicleDutyWorkBlockEdges(bool isWorkBlockEdgesVisible)
        {
            vehicleDutyScheduleControl.DutyControl.IsWorkBlockEdgesVisible = isWorkBlockEdgesVisible;
            vehicleDutyScheduleControl.DutyControl.UpdateElementsPositions();
        }

        public void ShowHideDriverDutyHoursLines(bool isLinesVisible)
        {
            driverDutyScheduleControl.ShowHideHoursLines(isLinesVisible);
        }

        public void ShowHideVehicleDutyAllReliefPoints(bool show)
        {
        }


        /// <summary>
        /// Driver version: set the edges flag, then recompute positions.
        /// </summary>
        public void ShowHideDriverDutyWorkBlockEdges(bool isWorkBlockEdgesVisible)
        {
            driverDutyScheduleControl.DutyControl.IsWorkBlockEdgesVisible = isWorkBlockEdgesVisible;
            driverDutyScheduleControl.DutyControl.UpdateElementsPositions();
        }


        /// <summary>
        /// Clears canvas selection in all three panels and refreshes their selection visuals, with
        /// the duty controls given an empty list. It then clears both duty selections.
        /// </summary>
        public void DeselectAll()
        {
            tripsScheduleControl.scheduleControl.DeselectAllInCanvas();
            tripsScheduleControl.UpdateElementsSelectionVisuals();
           
            vehicleDutyScheduleControl.dutyControl.scheduleControl.DeselectAllInCanvas();
            vehicleDutyScheduleControl.dutyControl.UpdateElementsSelectionVisuals(new List<DesignerElementVisualLayer>());
            
            driverDutyScheduleControl.dutyControl.scheduleControl.DeselectAllInCanvas();
            driverDutyScheduleControl.dutyControl.UpdateElementsSelectionVisuals(new List<DesignerElementVisualLayer>());

            ClearDutiesSelection();
        }

        public void ScrollToTop()
        {
            scrollViewer.ScrollToTop();
        }

        #endregion ApplyAll

        #region Control Methods

        /// <summary>
        /// Points the colour dictionary at the scheme's URI. The code expects the colours to be the
        /// first merged dictionary inside this control's first merged dictionary; a different
        /// layout throws on the index. Each panel then applies the same scheme.
        /// </summary>
        public void SetResource(string colorScheme)
        {
            ResourceDictionary resourceDictionary = Resources.MergedDictionaries[0];
            ResourceDictionary colors = resourceDictionary.MergedDictionaries[0];
            colors.Source = ColorSchemeUtils.GetURIForColorScheme(colorScheme);

            tripsScheduleControl.SetResource(colorScheme);
            driverDutyScheduleControl.SetResource(colorScheme);
            vehicleDutyScheduleControl.SetResource(colorScheme);
        }

        /// <summary>
        /// Only adjusts the row heights for the chosen panels.
        /// </summary>
        public void SetView(bool viewDriverDuties, bool viewVehicleDuties, bool viewTrips)
        {
            SetHeight(viewDriverDuties, viewVehicleDuties, viewTrips);
        }

        /// <summary>
        /// Height for each shown panel: the control's ActualHeight less two gaps, divided by the
        /// number of shown panels, less one more gap. Returns 0 when no panel is shown.
        /// </summary>
        public double GetHeight(bool driverDutiesExpander, bool vehicleDutiesExpander, bool tripsExpander)
        {
            if (driverDutiesExpander && !vehicleDutiesExpander && !tripsExpander ||
                !driverDutiesExpander && vehicleDutiesExpander && !tripsExpander ||
                !driverDutiesExpander && !vehicleDutiesExpander && tripsExpander)
            {
                // One panel. Example: ActualHeight 800 gives 800 - 4 - 2 = 794.
                return (ActualHeight - 2 * SpaceBetweenControls) -
                       SpaceBetweenControls;
            }
            if (driverDutiesExpander && vehicleDutiesExpander && !tripsExpander ||
                driverDutiesExpander && !vehicleDutiesExpander && tripsExpander ||
                !driverDutiesExpander && vehicleDutiesExpander && tripsExpander)
            {
                // Two panels. With ActualHeight 800: (800 - 4) / 2 - 2 = 396 each.
                return (ActualHeight - 2 * SpaceBetweenControls) / 2 -
                       SpaceBetweenControls;
            }
            if (driverDutiesExpander && vehicleDutiesExpander && tripsExpander)
            {
                // Three panels. With ActualHeight 800: 796 / 3 - 2 ≈ 263.33 each.
                return (ActualHeight - 2 * SpaceBetweenControls) / 3 -
                       SpaceBetweenControls;
            }
            return 0d;
        }

        /// <summary>
        /// Shown panels get the value from GetHeight and hidden panels get 0. Every case with at
        /// least one panel shown sets _resizeCount to 3, so the next three size-change
        /// notifications are swallowed. With no panel shown, neither the heights nor the count
        /// change.
        /// </summary>
        private void SetHeight(bool driverDutiesExpander, bool vehicleDutiesExpander, bool tripsExpander)
        {
            var height = GetHeight(driverDutiesExpander, vehicleDutiesExpander, tripsExpander);

            if (driverDutiesExpander && !vehicleDutiesExpander && !tripsExpander)
            {
                DriverDutyControlHeight = height;
                VehicleDutyControlHeight = 0d;
                TripsControlHeight = 0d;
                _resizeCount = 3;
            }
            else if (!driverDutiesExpander && vehicleDutiesExpander && !tripsExpander)
            {
                DriverDutyControlHeight = 0d;
                VehicleDutyControlHeight = height;
                TripsControlHeight = 0d;
                 _resizeCount = 3;
            }
            else if (!driverDutiesExpander && !vehicleDutiesExpander && tripsExpander)
            {
                DriverDutyControlHeight = 0d;
                VehicleDutyControlHeight = 0d;
                TripsControlHeight = height;
                 _resizeCount = 3;
            }
            else if (driverDutiesExpander && vehicleDutiesExpander && !tripsExpander)
            {
                VehicleDutyControlHeight = height;
                DriverDutyControlHeight = height;
                TripsControlHeight = 0d;
                 _resizeCount = 3;
            }
            else if (driverDutiesExpander && !vehicleDutiesExpander && tripsExpander)
            {
                DriverDutyControlHeight = height;
                VehicleDutyControlHeight = 0d;
                TripsControlHeight = height;
                 _resizeCount = 3;
            }
            else if (!driverDutiesExpander && vehicleDutiesExpander && tripsExpander)
            {
                DriverDutyControlHeight = 0d;
                VehicleDutyControlHeight = height;
                TripsControlHeight = height;
                 _resizeCount = 3;
            }
            else if (driverDutiesExpander && vehicleDutiesExpander && tripsExpander)
            {
                DriverDutyControlHeight = height;
                VehicleDutyControlHeight = height;
                TripsControlHeight = height;
                 _resizeCount = 3;
            }
        }

        public void SelectDriverDuty(int id)
        {
            driverDutyScheduleControl.SelectDriverDuty(id);
        }

        public void SelectTrips(List<int> tripsIds)
        {
            tripsScheduleControl.SelectTrips(tripsIds);
        }

        /// <summary>
        /// The selected ids are dropped. Only a no-argument change event is raised.
        /// </summary>
        private void WorkBlockSelected(List<int> workBlockIds)
        {
            if (OnWorkBlockSelectedChanged != null) OnWorkBlockSelectedChanged();
        }

        /// <summary>
        /// Records the vehicle panel as last selected before raising the shared duty-selected
        /// event, so listeners can tell the source.
        /// </summary>
        private void VehicleWorkBlockDutySelected(int? dutyId)
        {
            LastSelectedScheduleControl = ScheduleControlTypes.VehicleDuties;
            if (OnWorkBlockDutySelectedChanged != null) OnWorkBlockDutySelectedChanged(dutyId);
        }

        private void DriverWorkBlockDutySelected(int? dutyId)
        {
            LastSelectedScheduleControl = ScheduleControlTypes.DriverDuties;
            if (OnWorkBlockDutySelectedChanged != null) OnWorkBlockDutySelectedChanged(dutyId);
        }

        public void ClearDutiesSelection()
        {
            driverDutyScheduleControl.dutyControl.ClearDutiesSelection();
            vehicleDutyScheduleControl.dutyControl.ClearDutiesSelection();
        }
        
        /// <summary>
        /// With preview on, a WPF GridSplitter shows a preview line and resizes only when released.
        /// The setting is applied to the hours and levels panels of all three schedules.
        /// </summary>
        public void SetResizePreview(bool isChecked)
        {
            SetResizePreview(isChecked, tripsScheduleControl.scheduleControl.gridHoursPanel.Children);
            SetResizePreview(isChecked, tripsScheduleControl.scheduleControl.gridLevelsPanel.Children);
            
            SetResizePreview(isChecked, vehicleDutyScheduleControl.dutyControl.scheduleControl.gridHoursPanel.Children);
            SetResizePreview(isChecked, vehicleDutyScheduleControl.dutyControl.scheduleControl.gridLevelsPanel.Children);
            
            SetResizePreview(isChecked, driverDutyScheduleControl.dutyControl.scheduleControl.gridHoursPanel.Children);
            SetResizePreview(isChecked, driverDutyScheduleControl.dutyControl.scheduleControl.gridLevelsPanel.Children);
        }
        
        /// <summary>
        /// Only GridSplitter children are changed. Other children are skipped.
        /// </summary>
        private void SetResizePreview(bool isChecked, UIElementCollection children)
        {
            foreach (var gridChild in children)
            {
                if (gridChild is GridSplitter)
                {
                    ((GridSplitter) gridChild).ShowsPreview = isChecked;
                }
            }
        }
        #endregion Control Methods

        /// <summary>
        /// Size changes raise OnScheduleControlSizeChanged only when no SetHeight notifications are
        /// pending. Example: after SetHeight sets the count to 3, the next three calls only lower
        /// it to 0 and raise nothing; the fourth raises the event.
        /// </summary>
        private void ScheduleControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (_resizeCount == 0)
            {
                if (OnScheduleControlSizeChanged != null)
                {
                    OnScheduleControlSizeChanged();
                }
            }

            if (_resizeCount > 0)
            {
                _resizeCount--;
            }
        }

        public void ClosePopUp()
        {
            vehicleDutyScheduleControl.ClosePopUp();
            driverDutyScheduleControl.ClosePopUp();
        }

        public void BringThumbsToFront()
        {
            tripsScheduleControl.scheduleControl.BringThumbsToFront();
        }
        #endregion AUX Methods

        #region Internal Procedures

        /// <summary>
        /// Repositions the elements of both duty panels, then of the trips panel.
        /// </summary>
        internal void UpdateAllElementsPositions()
        {
            vehicleDutyScheduleControl.DutyControl.UpdateElementsPositions();
            driverDutyScheduleControl.DutyControl.UpdateElementsPositions();
            tripsScheduleControl.UpdateElementsPositions();
        }

        public void UpdateTripsElementsPositions()
        {
            tripsScheduleControl.UpdateElementsPositions();
        }

        /// <summary>
        /// Both duty panels receive the same list instance.
        /// </summary>
        public void UpdateDutiesSchedulesNodes(List<int> allGraphicNodes)
        {
            VehicleDutyScheduleControl.SchedulesNodes = allGraphicNodes;
            DriverDutyScheduleControl.SchedulesNodes = allGraphicNodes;
        }

        public ValidationPopup StartValidationPopup()
        {
            return StartValidationPopup(false);
        }

        /// <summary>
        /// Creates a popup owned by this container's Owner window. It is shown only when isToShow
        /// is true; otherwise it is returned hidden.
        /// </summary>
        public ValidationPopup StartValidationPopup(bool isToShow)
        {
            ValidationPopup validationPopup = new ValidationPopup {Owner = Owner};
            if (isToShow)
            {
                validationPopup.Show();
            }
            return validationPopup;
        }

        /// <summary>
        /// Finds the earliest and latest times, in seconds, among visible trips and duty work
        /// blocks in rows with height above 0, then turns them into hour columns. On return
        /// firstTime is a start hour, or -1 when nothing was found. lastTime is an end hour, or the
        /// column count when the end falls in the grid's last hour.
        /// </summary>
        public void GetFirstAndLastTimeAndHours(out int firstTime, out int lastTime)
        {
            firstTime = -1;
            lastTime = -1;
            // Only visible trips count, and only while the trips row has height.
            if (TripsControlHeight > 0)
            {
                int firstTimeInTrips, lastTimeInTrips;
                firstTimeInTrips = int.MaxValue;
                lastTimeInTrips = -1;
                foreach (Trip trip in tripsScheduleControl.TripsList.Trips)
                {
                    if (trip.IsVisible)
                    {
                        if (trip.StartTime < firstTimeInTrips)
                        {
                            firstTimeInTrips = trip.StartTime;
                        }
                        if (trip.EndTime > lastTimeInTrips)
                        {
                            lastTimeInTrips = trip.EndTime;
                        }
                    }
                }
                // With no visible trip, firstTime stays -1 and lastTime takes the -1 start value.
                if (firstTimeInTrips != int.MaxValue)
                {
                    firstTime = firstTimeInTrips;
                }
                lastTime = lastTimeInTrips;
            }

            // Duty work block times are merged in through GetDutiesTimes, again only for rows with
            // height.
            if (VehicleDutyControlHeight > 0)
            {
                GetDutiesTimes(vehicleDutyScheduleControl.DutyControl, ref firstTime, ref lastTime);
            }

            if (DriverDutyControlHeight > 0)
            {
                GetDutiesTimes(driverDutyScheduleControl.DutyControl, ref firstTime, ref lastTime);
            }

            // Any start in the first half hour snaps to hour 0.
            if (firstTime > -1 && firstTime <= (30 * 60))
            {
                firstTime = 0;
            }
            
            // Otherwise the start backs off to the previous hour unless it is past the half hour.
            // Examples: 7500 s (2:05) gives Floor(3900/3600) = 1; 9000 s (2:30) is not past the
            // half and gives 1; 9900 s (2:45) gives Floor(2.75) = 2.
            if (firstTime > 0)
            {
                if (firstTime % 3600 > (30 * 60))
                {
                    firstTime = (int)Math.Floor((double)firstTime / 3600);
                }
                else
                {
                    firstTime = (int)Math.Floor((double)(firstTime - 3600) / 3600);
                }
            }
            // Within the last hour of the grid, lastTime becomes the column count and the hour
            // conversion below does not run. Example with 24 columns: any time from 82800 s gives
            // 24.
            if (lastTime > -1 && lastTime >= tripsScheduleControl.scheduleControl.GridHoursPanel.ColumnDefinitions.Count * 3600 - 3600)
            {
                lastTime = tripsScheduleControl.scheduleControl.GridHoursPanel.ColumnDefinitions.Count;
            }
            else if (lastTime < tripsScheduleControl.scheduleControl.GridHoursPanel.ColumnDefinitions.Count * 3600)
            {
                // Otherwise the end moves up to the next hour, with an extra hour when it is
                // exactly on the hour or past the half hour. Examples: 36000 s (10:00) gives 11;
                // 37800 s (10:30) gives Ceiling(10.5) = 11; 38700 s (10:45) gives Ceiling(11.5) =
                // 12. With nothing found, -1 % 3600 is -1 in C#, so lastTime becomes
                // Ceiling(-1/3600.0) = 0.
                if (lastTime % 3600 > (30 * 60) || lastTime % 3600 == 0)
                {
                    lastTime = (int)Math.Ceiling((double)(lastTime + 3600) / 3600);
                }
                else
                {
                    lastTime = (int)Math.Ceiling((double)lastTime / 3600);
                }
            }
        }

        /// <summary>
        /// Finds the earliest start and latest end over every work block of every duty in one
        /// control, skipping null times. These are merged into the caller's values, where -1 means
        /// nothing found yet. Example: a trips start of 25200 and a work block starting at 21600
        /// lower firstTime to 21600.
        /// </summary>
        private void GetDutiesTimes(DutyControlVisualLayer dutyControl, ref int firstTime, ref int lastTime)
        {
            int firstTimeInDuties, lastTimeInDuties;
            firstTimeInDuties = int.MaxValue;
            lastTimeInDuties = -1;

            foreach (Duty duty in dutyControl.Duties)
            {
                foreach (WorkBlock workBlock in duty.WorkBlocks)
                {
                    // A lifted comparison with a null StartTime is already false, so the null test
                    // only guards the cast.
                    if (workBlock.StartTime < firstTimeInDuties && workBlock.StartTime != null)
                    {
                        firstTimeInDuties = (int)workBlock.StartTime;
                    }
                    if (workBlock.EndTime > lastTimeInDuties && workBlock.EndTime != null)
                    {
                        lastTimeInDuties = (int)workBlock.EndTime;
                    }
                }
            }

            // A -1 firstTime takes the duty value only when a work block start was found.
            // Otherwise the smaller of the two wins.
            if (firstTime == -1 && firstTimeInDuties != int.MaxValue)
            {
                firstTime = firstTimeInDuties;
            }
            else if(firstTimeInDuties < firstTime)
            {
                firstTime = firstTimeInDuties;
            }
            // A -1 lastTime takes the duty value even when that is -1 too. Otherwise the larger of
            // the two wins.
            if (lastTime == -1)
            {
                lastTime = lastTimeInDuties;
            }
            else if(lastTimeInDuties > lastTime)
            {
                lastTime = lastTimeInDuties;
            }
        }

        #endregion Internal Procedures

        #region Private

        /// <summary>
        /// Drops drag visuals and drag state, but keeps the pressed flags, level drag state and
        /// drop targets.
        /// </summary>
        private void ClearTemporaryCanvasElements()
        {
            ClearTemporaryCanvasElements(false, false);
        }

        /// <summary>
        /// Resets the cursor, the three panels' temporary canvas elements and all per-drag fields.
        /// The flags select how much more is reset: isMouseUp also ends the work-block press, and
        /// clearLevelsValues also ends any level drag and forgets both drop targets. The mouse-up
        /// handlers pass true for both, and a double-click cancel passes isMouseUp only.
        /// </summary>
        private void ClearTemporaryCanvasElements(bool clearLevelsValues, bool isMouseUp)
        {
            Cursor = Cursors.Arrow;

            tripsScheduleControl.ClearTemporaryCanvasElements();
            vehicleDutyScheduleControl.dutyControl.ClearTemporaryCanvasElements();
            driverDutyScheduleControl.dutyControl.ClearTemporaryCanvasElements();

            // New lists are assigned rather than Clear() being called, so lists already handed to
            // drop events are not emptied here.
            _draggedWorkBlocksIds = new List<int>();
            _draggedTripsIds = new List<int>();
            
            // Restoring the sentinels makes the next work-block drag recompute its rectangle
            // range.
            _moveWorkBlockToVehicleDutyStartTime = int.MaxValue;
            _moveWorkBlockToVehicleDutyEndTime = -1;
            _moveWorkBlockToDriverDutyStartTime = int.MaxValue;
            _moveWorkBlockToDriverDutyEndTime = -1;

            // With both cursors null, drag moves do nothing until UpdateDutyDragImage sets one
            // again.
            _addWorkBlocksCursor = null;
            _addTripsCursor = null;

            _lastRightMouseButtonClickPosition = null;

            if (isMouseUp)
            {
                IsDriverDutyWorkBlockSelectedMousePressed = false;
                IsVehicleDutyWorkBlockSelectedMousePressed = false;
            }

            if (clearLevelsValues)
            {
                IsDriverDutyLevelSelectedMousePressed = false;
                IsVehicleDutyLevelSelectedMousePressed = false;

                _vehicleDutyOverId = -1;
                _driverDutyOverId = -1;
                _draggedLevelDutyId = -1;
            }
        }

        /// <summary>
        /// Draws each listed trip through UpdateTrip. Ids with no matching trip in the trips list
        /// are skipped, and each lookup is a linear Find.
        /// </summary>
        private void DrawTripsNotVisible(List<int> tripsIdsInList)
        {
            //draws the Trips which aren't visible
            TripsList tripsList = tripsScheduleControl.TripsList;
            foreach (int tripId in tripsIdsInList)
            {
                Trip tripInList = tripsList.Trips.Find(t => t.Id == tripId);
                if (tripInList != null)
                {
                    tripsScheduleControl.UpdateTrip(tripInList, true, null, true);
                }
            }
        }

        /// <summary>
        /// Only Trip and RoundTrip elements are redrawn, but IsChanged is cleared for every element
        /// passed in.
        /// </summary>
        private void ReDrawTrip(DesignerElementVisualLayer designerElement)
        {
            switch (designerElement.DesignerElementType)
            {
                case DesignerElementType.Trip:
                case DesignerElementType.RoundTrip:
                    Trip trip = (Trip)designerElement.DomainData;
                    tripsScheduleControl.UpdateTrip(trip, true, null, true);
                    break;
            }
            designerElement.IsChanged = false;
        }

        /// <summary>
        /// Scans the panel's designer elements in order and returns the ReliefPointTime of the
        /// first work block control where it is above -1. The out parameters receive that block's
        /// parent duty id (the parameter is named vehicleDutyId but is used for driver duties too)
        /// and the block's id. A control of any other type gives an empty scan, and the method
        /// returns -1 with both ids -1.
        /// </summary>
        private int GetReliefPointTime(UserControl dutyScheduleControl, out int vehicleDutyId, out int workBlockId)
        {
            vehicleDutyId = -1;
            workBlockId = -1;
            List<DesignerElementVisualLayer> designerElements = new List<DesignerElementVisualLayer>();
            if (dutyScheduleControl is VehicleDutyControl)
            {
                designerElements = ((VehicleDutyControl)dutyScheduleControl).dutyControl.scheduleControl.DesignerElements;
            }
            else if (dutyScheduleControl is DriverDutyControl)
            {
                designerElements = ((DriverDutyControl)dutyScheduleControl).dutyControl.scheduleControl.DesignerElements;
            }
            foreach (DesignerElementVisualLayer designerElement in designerElements)
            {
                if (designerElement.DesignerElementType == DesignerElementType.WorkBlock)
                {
                    WorkBlockControlVisualLayer workBlockControl = (WorkBlockControlVisualLayer)designerElement.UiElement;
                    if (workBlockControl.ReliefPointTime > -1)
                    {
                        var workBlock = workBlockControl.WorkBlock;
                        vehicleDutyId = workBlock.GraphicParentDutyId;
                        workBlockId = workBlock.Id;
                        return workBlockControl.ReliefPointTime;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Splits seconds into whole hours and the remaining whole minutes with integer division,
        /// dropping seconds. Example: 5430 s gives hour 1 and 90 - 60 = 30 minutes. The -1 end
        /// sentinel gives 0 and 0, since C# integer division truncates toward zero.
        /// </summary>
        private void GetHourMin(int time, out int hour, out int min)
        {
            hour = time / 3600;
            min = time / 60 - hour * 60;
            if (hour%60 >= 30)
            {
                min++;
            }
        }


        /// <summary>
        /// Chooses the drag cursor for the panel last selected. The trip cursor needs at least one
        /// selected trip and a trip press. The work-block cursor needs selected work blocks in
        /// either duty panel together with that panel's pressed flag, and both duty cases use the
        /// same test. The singular or plural cursor is read from a TextBlock resource's Cursor.
        /// When the test fails both cursors become null, and any other panel type throws.
        /// </summary>
        private void UpdateDutyDragImage()
        {
            switch (LastSelectedScheduleControl)
            {
                case ScheduleControlTypes.Trips:
                    int w = tripsScheduleControl.scheduleControl.NumberSelectedTrips;
                    if (w > 0 && IsTripSelectedMousePressed)
                    {
                        _addTripsCursor = w > 1
                                              ? ((TextBlock) Resources["CursorTrips"]).Cursor
                                              : ((TextBlock) Resources["CursorTrip"]).Cursor;
                    }
                    else
                    {
                        _addWorkBlocksCursor = null;
                        _addTripsCursor = null;
                    }
                    break;
                case ScheduleControlTypes.VehicleDuties:
                    decimal n = driverDutyScheduleControl.dutyControl.scheduleControl.NumberSelectedWorkBlocksDuties;
                    decimal v = vehicleDutyScheduleControl.dutyControl.scheduleControl.NumberSelectedWorkBlocksDuties;
                    if ((n > 0 && IsDriverDutyWorkBlockSelectedMousePressed) ||
                        (v > 0 && IsVehicleDutyWorkBlockSelectedMousePressed))
                    {
                        _addWorkBlocksCursor = v > 1
                                                   ? ((TextBlock) Resources["CursorWorkBlocks"]).Cursor
                                                   : ((TextBlock) Resources["CursorWorkBlock"]).Cursor;
                    }
                    else
                    {
                        _addWorkBlocksCursor = null;
                        _addTripsCursor = null;
                    }
                    break;
                case ScheduleControlTypes.DriverDuties:
                    n = driverDutyScheduleControl.dutyControl.scheduleControl.NumberSelectedWorkBlocksDuties;
                    v = vehicleDutyScheduleControl.dutyControl.scheduleControl.NumberSelectedWorkBlocksDuties;
                    if ((n > 0 && IsDriverDutyWorkBlockSelectedMousePressed) ||
                        (v > 0 && IsVehicleDutyWorkBlockSelectedMousePressed))
                    {
                        _addWorkBlocksCursor = v > 1
                                                   ? ((TextBlock) Resources["CursorWorkBlocks"]).Cursor
                                                   : ((TextBlock) Resources["CursorWorkBlock"]).Cursor;
                    }
                    else
                    {
                        _addWorkBlocksCursor = null;
                        _addTripsCursor = null;
                    }
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Extends the vehicle rectangle range over the selected work blocks and every driver work
        /// block linked to them through shared trips. It lowers the start and raises the end fields
        /// and adds the ids to _draggedWorkBlocksIds. Crew travel time blocks are left out. Returns
        /// whether any other block was found.
        /// </summary>
        private bool GetVehicleDutyRectangleStartEnd(IEnumerable<DesignerElementVisualLayer> selectedWorkBlocks)
        {
            List<Trip> tripsRelated = new List<Trip>();
            List<WorkBlock> workBlocksRelated = new List<WorkBlock>();
            bool hasWorkBlocksSelected = false;
            foreach (DesignerElementVisualLayer mainDesignerElement in selectedWorkBlocks)
            {
                WorkBlock workBlock = (WorkBlock)mainDesignerElement.DomainData;
                // A block already reached through an earlier selected block is not walked again.
                if (!workBlocksRelated.Contains(workBlock))
                {
                    GetVehicleDutyRelatedWorkBlocks(workBlock, ref tripsRelated, ref workBlocksRelated);
                }
            }

            foreach (WorkBlock workBlock in workBlocksRelated)
            {
                if (!workBlock.IsCrewTravelTime)
                {
                    hasWorkBlocksSelected = true;
                    var startTime = workBlock.StartTime;
                    var endTime = workBlock.EndTime;
                    if (startTime != null)
                    {
                        // Only when a block lowers the start do its trips get the chance to lower
                        // it further. Example: a block starting at 28800 with a trip starting at
                        // 28500 gives 28500. A block that does not lower the start has its trips
                        // ignored. The end follows the same rule.
                        if (startTime < _moveWorkBlockToVehicleDutyStartTime && startTime != null)
                        {
                            _moveWorkBlockToVehicleDutyStartTime = (int)startTime;
                            foreach (Trip trip in workBlock.Trips)
                            {
                                if (trip.StartTime < _moveWorkBlockToVehicleDutyStartTime)
                                {
                                    _moveWorkBlockToVehicleDutyStartTime = trip.StartTime;
                                }
                            }
                        }
                    }

                    if (endTime != null)
                    {
                        if (endTime > _moveWorkBlockToVehicleDutyEndTime && endTime != null)
                        {
                            _moveWorkBlockToVehicleDutyEndTime = (int)endTime;
                            foreach (Trip trip in workBlock.Trips)
                            {
                                if (trip.EndTime > _moveWorkBlockToVehicleDutyEndTime)
                                {
                                    _moveWorkBlockToVehicleDutyEndTime = trip.EndTime;
                                }
                            }
                        }
                    }

                    // The ids include the related driver blocks, not only the selected ones.
                    if (!_draggedWorkBlocksIds.Contains(workBlock.Id))
                    {
                        _draggedWorkBlocksIds.Add(workBlock.Id);
                    }
                }
            }
            return hasWorkBlocksSelected;
        }


        /// <summary>
        /// Driver range: the earliest start and latest end of the selected blocks alone, with no
        /// trip extension and no related-block walk. Crew travel time blocks are skipped, and ids
        /// are added without duplicates. Returns whether any other block was found.
        /// </summary>
        private bool GetDriverDutyRectangleStartEnd(IEnumerable<DesignerElementVisualLayer> selectedWorkBlocks)
        {
            bool hasWorkBlocksSelected = false;
            foreach (DesignerElementVisualLayer designerElement in selectedWorkBlocks)
            {
                WorkBlock workBlock = (WorkBlock)designerElement.DomainData;
                if (!workBlock.IsCrewTravelTime)
                {
                    hasWorkBlocksSelected = true;
                    var startTime = workBlock.StartTime;
                    var endTime = workBlock.EndTime;
                    if (startTime != null)
                    {
                        if (startTime < _moveWorkBlockToDriverDutyStartTime && startTime != null)
                        {
                            _moveWorkBlockToDriverDutyStartTime = (int) startTime;
                        }
                    }

                    if (endTime != null)
                    {
                        if (endTime > _moveWorkBlockToDriverDutyEndTime && endTime != null)
                        {
                            _moveWorkBlockToDriverDutyEndTime = (int) endTime;
                        }
                    }

                    if (!_draggedWorkBlocksIds.Contains(workBlock.Id))
                    {
                        _draggedWorkBlocksIds.Add(workBlock.Id);
                    }
                }
            }
            return hasWorkBlocksSelected;
        }

        /// <summary>
        /// Depth-first walk from a work block. For each of its trips not seen before, every driver
        /// duty work block carrying the same trip id is added and walked in turn. The trip and
        /// block lists stop repeats and endless recursion. Example: block A with trips 1 and 2, D1
        /// holding trips 1 and 3, D2 holding trip 2 gives D1, then blocks sharing trip 3, then D2,
        /// and finally A.
        /// </summary>
        private void GetVehicleDutyRelatedWorkBlocks(WorkBlock workBlock, ref List<Trip> tripsRelated, ref List<WorkBlock> workBlocksRelated)
        {
            if (workBlock.Trips.Count > 0)
            {
                foreach (Trip trip in workBlock.Trips)
                {
                    if (!tripsRelated.Contains(trip))  //makes sure we go across the tree each trip only once
                    {
                        tripsRelated.Add(trip);
                        foreach (Duty duty in driverDutyScheduleControl.Duties)
                        {
                            foreach (WorkBlock driverWorkBlock in duty.WorkBlocks)
                            {
                                foreach (Trip driverTrip in driverWorkBlock.Trips)
                                {
                                    if (driverTrip.Id == trip.Id) //related with the current trip
                                    {
                                        if (!workBlocksRelated.Contains(driverWorkBlock))
                                        {
                                            workBlocksRelated.Add(driverWorkBlock);
                                            GetVehicleDutyRelatedWorkBlocks(driverWorkBlock, ref tripsRelated, ref workBlocksRelated);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // The starting block is added after the blocks reached from it.
            if (!workBlocksRelated.Contains(workBlock))
            {
                workBlocksRelated.Add(workBlock);
            }
        }
        #endregion Private

        #region Delegates

        public delegate void CreatePeriodicTripsDelegate(List<int> tripsIds);
        public delegate void DriverDutiesListDelegate();
        public delegate void DriverDutyDeselectAllWorkBlocksDelegate();
        public delegate void DriverDutyLevelAddDelegate();
        public delegate void DriverDutyLevelClickDelegate(int levelId);
        public delegate void DriverDutyLevelControlBreakDutyWorkblocksDelegate(int dutyId);
        public delegate void DriverDutyLevelControlGenerateCrewTravelTimesClickDelegate(int dutyId);
        public delegate void DriverDutyLevelControlGenerateNewColorClickDelegate(int dutyId, SolidColorBrush newColor);
        public delegate void DriverDutyLevelControlJoinDutyWorkblocksDelegate(int dutyId);
        public delegate void DriverDutyLevelDeleteClickDelegate(int dutyId);
        public delegate void DriverDutyLevelDoubleClickDelegate(int dutyId);
        public delegate void DriverDutyLevelEditClickDelegate(int dutyId);
        public delegate void DriverDutyLevelJoinWorkBlocksDelegate(int dutyId);
        public delegate void DriverDutyLevelMovedDelegate();
        public delegate void DriverDutyLevelMovedEventDelegate();
        public delegate void DriverDutyWorkBlockBreakDelegate(int dutyId, int time);
        public delegate void DriverDutyWorkBlockCreateDelegate(int dutyId, int startTime, int endTime);
        public delegate void DriverDutyWorkBlockDeleteDelegate();
        public delegate void DriverDutyWorkBlockDeleteDutyDelegate(List<int> workBlockIds);
        public delegate void DriverDutyWorkBlockDeleteTripDelegate(int dutyId, int? workBlockId, int tripId);
        public delegate void DriverDutyWorkBlockDeleteTripsDelegate(int workBlockId);
        public delegate void DriverDutyWorkBlockDisassociateDutyDelegate(List<int> workBlocksIds);
        public delegate void DriverDutyWorkBlockDoubleClickDelegate(int dutyId, int workBlockId);
        public delegate void DriverDutyWorkBlockEditDelegate(int dutyId, int workBlockId);
        public delegate void DriverDutyWorkBlockEditTripDelegate(int dutyId, int workBlockId, int tripId);
        public delegate void DriverDutyWorkBlockInsertCurrentDutyDelegate(List<int> workBlockIds);
        public delegate void DriverDutyWorkBlockInsertNewDutyDelegate(Dictionary<int, List<int>> dutiesWorkBlocks);
        public delegate void DriverDutyWorkBlockResizeCompletedDelegate(int dutyId, int workBlockId, int newtime, bool resizeEnd);
        public delegate void DriverDutyWorkBlockSnapToTripEndDelegate(int dutyId, int workBlockId);
        public delegate void DriverDutyWorkBlockSnapToTripStartDelegate(int dutyId, int workBlockId);
        public delegate void DriverDutyWorkBlockViewTripDelegate(int dutyId, int workBlockId, int tripId);
        public delegate void DriverDutyWorkBlocksJoinDelegate(bool? isStart);
        /// <summary>
        /// Drop of trips on a duty: the target duty id, the dragged trip ids and the panel that
        /// received the drop.
        /// </summary>
        public delegate void DutyAddTripDelegate(int dutyId, List<int> tripsIds, ScheduleControlTypes scheduleControlTypes);
        /// <summary>
        /// dropDutyId is the duty under the pointer on a normal drop. When a dragged level meets a
        /// work block, it is the dragged level's duty, and the type names that level's panel.
        /// </summary>
        public delegate void DutyAddWorkBlockDelegate(int dropDutyId, List<int> workBlocksIds, ScheduleControlTypes scheduleControlTypes);
        /// <summary>
        /// Raised instead of the add delegate when the work blocks were dragged within the panel
        /// they came from.
        /// </summary>
        public delegate void DutyMoveWorkBlockDelegate(int dropDutyId, List<int> workBlocksIds, ScheduleControlTypes scheduleControlTypes);
        public delegate void ElementSelectedDelegate(ScheduleControlTypes scheduleControlTypes);
        public delegate void EmptyTripCreatedDelegate(List<NodeIdTime> tripPassingTimeList);
        public delegate void GridHoursLevelsSizeChangedDelegate(ScheduleControlTypes? scheduleControlType);
        public delegate void InformationPointCreateDelegate(int nodeId, int time);
        public delegate void InformationPointDeleteDelegate(int nodeId, int informationPointId);
        public delegate void InformationPointDoubleClickDelegate(int nodeId, int informationPointId);
        public delegate void InformationPointDragCompletedDelegate(int nodeId, int informationPointId, int time);
        public delegate void MouseWheelRotatedDelegate();
        public delegate void NodeNameDeleteDelegate(int callingNodeId);
        public delegate void NodeNameDoubleClickDelegate(int nodeId);
        public delegate void NodeNameHideDelegate(int nodeId);
        public delegate void NodeNameShowHiddenDelegate(int callingNodeId);
        public delegate void NormalTripCreatedDelegate(List<NodeIdTime> tripPassingTimeList);
        public delegate void PassingTimeDragCompletedDelegate(int time, int passingTimeId, int tripId);
        public delegate void PassingTimeDragDeltaDelegate(string dislocation);
        public delegate void ScheduleControlSizeChanged();
        public delegate void SelectTripsDelegate(List<int> tripsIds, int selectedOption);
        public delegate void SortNodesAutomaticDelegate();
        public delegate void TripCopyDelegate(List<int> tripsIds);
        public delegate void TripCutDelegate(List<int> tripsIds);
        public delegate void TripDeleteDelegate(List<int> tripsIds);
        public delegate void TripDoubleClickDelegate(int tripId);
        public delegate void TripDragCompletedDelegate(int dislocation, int tripId);
        public delegate void TripEditDelegate(int tripsId, bool isReadOnly);
        public delegate void TripPasteDelegate(int time);
        public delegate void TripSelectedChanged();
        public delegate void TripsDragCompletedDelegate(int dislocation, List<int> tripsIds);
        public delegate void TripsLevelAddDelegate();
        public delegate void TripsListDelegate();
        public delegate void VehicleDutiesListDelegate();
        public delegate void VehicleDutyDeselectAllWorkBlocksDelegate();
        public delegate void VehicleDutyLevelActivateDutyWorkBlocksClickDelegate(int dutyId);
        public delegate void VehicleDutyLevelAddDelegate();
        public delegate void VehicleDutyLevelClickDelegate(int levelId);
        public delegate void VehicleDutyLevelControlGenerateNewColorClickDelegate(int dutyId, SolidColorBrush newColor);
        public delegate void VehicleDutyLevelDeactivateDutyWorkBlocksClickDelegate(int dutyId);
        public delegate void VehicleDutyLevelDeleteClickDelegate(int dutyId);
        public delegate void VehicleDutyLevelDoubleClickDelegate(int dutyId);
        public delegate void VehicleDutyLevelEditClickDelegate(int dutyId);
        public delegate void VehicleDutyLevelJoinWorkBlocksDelegate(int dutyId);
        public delegate void VehicleDutyLevelMovedDelegate();
        public delegate void VehicleDutyLevelMovedEventDelegate();
        public delegate void VehicleDutyWorkBlockActivateDelegate(IEnumerable<int> workBlocksIds);
        public delegate void VehicleDutyWorkBlockBreakDelegate(int dutyId, int time);
        public delegate void VehicleDutyWorkBlockCreateDelegate(int dutyId, int startTime, int endTime);
        public delegate void VehicleDutyWorkBlockDeactivateDelegate(IEnumerable<int> workBlocksIds);
        public delegate void VehicleDutyWorkBlockDeleteDelegate();
        public delegate void VehicleDutyWorkBlockDeleteDutyDelegate(List<int> workBlockIds);
        public delegate void VehicleDutyWorkBlockDeleteTripDelegate(int dutyId, int workBlockId, int tripId);
        public delegate void VehicleDutyWorkBlockDeleteTripsDelegate(int workBlocksId);
        public delegate void VehicleDutyWorkBlockDisassociateDutyDelegate(List<int> workBlocksIds);
        public delegate void VehicleDutyWorkBlockDoubleClickDelegate(int dutyId, int workBlockId, int? otherDutyId);
        public delegate void VehicleDutyWorkBlockEditDelegate(int dutyId, int workBlockId);
        public delegate void VehicleDutyWorkBlockEditTripDelegate(int dutyId, int workBlockId, int tripId);
        public delegate void VehicleDutyWorkBlockInsertCurrentDutyDelegate(List<int> workBlockIds);
        public delegate void VehicleDutyWorkBlockInsertNewDutyDelegate(List<int> workBlockIds);
        public delegate void VehicleDutyWorkBlockResizeCompletedDelegate(int dutyId, int workBlockId, int newTime, bool resizeEnd);
        public delegate void VehicleDutyWorkBlockSelectedDelegate(List<int> workBlocksIds);
        public delegate void VehicleDutyWorkBlockSnapToTripEndDelegate(int dutyId, int workBlockId);
        public delegate void VehicleDutyWorkBlockSnapToTripStartDelegate(int dutyId, int workBlockId);
        public delegate void VehicleDutyWorkBlockViewTripDelegate(int dutyId, int workBlockId, int tripId);
        public delegate void VehicleDutyWorkBlocksJoinDelegate(bool? isStart);
        public delegate void WorkBlockDutySelectedChanged(int? dutyId);
        public delegate void WorkBlockSelectedChanged();

        #endregion Delegates
    }
}
