/*
 * Hosts a schedule control declared in XAML (`scheduleControl`) and layers duty and work-block
 * editing on top of it. The constructor loads the XAML, hooks mouse handlers onto the schedule's
 * canvas area, adds a single relief-point visual to that canvas and registers keyboard shortcuts
 * as routed command bindings. The fields hold per-gesture state shared by those handlers: resize,
 * insert, add-trip, level drag and selection. Host code reads data through the properties and
 * reacts through the many public events. Several collection properties create their backing object
 * on first read, so callers get an empty collection rather than null.
 */
namespace Dradetro.GraphicElements.Controls.Duties
{
    public partial class DutyControlVisualLayer : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector
    {
        /// <summary>
        /// Static, so the value is the same for every instance and can be read without a control
        /// instance.
        /// </summary>
        public static int WorkBlockControlMinSize
        {
            get
            {
                return _workBlockControlMinSize;
            }
        }

        public bool IsInsertingWorkBlock
        {
            get
            {
                return this._isInsertingWorkBlock;
            }
            set
            {
                this._isInsertingWorkBlock = value;
            }
        }

        public ScheduleControlTypes ScheduleControlType
        {
            get;
            set;
        }

        public ScheduleControlVisualLayer ScheduleControl
        {
            get
            {
                return scheduleControl;
            }
        }

        /// <summary>
        /// Returns the schedule control's own grid object rather than a copy, so changes to its
        /// rows or children show up in the displayed levels.
        /// </summary>
        public System.Windows.Controls.Grid GridLevelsPanel
        {
            get
            {
                return scheduleControl.gridLevelsPanel;
            }
        }

        public bool IsDrawingWorkBlock
        {
            get;
            set;
        }

        /// <summary>
        /// Creates the list on first read, so this getter never returns null. Assigning null and
        /// then reading gives a fresh empty list, not the one assigned before.
        /// </summary>
        public System.Collections.Generic.List<Dradetro.GraphicElements.Controls.Duties.Model.Duty> Duties
        {
            get
            {
                if (this._duties == null)
                {
                    this._duties = new System.Collections.Generic.List<Dradetro.GraphicElements.Controls.Duties.Model.Duty>();
                }
                return this._duties;
            }
            set
            {
                this._duties = value;
            }
        }

        /// <summary>
        /// A deferred LINQ query rather than a snapshot. Each enumeration re-reads `IsSelected` on
        /// the schedule's designer elements, so the results follow the current selection. Changing
        /// that collection while enumerating is subject to the collection's own rules.
        /// </summary>
        public System.Collections.Generic.IEnumerable<DesignerElementVisualLayer> SelectedItems
        {
            get
            {
                return System.Linq.Enumerable.Where(scheduleControl.DesignerElements, item => item.IsSelected);
            }
        }

        /// <summary>
        /// Unlike `Duties`, this has no lazy creation and stays null until a caller assigns it.
        /// </summary>
        public System.Collections.Generic.List<int> SchedulesNodes
        {
            get;
            set;
        }

        /// <summary>
        /// Font sizes in points: 7 small, 5 smaller and 10 big.
        /// </summary>
        private const int DutySmallFontSize = 7, DutySmallerFontSize = 5, DutyBigFontSize = 10;
        private const double WorkBlockContentMinSize1 = 12, WorkBlockContentMinSize2 = 22;
        /// <summary>
        /// Internal so other types in the assembly can share the same height limit.
        /// </summary>
        internal const double DutyWorkBlockMaxHeight = 50;

        /// <summary>
        /// Keyed by visual instance, so two different visuals never share an entry, even if they
        /// look alike.
        /// </summary>
        private System.Collections.Generic.Dictionary<System.Windows.Media.Visual, long> _uiElementsClicks
                    = new System.Collections.Generic.Dictionary<System.Windows.Media.Visual, long>();
        private System.Collections.ArrayList _backupElementsKeys
                    = new System.Collections.ArrayList();
        private System.Collections.Generic.List<Dradetro.GraphicElements.Controls.Duties.Model.Duty> _duties;
        /// <summary>
        /// Maps an int key to a list of point/colour pairs.
        /// </summary>
        private System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<PointPairColor>> _dutiesPoints;
        private System.Windows.Shapes.Rectangle _rectgTempResize;
        /// <summary>
        /// Nullable, so null separates "not captured" from a real value of 0.
        /// </summary>
        private System.Nullable<double> _resizeWorkBlockStartDragTimePoint;
        /// <summary>
        /// Null when no point has been stored.
        /// </summary>
        private System.Nullable<System.Windows.Point> _resizeWorkBlockOppositeDragPoint;
        private bool _resizeEnd;
        private System.Nullable<double> _rectgTempResizeAutomaticEdgePointX;
        private System.Windows.Controls.Label _lblCurrentPositionInfo;
        private AddTripTemporaryRectangle _rectgAddTripArea;
        private System.Nullable<System.Windows.Point> _lastLeftMouseButtonClickPosition;
        private int _resizeWorkBlockId;
        private int _firstResizeWorkBlockId;
        private int _resizeDutyId;
        /// <summary>
        /// Created eagerly and keyed by int, each key holding its own list of work-block controls.
        /// Being internal, code elsewhere in the assembly can read or change it directly.
        /// </summary>
        internal System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<Dradetro.GraphicElements.Controls.Duties.WorkBlocks.WorkBlockControlVisualLayer>> NodesWbc
            = new System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<Dradetro.GraphicElements.Controls.Duties.WorkBlocks.WorkBlockControlVisualLayer>>();

        private bool _isInsertingWorkBlock;
        private bool _isTwoAdjacentWorkBlockSelected;
        /// <summary>
        /// Internal and nullable, so other types in the assembly can see whether a right-button
        /// position has been recorded.
        /// </summary>
        internal System.Nullable<System.Windows.Point> MouseRightButtonPosition;

        /// <summary>
        /// Public access to the same nullable field used internally. Null means no left-click
        /// position has been stored.
        /// </summary>
        public System.Nullable<System.Windows.Point> LastLeftMouseButtonClickPosition
        {
            get
            {
                return this._lastLeftMouseButtonClickPosition;
            }
            set
            {
                this._lastLeftMouseButtonClickPosition = value;
            }
        }

        /// <summary>
        /// Holds the level control where a level drag began.
        /// </summary>
        private Dradetro.GraphicElements.Controls.Duties.Levels.DutyLevelControl _levelDragStart;
        /// <summary>
        /// Holds the grid splitter last passed over during a level drag.
        /// </summary>
        private System.Windows.Controls.GridSplitter _levelDragLastOverGridSplitter;
        private System.Collections.Generic.List<System.Windows.Controls.GridSplitter> _levelsGridSplitters;
        private System.Windows.Controls.GridSplitter _firstLevelGridSplitter;
        private int _counter;
        private System.Nullable<System.Windows.Point> _newWorkBlockFirstPointClicked;
        internal bool _isHoursOrLevelsZoom;
        /// <summary>
        /// An `OrderedDictionary` keeps insertion order and allows both key and index access. Code
        /// that depends on level order can therefore rely on the order in which entries were added.
        /// </summary>
        private System.Collections.Specialized.OrderedDictionary _levelsHeights;
        /// <summary>
        /// Uses `??` assignment on first read, so the getter never returns null. Setting it to null
        /// makes the next read start a new empty dictionary.
        /// </summary>
        public System.Collections.Specialized.OrderedDictionary LevelsHeights
        {
            get
            {
                return this._levelsHeights ?? (this._levelsHeights = new System.Collections.Specialized.OrderedDictionary());
            }
            set
            {
                this._levelsHeights = value;
            }
        }

        private System.Collections.Specialized.OrderedDictionary _levelsIndexes;
        /// <summary>
        /// Same lazy pattern as `LevelsHeights`, with its own separate dictionary.
        /// </summary>
        public System.Collections.Specialized.OrderedDictionary LevelsIndexes
        {
            get
            {
                return this._levelsIndexes ?? (this._levelsIndexes = new System.Collections.Specialized.OrderedDictionary());
            }
            set
            {
                this._levelsIndexes = value;
            }
        }

        protected bool IsEditingLevel
        {
            get;
            set;
        }

        protected bool IsDraggingLevel
        {
            get;
            set;
        }

        protected bool WasPopupOpened
        {
            get;
            set;
        }

        /// <summary>
        /// Internal so other types in the assembly can read or set the right-button state directly.
        /// </summary>
        internal bool _isRightMouseButtonDown;

        private Dradetro.GraphicElements.Controls.Duties.Model.ContextMenuElements _contextMenuElements;
        private bool _isDriverDuty;
        private bool _isWorkBlockEdgesVisible;
        /// <summary>
        /// Created eagerly, so lookups by int key need no null check on the dictionary itself.
        /// </summary>
        private System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<Dradetro.GraphicElements.Controls.Duties.Model.ReliefPoint>> _reliefPoints
            = new System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<Dradetro.GraphicElements.Controls.Duties.Model.ReliefPoint>>();

        /// <summary>
        /// Readonly: this exact instance is added to the canvas once in the constructor. Replacing
        /// it would leave the added visual and this field pointing at different objects.
        /// </summary>
        private readonly Dradetro.GraphicElements.Controls.Duties.WorkBlocks.ReliefPointControl _reliefPointVisual
            = new Dradetro.GraphicElements.Controls.Duties.WorkBlocks.ReliefPointControl();

        private System.Collections.Generic.List<System.Windows.Media.Visual> _selectionVisuals
            = new System.Collections.Generic.List<System.Windows.Media.Visual>();

        /// <summary>
        /// A struct, so it starts as the pair (0, 0) until assigned, not null.
        /// </summary>
        private System.Collections.Generic.KeyValuePair<int, int> _lastDutyWorkBlock;
        private System.Windows.Point _previousPoint;

        /// <summary>
        /// Setting this also pushes the flag to the add-trip rectangle if one exists at that
        /// moment. A rectangle created later does not receive the value from this setter.
        /// </summary>
        public bool IsWorkBlockEdgesVisible
        {
            get
            {
                return this._isWorkBlockEdgesVisible;
            }
            set
            {
                this._isWorkBlockEdgesVisible = value;
                if (this._rectgAddTripArea != null)
                {
                    this._rectgAddTripArea.IsWorkBlockEdgesVisible = this.IsWorkBlockEdgesVisible;
                }
            }
        }

        public bool IsEmptySpaceReliefPointsVisible
        {
            get;
            set;
        }

        /// <summary>
        /// The order of steps matters here. `InitializeComponent` loads the XAML and assigns
        /// `scheduleControl`, so every line that touches `scheduleControl` must come after it.
        /// `IsEmptySpaceReliefPointsVisible` is given its default of true before loading.
        /// </summary>
        public DutyControlVisualLayer()
        {
            this.IsEmptySpaceReliefPointsVisible = true;
            this.InitializeComponent();
            this.scheduleControl.IsLevelDashed = false;
            // The handlers are attached to the inner canvas area, not to this control, so they see
            // mouse events over the schedule drawing surface.
            scheduleControl.CanvasArea.MouseLeftButtonDown += CanvasAreaMouseLeftButtonDown;
            scheduleControl.CanvasArea.MouseMove += CanvasAreaMouseMove;
            scheduleControl.CanvasArea.MouseLeftButtonUp += CanvasAreaMouseLeftButtonUp;
            scheduleControl.CanvasArea.MouseRightButtonDown += CanvasAreaMouseRightButtonDown;
            scheduleControl.CanvasArea.MouseLeave += CanvasAreaMouseLeave;
            // Sets both click margins on the canvas area to zero.
            scheduleControl.CanvasArea.XClickMargin = 0;
            scheduleControl.CanvasArea.YClickMargin = 0;
            // The relief-point visual is added before `ResetReliefPointControl` runs, so the reset
            // acts on a visual already on the canvas.
            scheduleControl.CanvasArea.AddVisual(_reliefPointVisual);
            ResetReliefPointControl();

            // Each shortcut gets its own `RoutedCommand`, gesture and binding on this control's
            // `CommandBindings`. Routed commands bubble up from the focused element, so these keys
            // work only when keyboard focus is inside this control. A focused child that handles
            // the same gesture first takes precedence. Here Ctrl+A runs
            // `InsertNewDutyCommandExecuted`.
            System.Windows.Input.RoutedCommand insertNewDutyCommand = new System.Windows.Input.RoutedCommand();
            System.Windows.Input.KeyGesture insertNewDutyKeyGesture = new System.Windows.Input.KeyGesture(System.Windows.Input.Key.A, System.Windows.Input.ModifierKeys.Control);
            insertNewDutyCommand.InputGestures.Add(insertNewDutyKeyGesture);
            System.Windows.Input.CommandBinding insertDutyCommandBinding = new System.Windows.Input.CommandBinding(insertNewDutyCommand, InsertNewDutyCommandExecuted);
            this.CommandBindings.Add(insertDutyCommandBinding);

            // Ctrl+B runs `DeleteDutyCommandExecuted`.
            System.Windows.Input.RoutedCommand deleteDutyCommand = new System.Windows.Input.RoutedCommand();
            System.Windows.Input.KeyGesture deleteDutyKeyGesture = new System.Windows.Input.KeyGesture(System.Windows.Input.Key.B, System.Windows.Input.ModifierKeys.Control);
            deleteDutyCommand.InputGestures.Add(deleteDutyKeyGesture);
            System.Windows.Input.CommandBinding deleteDutyCommandBinding = new System.Windows.Input.CommandBinding(deleteDutyCommand, DeleteDutyCommandExecuted);
            this.CommandBindings.Add(deleteDutyCommandBinding);

            // Shift+Delete runs `RemoveDutyCommandExecuted`, a separate handler from the Ctrl+B
            // delete.
            System.Windows.Input.RoutedCommand removeDutyCommand = new System.Windows.Input.RoutedCommand();
            System.Windows.Input.KeyGesture removeDutyKeyGesture = new System.Windows.Input.KeyGesture(System.Windows.Input.Key.Delete, System.Windows.Input.ModifierKeys.Shift);
            removeDutyCommand.InputGestures.Add(removeDutyKeyGesture);
            System.Windows.Input.CommandBinding removeDutyCommandBinding = new System.Windows.Input.CommandBinding(removeDutyCommand, RemoveDutyCommandExecuted);
            this.CommandBindings.Add(removeDutyCommandBinding);

            // Shift+Insert runs `InsertCurrentDutyCommandExecuted`.
            System.Windows.Input.RoutedCommand insertCurrentDutyCommand = new System.Windows.Input.RoutedCommand();
            System.Windows.Input.KeyGesture insertCurrentDutyKeyGesture = new System.Windows.Input.KeyGesture(System.Windows.Input.Key.Insert, System.Windows.Input.ModifierKeys.Shift);
            insertCurrentDutyCommand.InputGestures.Add(insertCurrentDutyKeyGesture);
            System.Windows.Input.CommandBinding insertCurrentDutyCommandBinding = new System.Windows.Input.CommandBinding(insertCurrentDutyCommand, InsertCurrentDutyCommandExecuted);
            this.CommandBindings.Add(insertCurrentDutyCommandBinding);

            // F2 is bound with no modifier keys and runs `RenameDuty_CommandExecuted`.
            System.Windows.Input.RoutedCommand renameDutyCommand = new System.Windows.Input.RoutedCommand();
            System.Windows.Input.KeyGesture renameDutyKeyGesture = new System.Windows.Input.KeyGesture(System.Windows.Input.Key.F2);
            renameDutyCommand.InputGestures.Add(renameDutyKeyGesture);
            System.Windows.Input.CommandBinding renameDutyCommandBinding = new System.Windows.Input.CommandBinding(renameDutyCommand, RenameDuty_CommandExecuted);
            this.CommandBindings.Add(renameDutyCommandBinding);

            // Ctrl+F runs `SnapToTripStart`.
            System.Windows.Input.RoutedCommand snapToTripStartCommand = new System.Windows.Input.RoutedCommand();
            System.Windows.Input.KeyGesture snapToTripStartKeyGesture = new System.Windows.Input.KeyGesture(System.Windows.Input.Key.F, System.Windows.Input.ModifierKeys.Control);
            snapToTripStartCommand.InputGestures.Add(snapToTripStartKeyGesture);
            System.Windows.Input.CommandBinding snapToTripStartCommandBinding = new System.Windows.Input.CommandBinding(snapToTripStartCommand, SnapToTripStart);
            this.CommandBindings.Add(snapToTripStartCommandBinding);

            // Ctrl+G runs `SnapToTripEnd`. No `CanExecute` handler is given for any of these
            // bindings, so WPF treats each command as always executable when it reaches this
            // control.
            System.Windows.Input.RoutedCommand snapToTripEndCommand = new System.Windows.Input.RoutedCommand();
            System.Windows.Input.KeyGesture snapToTripEndKeyGesture = new System.Windows.Input.KeyGesture(System.Windows.Input.Key.G, System.Windows.Input.ModifierKeys.Control);
            snapToTripEndCommand.InputGestures.Add(snapToTripEndKeyGesture);
            System.Windows.Input.CommandBinding snapToTripEndCommandBinding = new System.Windows.Input.CommandBinding(snapToTripEndCommand, SnapToTripEnd);
            this.CommandBindings.Add(snapToTripEndCommandBinding);
        }

        /// <summary>
        /// Each event declared here is a field-like event that stays null until a handler
        /// subscribes, so raising one needs a null check. Their delegate types set the arguments
        /// passed to subscribers.
        /// </summary>
        public event WorkBlockResizeCompletedEventDelegate OnResizeWorkBlockCompletedEventDelegate;

        public event WorkBlockDutySelectedDelegate OnWorkBlockDutySelectedDelegate;

        public event WorkBlockSelectedDelegate OnWorkBlockSelectedDelegate;

        public event WorkBlockCreateDelegate OnWorkBlockCreateDelegate;

        public event WorkBlockActivateDelegate OnWorkBlockActivateDelegate;

        public event WorkBlockDeactivateDelegate OnWorkBlockDeactivateDelegate;

        public event WorkBlockEditDelegate OnWorkBlockEditDelegate;

        public event WorkBlockDoubleClickDelegate OnWorkBlockDoubleClickDelegate;

        public event WorkBlockDeleteDelegate OnWorkBlockDeleteDelegate;

        public event WorkBlocksJoinDelegate OnWorkBlocksJoinDelegate;

        public event WorkBlockBreakDelegate OnWorkBlockBreakDelegate;

        public event WorkBlockDeleteTripDelegate OnWorkBlockDeleteTripDelegate;

        public event WorkBlockViewTripDelegate OnWorkBlockViewTripDelegate;

        public event WorkBlockEditTripDelegate OnWorkBlockEditTripDelegate;

        public event WorkBlockDisassociateDutyDelegate OnWorkBlockDisassociateDutyDelegate;

        public event WorkBlockDeleteTripsDelegate OnWorkBlockDeleteTripsDelegate;

        public event DutiesListDelegate OnDutiesListDelegate;

        public event WorkBlockSnapToTripStartDelegate OnWorkBlockSnapToTripStart;

        public event WorkBlockSnapToTripEndDelegate OnWorkBlockSnapToTripEnd;

        public event WorkBlockMouseEnter OnWorkBlockMouseEnter;

        public event WorkBlockMouseLeave OnWorkBlockMouseLeave;

        public event WorkBlockMouseRightButtonClick OnWorkBlockMouseRightButtonClick;

        public event WorkBlockInsertNewDutyDelegate OnWorkBlockInsertNewDutyDelegate;

        public event WorkBlockDeleteDutyDelegate OnWorkBlockDeleteDutyDelegate;

        public event WorkBlockInsertCurrentDutyDelegate OnWorkBlockInsertCurrentDutyDelegate;

        /// <summary>
        /// Uses the general `ElementSelectedDelegate` type rather than a work-block-specific one.
        /// </summary>
        public event ElementSelectedDelegate OnElementSelected;

        /// <summary>
        /// These level events use the level delegate types, not the work-block ones.
        /// </summary>
        public event LevelClickDelegate OnLevelClickDelegate;

        public event LevelMovedDelegate OnLevelMovedDelegate;

        public event LevelMouseLeftButtonDownDelegate OnLevelMouseLeftButtonDownDelegate;

        public event LevelControlMouseDoubleClickDelegate OnLevelControlMouseDoubleClick;

    }
}
