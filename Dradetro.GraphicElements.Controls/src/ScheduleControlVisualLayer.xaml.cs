namespace Dradetro.GraphicElements.Controls
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Data;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Shapes;
    using GraphicElements.Controls.Trips;
    using GraphicElements.Controls.Trips.Model;
    using Dradetro.GraphicElements.Controls.Duties;
    using Dradetro.GraphicElements.Controls.Duties.Levels;
    using Dradetro.WPF.UI.Controls;

    /// <summary>
    /// Interaction logic for ScheduleControlVisualLayer.xaml
    /// </summary>
    public partial class ScheduleControlVisualLayer : UserControl
    {
        /// <summary>
        /// Default width of the hours column
        /// </summary>
        private static readonly GridLength HoursColumnWidth = new GridLength(250);

        /// <summary>
        /// Grid splitters thickness
        /// </summary>
        private const double GridSplitterThickness = 2.0;

        /// <summary>
        /// The _lbl control type
        /// </summary>
        private TextBlock _lblControlType;

        /// <summary>
        /// The number of columns the control is displaying.
        /// </summary>
        internal int NumberColumns = 32;

        /// <summary>
        /// Represents a collection with all the elements tha are shown in the canvas
        /// </summary>
        internal readonly List<DesignerElementVisualLayer> DesignerElements =
            new List<DesignerElementVisualLayer>();

        /// <summary>
        /// This list is public and is not updated by any member of this class.
        /// </summary>
        public readonly List<DesignerElementVisualLayer> TripsDesignerElements =
            new List<DesignerElementVisualLayer>();

        /// <summary>
        /// Represents dictionary with all the elements that are shown in the canvas per group
        /// </summary>
        internal Dictionary<string, List<DesignerElementVisualLayer>> GroupDesignerElements =
            new Dictionary<string, List<DesignerElementVisualLayer>>();

        /// <summary>
        /// Store the ZIndex that need to be restored when an element is unselected.
        /// </summary>
        private readonly Dictionary<string, int> _itemZindex = new Dictionary<string, int>();

        /// <summary>
        /// The _front visuals
        /// </summary>
        private List<UIElement> _frontVisuals = new List<UIElement>();

        /// <summary>
        /// The hours
        /// </summary>
        internal Dictionary<int, Hour> Hours = new Dictionary<int, Hour>();

        /// <summary>
        /// Initializes a new instance of the <see cref="ScheduleControlVisualLayer"/> class.
        /// </summary>
        public ScheduleControlVisualLayer()
        {
            this.InitializeComponent();

            // This is set before Start, which reads it for every level row.
            RowMinHeight = 4;
            IsLevelsLinesVisible = true;
            IsHoursLinesVisible = true;

            this.CanvasArea = new DrawingCanvas()
                                  {
                                      Name = "CanvasArea",
                                      Background = new SolidColorBrush(System.Windows.Media.Colors.Transparent)
                                  };

            this.GridHoursDashedLines = new Grid()
                                            {
                                                Style =
                                                    (Style)this.Resources[
                                                        "ScheduleControlWorkspaceContent"]
                                            };
            // The dashed-line grids are their own shared-size scopes.
            this.GridHoursDashedLines.SetValue(Grid.IsSharedSizeScopeProperty, true);

            this.GridHoursDashedLinesTopMargin = new Grid()
                                                     {
                                                         Style =
                                                             (Style)this.Resources[
                                                                 "ScheduleControlWorkspaceContent"]
                                                     };
            this.GridHoursDashedLinesTopMargin.SetValue(Grid.IsSharedSizeScopeProperty, true);

            this.GridLevelsDashedLines = new Grid();
            this.GridLevelsDashedLines.SetValue(Grid.IsSharedSizeScopeProperty, true);

            this.gridHoursLevels.Margin = new Thickness(0, 0, 0, 0);
            this.gridLevelsPanel.Margin = new Thickness(0, 0, 0, 0);

            // The line colour is read when lines are drawn. Changing it later does not repaint
            // existing lines.
            this.DashedLineColor = Brushes.Gray;
        }

        /// <summary>
        /// Occurs when [on lower left grid splitter mouse double click delegate].
        /// </summary>
        public event LowerLeftGridSplitterMouseDoubleClickDelegate OnLowerLeftGridSplitterMouseDoubleClickDelegate;

        /// <summary>
        /// Occurs when [on lower left grid splitter drag completed event].
        /// </summary>
        public event LowerLeftGridSplitterDragCompletedDelegate
            OnLowerLeftGridSplitterDragCompletedEvent;

        /// <summary>
        /// Occurs when [on grid hours splitters drag delta event].
        /// </summary>
        public event GridHoursSplittersDragDeltaEventDelegate
            OnGridHoursSplittersDragDeltaEventDelegate;

        /// <summary>
        /// Occurs when [on grid hours splitters drag completed event].
        /// </summary>
        public event GridHoursSplittersDragCompletedEventDelegate
            OnGridHoursSplittersDragCompletedEventDelegate;

        /// <summary>
        /// Occurs when [on grid upper right panel size changed event].
        /// </summary>
        public event GridHoursPanelSizeChangedEventDelegate
            OnGridHoursPanelSizeChangedEventDelegate;

        /// <summary>
        /// Occurs when [on grid lower right panel size changed event].
        /// </summary>
        public event GridHoursLevelsSizeChangedEventDelegate
            OnGridHoursLevelsSizeChangedEventDelegate;

        /// <summary>
        /// Occurs when [on scroll viewer upper right changed event].
        /// </summary>
        public event ScrollViewerHoursChangedEventDelegate OnScrollViewerHoursChangedEventDelegate;

        /// <summary>
        /// Occurs when [on hours dash line mouse move delegate].
        /// </summary>
        public event HoursDashLineMouseMoveDelegate OnHoursDashLineMouseMoveDelegate;

        /// <summary>
        /// Occurs when [on hours dash line mouse left button down delegate].
        /// </summary>
        public event HoursDashLineMouseLeftButtonDownDelegate OnHoursDashLineMouseLeftButtonDownDelegate;

        /// <summary>
        /// Occurs when [on element selected].
        /// </summary>
        public event ElementSelectedDelegate OnElementSelected;

        /// <summary>
        /// Occurs when [on add level delegate].
        /// </summary>
        public event AddLevelDelegate OnAddLevelDelegate;

        /// <summary>
        /// Occurs when [on column0 drag completed delegate].
        /// </summary>
        public event Column0DragCompletedDelegate OnColumn0DragCompletedDelegate;

        /// <summary>
        /// Gets or sets the current size.
        /// </summary>
        /// <value>
        /// The current size.
        /// </value>
        public Size CurrentSize { get; set; }

        /// <summary>
        /// Gets or sets the _front visuals.
        /// </summary>
        /// <value>
        /// The _front visuals.
        /// </value>
        public List<UIElement> FrontVisuals
        {
            get
            {
                return this._frontVisuals;
            }
            set
            {
                this._frontVisuals = value;
            }
        }

        /// <summary>
        /// Gets the grid schedule control.
        /// </summary>
        /// <value>
        /// The grid schedule control.
        /// </value>
        public Grid GridScheduleControl
        {
            get
            {
                return this.gridScheduleControl;
            }
        }

        /// <summary>
        /// Gets the grid hours levels.
        /// </summary>
        /// <value>
        /// The grid hours levels.
        /// </value>
        public Grid GridHoursLevels
        {
            get
            {
                return this.gridHoursLevels;
            }
        }

        /// <summary>
        /// Gets the grid hours panel.
        /// </summary>
        /// <value>
        /// The grid hours panel.
        /// </value>
        public Grid GridHoursPanel
        {
            get
            {
                return this.gridHoursPanel;
            }
        }

        /// <summary>
        /// Gets the grid levels panel.
        /// </summary>
        /// <value>
        /// The grid levels panel.
        /// </value>
        public Grid GridLevelsPanel
        {
            get
            {
                return this.gridLevelsPanel;
            }
        }

        /// <summary>
        /// Gets the sv lower right.
        /// </summary>
        /// <value>
        /// The sv lower right.
        /// </value>
        public ScrollViewer SvLowerRight
        {
            get
            {
                return this.svLowerRight;
            }
        }

        /// <summary>
        /// Gets the grid hours dashed lines.
        /// </summary>
        /// <value>
        /// The grid hours dashed lines.
        /// </value>
        public Grid GridHoursDashedLines
        {
            get; private set;
        }

        /// <summary>
        /// Gets the grid hours dashed lines top margin.
        /// </summary>
        /// <value>
        /// The grid hours dashed lines top margin.
        /// </value>
        public Grid GridHoursDashedLinesTopMargin
        {
            get; private set;
        }

        /// <summary>
        /// Gets the grid levels dashed lines.
        /// </summary>
        /// <value>
        /// The grid levels dashed lines.
        /// </value>
        public Grid GridLevelsDashedLines
        {
            get; private set;
        }

        /// <summary>
        /// Gets the canvas area.
        /// </summary>
        /// <value>
        /// The canvas area.
        /// </value>
        public DrawingCanvas CanvasArea
        {
            get; private set;
        }

        #region Properties

        /// <summary>
        /// Is the width of each type column.
        /// </summary>
        public GridLength CellDefaultLength { get; set; }

        /// <summary>
        /// Is the height of a row where the default is the size of the header row and 33% after that.
        /// </summary>
        public GridLength RowDefaultHeight { get; set; }

        /// <summary>
        /// Minimum width of the duties rows.
        /// </summary>
        public int ColumnsMinWidth { get; set; }

        /// <summary>
        /// Maximum width of the duties rows.
        /// </summary>
        public int ColumnsMaxWidth { get; set; }

        /// <summary>
        /// Minimum height of a type column, because of user zoom out interaction.
        /// </summary>
        public int RowMinHeight { get; set; }

        /// <summary>
        /// Default height of a type column, used to manage split row.
        /// </summary>
        public int RowMinDefaultHeight { get; set; }

        /// <summary>
        /// Maximum height of a type column, because of user zoom out interaction.
        /// </summary>
        public int RowMaxHeight { get; set; }

        /// <summary>
        /// Number of items that compose the header options of the control.
        /// </summary>
        public int NumberItems { get; set; }

        #endregion

        /// <summary>
        /// The dashed line color.
        /// </summary>
        public SolidColorBrush DashedLineColor { get; set; }

        /// <summary>
        /// The dash line is shown in the level
        /// </summary>
        public bool IsLevelDashed { get; set; }

        /// <summary>
        /// Method to return a collection with all the elements that were selected in the control
        /// </summary>
        public IEnumerable<DesignerElementVisualLayer> SelectedItems
        {
            get
            {
                // The query is lazy, so each enumeration reads the current IsSelected values.
                return this.DesignerElements.Where(item => item.IsSelected);
            }
        }

        /// <summary>
        /// Sets tooltip with a string for the control type label.
        /// </summary>
        public string LabelControlTypeTooltip
        {
            set
            {
                this._lblControlType.ToolTip = value;
            }
        }

        /// <summary>
        /// Gets the workblocks.
        /// </summary>
        /// <value>
        /// The workblocks.
        /// </value>
        public IEnumerable<DesignerElementVisualLayer> Workblocks
        {
            get
            {
                return this.DesignerElements.Where(item => item.DesignerElementType == DesignerElementType.WorkBlock);
            }
        }

        /// <summary>
        /// The selected trips
        /// </summary>
        public IEnumerable<DesignerElementVisualLayer> SelectedTrips
        {
            get
            {
                IEnumerable<DesignerElementVisualLayer> selected =
                    this.DesignerElements.Where(
                        item => item.IsSelected && item.DomainData is Trip);

                return selected;
            }

        }

        /// <summary>
        /// Gets the number selected trips.
        /// </summary>
        /// <value>
        /// The number selected trips.
        /// </value>
        public int NumberSelectedTrips
        {
            get
            {
                // Each read enumerates DesignerElements again.
                return Enumerable.Count(SelectedTrips);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is hours lines visible.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is hours lines visible; otherwise, <c>false</c>.
        /// </value>
        public bool IsHoursLinesVisible
        {
            get; set;
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is levels lines visible.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is levels lines visible; otherwise, <c>false</c>.
        /// </value>
        public bool IsLevelsLinesVisible
        {
            get; set;
        }

        /// <summary>
        /// The selected work blocks
        /// </summary>
        public IEnumerable<DesignerElementVisualLayer> SelectedWorkBlocks
        {
            get
            {
                IEnumerable<DesignerElementVisualLayer> selected =
                    this.DesignerElements.Where(
                        item => item.IsSelected && item.DomainData is Duties.Model.WorkBlock);

                return selected;
            }
        }

        /// <summary>
        /// Gets the number of selected work blocks.
        /// </summary>
        /// <value>
        /// The number of selected work blocks.
        /// </value>
        public decimal NumberSelectedWorkBlocksDuties
        {
            get
            {
                // The count is returned as a decimal.
                return Enumerable.Count(SelectedWorkBlocks);
            }
        }

        /// <summary>
        /// The img add level resource name
        /// </summary>
        internal string ImgAddLevelResourceName { get; set; }
        /// <summary>
        /// The label add level resource name
        /// </summary>
        internal string LabelAddLevelResourceName { get; set; }

        /// <summary>
        /// The label control type
        /// </summary>
        internal string LabelControlType { get; set; }

        /// <summary>
        /// Gets or sets the schedule control type.
        /// </summary>
        /// <value>
        /// The type of the schedule control.
        /// </value>
        public ScheduleControlTypes ScheduleControlType
        {
            get; set;
        }

        #region IsZoomInMax Property
        //Propriedade para indicar se chegou ha escala maxima

        /// <summary>
        /// Gets or sets a value indicating if the zoom of the horizontal is in maximum
        /// </summary>
        public bool IsZoomInMax
        {
            get;
            set;
        }

        #endregion

        #region IsZoomOutMin Property
        //Propriedade para indicar se chegou ah escala minima

        /// <summary>
        /// Gets or sets a value indicating if the zoom the horizontal is in minimum
        /// </summary>
        public bool IsZoomOutMin
        {
            get;
            set;
        }

        #endregion

        #region IsLevelsZoomInMax Property

        /// <summary>
        /// Gets or sets a value indicating whether this instance is levels zoom in max.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is levels zoom in max; otherwise, <c>false</c>.
        /// </value>
        public bool IsLevelsZoomInMax
        {
            get;
            set;
        }

        #endregion

        #region IsLevelsZoomOutMin Property

        /// <summary>
        /// Gets or sets a value indicating whether this instance is levels zoom out min.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is levels zoom out min; otherwise, <c>false</c>.
        /// </value>
        public bool IsLevelsZoomOutMin
        {
            get;
            set;
        }

        #endregion

        /// <summary>
        /// This is necessary in order to apply a resize to a column using the mouse right button.  
        /// </summary>
        internal bool StartRightButtonDrag { get; set; }

        internal void Start()
        {
            // These defaults overwrite any values set earlier. CellDefaultLength is used only as
            // the HourLines default column width.
            this.CellDefaultLength = new GridLength(60);
            this.RowDefaultHeight = new GridLength(30);

            this.ColumnsMinWidth = 9;
            this.ColumnsMaxWidth = 1100;
            this.RowMinDefaultHeight = 30;
            this.RowMaxHeight = 500;

            // _lblControlType exists only when LabelControlType is set before Start.
            // LabelControlTypeTooltip needs it, so it must not be set otherwise.
            if (this.LabelControlType != null)
            {
                this._lblControlType = new TextBlock
                                            {
                                                Text = this.Resources[this.LabelControlType].ToString(),
                                                VerticalAlignment = VerticalAlignment.Center,
                                                Margin = new Thickness(5, 0, 0, 0)
                                            };

                this.stackPanelUpperLeft.Children.Add(this._lblControlType);
            }

            // The add-level button is made only when both resource names are set before Start. The
            // "LabelNew" resource must also exist.
            if (this.ImgAddLevelResourceName != null && this.LabelAddLevelResourceName != null)
            {
                var addLevelButton = new ImageButtonLabelControl()
                                        {
                                            ImageSource = (ImageSource)this.Resources[this.ImgAddLevelResourceName],
                                            ToolTip = this.Resources[this.LabelAddLevelResourceName].ToString(),
                                            LabelContent = this.Resources["LabelNew"].ToString(),
                                            Width = Double.NaN,
                                            Height = Double.NaN,
                                            MaxHeight = 24d,
                                            IsMinSet = false,
                                            HorizontalAlignment = HorizontalAlignment.Right,
                                            Margin = new Thickness(0, 0, 5, 0)
                                        };

                addLevelButton.Click += this.AddLevelClick;

                // Column 1 of the upper-left grid is the Auto column, so the button sits right of
                // the label stack panel.
                addLevelButton.SetValue(Grid.ColumnProperty, 1);

                this.gridUpperLeft.Children.Add(addLevelButton);

            }

            // DrawGrids adds the canvas and line grids to the body only when called with true, as
            // here. RefreshHours and UpdateLevels cover later rebuilds.
            this.DrawGrids(true);

            // The spans are set after the columns exist, so the canvas and line grids cover every
            // hour column, including column NumberColumns.
            this.CanvasArea.SetValue(Grid.ColumnSpanProperty, this.NumberColumns + 1);

            this.GridHoursDashedLines.SetValue(Grid.ColumnSpanProperty, this.NumberColumns + 1);
            this.GridHoursDashedLinesTopMargin.SetValue(Grid.ColumnSpanProperty, this.NumberColumns + 1);

            this.GridLevelsDashedLines.SetValue(Grid.ColumnSpanProperty, this.NumberColumns + 1);

            //Controle de scroll
            this.svLowerRight.ScrollChanged += this.ScrollViewerHoursLevelsChanged;
            this.svLowerLeft.ScrollChanged += this.ScrollViewerLevelsChanged;
            this.svUpperRight.ScrollChanged += this.ScrollViewerHoursChanged;

            //Linha inferior ao Hour splits na esquerda, para ser alinhada com as horas
            var linhaInferiorHorasEsquerda = new Line
                                                  {
                                                      Style = (Style)this.Resources["SeparatorLineColor"],
                                                      Uid = "headerBottomLine00",
                                                      Name = "headerBottomLine00",
                                                      X1 = 0,
                                                      Y1 = 0,
                                                      X2 = 1,
                                                      Y2 = 0,
                                                      Stretch = Stretch.Fill,
                                                      VerticalAlignment = VerticalAlignment.Bottom
                                                  };

            linhaInferiorHorasEsquerda.SetValue(Grid.ColumnProperty, 0);
            linhaInferiorHorasEsquerda.SetValue(Grid.RowProperty, 0);

            this.gridScheduleControl.Children.Add(linhaInferiorHorasEsquerda);

            // The body starts scrolled 50 px to the right. The header follows through
            // ScrollViewerHoursLevelsChanged.
            this.svLowerRight.ScrollToHorizontalOffset(50);
        }

        /// <summary>
        /// Scrolls the viewer hours levels changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="ScrollChangedEventArgs"/> instance containing the event data.</param>
        internal void ScrollViewerHoursLevelsChanged(object sender, ScrollChangedEventArgs e)
        {
            // Only real offset changes are copied. Scrolling to an unchanged offset raises no
            // further ScrollChanged, so the viewers settle and do not loop.
            if (e.HorizontalChange != 0)
            {
                this.svUpperRight.ScrollToHorizontalOffset(this.svLowerRight.HorizontalOffset);
            }

            // This runs on every scroll event, including size-only changes, so the passing-time
            // parts of selected trips stay above other visuals.
            this.BringThumbsToFront();
            if (e.VerticalChange != 0)
            {
                this.svLowerLeft.ScrollToVerticalOffset(this.svLowerRight.VerticalOffset);
            }
        }

        /// <summary>
        /// Brings the thumbs to front.
        /// </summary>
        internal void BringThumbsToFront()
        {
            // Each selected trip's group name must be a key in GroupDesignerElements, or the
            // lookup throws.
            foreach (DesignerElementVisualLayer dEl in SelectedTrips)
            {
                string groupName = dEl.GroupName;
                List<DesignerElementVisualLayer> groupElements = this.GroupDesignerElements[groupName];

                foreach (DesignerElementVisualLayer el in groupElements)
                {
                    // Only passing-time markers and their labels are raised. The rest of the
                    // trip's group keeps its z-order.
                    if (el.DesignerElementType == DesignerElementType.PassingTime
                        || el.DesignerElementType == DesignerElementType.PassingTimeLabel)
                    {
                        
                        if (el.UiElement is DrawingVisualFx)
                        { 
                            this.CanvasArea.BringToFront(el.UiElement);
                        }
                        else
                        {
                             this.CanvasArea.BringToFront((UIElement)el.UiElement);
                        }

                    }
                }
            }
        }

        internal void ApplyVirtualCanvas()
        {
        }

        /// <summary>
        /// Scrolls the viewer levels changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="ScrollChangedEventArgs"/> instance containing the event data.</param>
        public void ScrollViewerLevelsChanged(object sender, ScrollChangedEventArgs e)
        {
            // The left level panel drives the body vertically. The body then mirrors back to it,
            // which settles because the offsets already match.
            this.svLowerRight.ScrollToVerticalOffset(this.svLowerLeft.VerticalOffset);
        }

        /// <summary>
        /// Scrolls the viewer hours changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="ScrollChangedEventArgs"/> instance containing the event data.</param>
        public void ScrollViewerHoursChanged(object sender, ScrollChangedEventArgs e)
        {
            // The header drives the body horizontally, and listeners are told after the body has
            // moved.
            this.svLowerRight.ScrollToHorizontalOffset(this.svUpperRight.HorizontalOffset);

            if (this.OnScrollViewerHoursChangedEventDelegate != null)
            {
                this.OnScrollViewerHoursChangedEventDelegate(sender, e);
            }
        }

        /// <summary>
        /// Scrolls the viewer hours change.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="ScrollChangedEventArgs"/> instance containing the event data.</param>
        public void ScrollViewerHoursChange(object sender, ScrollChangedEventArgs e)
        {
            if (e.HorizontalChange != 0)
            {
                this.svUpperRight.ScrollToHorizontalOffset(e.HorizontalOffset);
            }

            if (e.VerticalChange != 0)
            {
                this.svLowerLeft.ScrollToVerticalOffset(e.VerticalOffset);
            }
        }

        /// <summary>
        /// Grids the hours splitters drag delta event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="DragDeltaEventArgs"/> instance containing the event data.</param>
        private void GridHoursSplittersDragDeltaEvent(object sender, DragDeltaEventArgs e)
        {
            if (this.OnGridHoursSplittersDragDeltaEventDelegate != null)
            {
                var gridSplitter = (GridSplitter)sender;

                // The hour and level splitters are all created with ShowsPreview true, so for them
                // DragDelta is never forwarded. Only DragCompleted reports the new size.
                if (!gridSplitter.ShowsPreview)
                {
                    this.OnGridHoursSplittersDragDeltaEventDelegate(sender, e);
                }
            }
        }

        /// <summary>
        /// Grids the hours splitters drag completed event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="DragCompletedEventArgs"/> instance containing the event data.</param>
        private void GridHoursSplittersDragCompletedEvent(object sender, DragCompletedEventArgs e)
        {
            // A right-button drag, or any drag ended while Ctrl is held, applies the dragged
            // column's width to every hour column.
            if (StartRightButtonDrag || Keyboard.Modifiers == ModifierKeys.Control)
            {
                if (sender is GridSplitter)
                {
                    var gs = (GridSplitter)sender;
                    // The column index comes from the splitter name written in DrawGrids as
                    // "grdSplitter{i}". Renaming those splitters makes TryParse fail, and the
                    // width is then not copied to the other columns.
                    string columnNumberString = gs.Name.Substring("grdSplitter".Length);

                    int number;
                    //column index
                    if (Int32.TryParse(columnNumberString, out number))
                    {
                        //Copy values to all columns
                        ColumnDefinitionCollection cDefs = this.gridHoursPanel.ColumnDefinitions;
                        // This includes the fixed margin column. Dragging column 3 to 400 sets
                        // every column to 400 within its own MinWidth and MaxWidth.
                        foreach (ColumnDefinition cDef in cDefs)
                        {
                            cDef.Width = cDefs[number].Width;
                        }

                        // The flag is cleared only when the name parses. Otherwise it stays set
                        // until a later successful copy.
                        this.StartRightButtonDrag = false;
                    }
                }
            }

            // The drag-completed and size-changed listeners are told after any width copy, so they
            // see the final widths.
            if (this.OnGridHoursSplittersDragCompletedEventDelegate != null)
            {
                this.OnGridHoursSplittersDragCompletedEventDelegate(sender, e);
            }

            if (this.OnGridHoursLevelsSizeChangedEventDelegate != null)
            {
                this.OnGridHoursLevelsSizeChangedEventDelegate(this.ScheduleControlType);
            }
        }

        /// <summary>
        /// Lowers the left grid splitter drag completed event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="DragCompletedEventArgs"/> instance containing the event data.</param>
        private void LowerLeftGridSplitterDragCompletedEvent(object sender, DragCompletedEventArgs e)
        {
            if (this.OnLowerLeftGridSplitterDragCompletedEvent != null)
            {
                this.OnLowerLeftGridSplitterDragCompletedEvent(sender, e);
            }

            if (this.OnGridHoursLevelsSizeChangedEventDelegate != null)
            {
                this.OnGridHoursLevelsSizeChangedEventDelegate(this.ScheduleControlType);
            }
        }

        /// <summary>
        /// Lowers the left grid splitter mouse double click.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e1">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void LowerLeftGridSplitterMouseDoubleClick(object sender, RoutedEventArgs e1)
        {
            if (this.OnLowerLeftGridSplitterMouseDoubleClickDelegate != null)
            {
                this.OnLowerLeftGridSplitterMouseDoubleClickDelegate(sender);
            }
        }

        /// <summary>
        /// Grids the hours panel size changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="SizeChangedEventArgs"/> instance containing the event data.</param>
        private void GridHoursPanelSizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (this.OnGridHoursPanelSizeChangedEventDelegate != null)
            {
                Size newSize = e.NewSize;

                // Only width changes are forwarded, and CurrentSize records the width that was
                // last reported.
                if (newSize.Width != this.CurrentSize.Width)
                {
                    this.CurrentSize = e.NewSize;
                    this.OnGridHoursPanelSizeChangedEventDelegate(sender, e);
                }
            }
        }

        /// <summary>
        /// Grids the hours levels size changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="SizeChangedEventArgs"/> instance containing the event data.</param>
        private void GridHoursLevelsSizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (this.OnGridHoursLevelsSizeChangedEventDelegate != null)
            {
                Size newSize = e.NewSize;
                // This compares against CurrentSize without updating it. It depends on
                // GridHoursPanelSizeChanged having stored the width first.
                if (newSize.Width != this.CurrentSize.Width)
                {
                    this.OnGridHoursLevelsSizeChangedEventDelegate(this.ScheduleControlType);
                }
            }
        }

        /// <summary>
        /// Hourses the dash line mouse left button down.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="MouseButtonEventArgs"/> instance containing the event data.</param>
        private void HoursDashLineMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (this.OnHoursDashLineMouseLeftButtonDownDelegate != null)
            {
                this.OnHoursDashLineMouseLeftButtonDownDelegate(sender, e);
            }
        }

        /// <summary>
        /// Hourses the dash line mouse move.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="MouseEventArgs"/> instance containing the event data.</param>
        private void HoursDashLineMouseMove(object sender, MouseEventArgs e)
        {
            if (this.OnHoursDashLineMouseMoveDelegate != null)
            {
                this.OnHoursDashLineMouseMoveDelegate(sender, e);
            }
        }

        /// <summary>
        /// Adds the level click.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void AddLevelClick(object sender, RoutedEventArgs e)
        {
            if (this.OnAddLevelDelegate != null)
            {
                this.OnAddLevelDelegate();
            }
        }

        /// <summary>
        /// Handles the Drag'n'Drop Mouse events to a work block in the level.
        /// </summary>
        /// <param name="firstLevelGridSplitter">The first level grid splitter.</param>
        /// <param name="levelsGridSplitters">The levels grid splitters.</param>
        internal void LevelMouseLeftButtonDown(ref GridSplitter firstLevelGridSplitter,
                                               ref List<GridSplitter> levelsGridSplitters)
        {
            //Pega referência aos separadores de linhas
            if (firstLevelGridSplitter == null)
            {
                // The splitter is looked up by name only once, on the first call, when the ref
                // argument is still null. Later calls reuse the caller's reference.
                foreach (object obj in this.gridScheduleControl.Children)
                {
                    if (obj is GridSplitter)
                    {
                        var gs = (GridSplitter)obj;

                        if (gs.Name.Contains("grdHourPanelRowsSplitter1"))
                        {
                            firstLevelGridSplitter = gs;
                        }
                    }
                }
            }

            UIElementCollection levelChildren = this.gridLevelsPanel.Children;
            // Index 0 of the list is that first splitter, and index k + 1 is the splitter under
            // level row k. LevelDragEnter relies on this offset.
            levelsGridSplitters = new List<GridSplitter> { firstLevelGridSplitter };

            foreach (object obj in levelChildren)
            {
                if (obj is GridSplitter)
                {
                    var gs = (GridSplitter)obj;

                    if (gs.Name.Contains("grdLevelsPanelSplitter"))
                    {
                        levelsGridSplitters.Add(gs);
                    }
                }
            }
        }

        /// <summary>
        /// Mouses the drag enter.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="levelDragStart">The level drag start.</param>
        /// <param name="startIndex">The start index.</param>
        /// <param name="gridSplitterLevelDragLastOver">The grid splitter level drag last over.</param>
        /// <param name="levelsGridSplitters">The levels grid splitters.</param>
        internal void LevelDragEnter(object sender, object levelDragStart, int startIndex, ref GridSplitter gridSplitterLevelDragLastOver, ref List<GridSplitter> levelsGridSplitters)
        {
            // Entering the drag source itself, or the row already highlighted, changes nothing in
            // this branch.
            if (sender != levelDragStart && sender != gridSplitterLevelDragLastOver)
            {
                UIElement uiElementOver = null;
                if (sender is Label)
                {
                    uiElementOver = sender as Label;
                }
                else if (sender is DutyLevelControl)
                {
                    uiElementOver = sender as DutyLevelControl;
                }

                // The previous highlight is reset before a new one is picked, so at most one
                // splitter shows the "Over" style.
                if (gridSplitterLevelDragLastOver != null)
                {
                    gridSplitterLevelDragLastOver.Style =
                        (Style)this.Resources["ScheduleControlGridSplitters"];
                }

                if (uiElementOver != null)
                {
                    //Determinar início e fim de linhas
                    var levelLastOverRow = (int)uiElementOver.GetValue(Grid.RowProperty);

                    // Dragging upward marks the splitter above the target row, at index row.
                    // Dragging downward marks the one below it, at index row + 1. A row past the
                    // splitter list throws.
                    gridSplitterLevelDragLastOver = startIndex > levelLastOverRow
                                                        ? levelsGridSplitters[levelLastOverRow]
                                                        : levelsGridSplitters[levelLastOverRow + 1];
                }

                if (gridSplitterLevelDragLastOver != null)
                {
                    gridSplitterLevelDragLastOver.Style =
                        (Style)this.Resources["ScheduleControlGridSplittersOver"];
                }
            }
            else if (sender == levelDragStart && gridSplitterLevelDragLastOver != null)
            {
                gridSplitterLevelDragLastOver.Style =
                    (Style)this.Resources["ScheduleControlGridSplitters"];
                gridSplitterLevelDragLastOver = null;
            }
        }

        /// <summary>
        /// Grids the splitter column0 drag completed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="DragCompletedEventArgs"/> instance containing the event data.</param>
        private void GridSplitterColumn0DragCompleted(object sender, DragCompletedEventArgs e)
        {
            if (this.OnColumn0DragCompletedDelegate != null)
            {
                this.OnColumn0DragCompletedDelegate();
            }
        }

        /// <summary>
        /// This is called after a filter has been applied with the new number of duties to show
        /// </summary>
        /// <param name="numberColumns">The number columns.</param>
        internal void RefreshHours(int numberColumns)
        {
            // The spans below use the new count plus one, matching the inclusive loop in
            // DrawGrids.
            this.NumberColumns = numberColumns;

            this.CanvasArea.SetValue(Grid.ColumnSpanProperty, this.NumberColumns + 1);
            this.GridHoursDashedLines.SetValue(Grid.ColumnSpanProperty, this.NumberColumns + 1);
            this.GridHoursDashedLinesTopMargin.SetValue(Grid.ColumnSpanProperty, this.NumberColumns + 1);

            this.GridLevelsDashedLines.SetValue(Grid.ColumnSpanProperty, this.NumberColumns + 1);

            // The header is rebuilt from nothing. Splitters, labels and widths are recreated at
            // HoursColumnWidth, and earlier user widths are lost unless SetHoursWidth is called
            // afterwards.
            this.gridHoursPanel.Children.Clear();
            this.gridHoursPanel.RowDefinitions.Clear();
            this.gridHoursPanel.ColumnDefinitions.Clear();
            this.gridHoursLevels.ColumnDefinitions.Clear();
            // The cached hour positions refer to the removed columns, so they are dropped before
            // new ones are made.
            this.Hours.Clear();

            this.DrawGrids(false);
        }

        /// <summary>
        /// Draws the grids.
        /// </summary>
        /// <param name="isToAddGridLines">The is to add grid lines.</param>
        public void DrawGrids(bool isToAddGridLines)
        {
            //add new line in hours panel
            int column = 0;

            // The hours header has a single row. HourLines and the bottom lines all go into row 0.
            var firstRow = new RowDefinition();

            this.gridHoursPanel.RowDefinitions.Add(firstRow);

            // The loop is inclusive, so NumberColumns + 1 hour columns are made, numbered 0 to
            // NumberColumns. The spans set elsewhere use NumberColumns + 1 for this reason.
            for (int i = 0; i <= this.NumberColumns; i++)
            {
                var cDef = new ColumnDefinition
                               {
                                   MinWidth = this.ColumnsMinWidth,
                                   MaxWidth = this.ColumnsMaxWidth,
                                   Width = HoursColumnWidth,
                                   SharedSizeGroup = String.Format("ssgHourColumn{0}", i),
                                   Name = String.Format("UpperRightGridColumn_{0}", i)
                               };

                // Every copy of column i is bound to this header definition, so resizing the
                // header resizes the same hour everywhere.
                var cDefBinding = new Binding("Width") { Source = cDef, Mode = BindingMode.TwoWay };

                this.gridHoursPanel.ColumnDefinitions.Add(cDef);

                var hl = new HourLines
                             {
                                 DefaultColumnWidth = (int)this.CellDefaultLength.Value,
                                 HourLineNumber = i,
                                 Resources = this.Resources
                             };

                // column and i always advance together.
                hl.SetValue(Grid.ColumnProperty, column);

                hl.SetBinding(ColumnDefinition.WidthProperty, cDefBinding);

                this.gridHoursPanel.Children.Add(hl);

                //Linha inferior a cada hour splitter
                var linhaInferiorHoraSplits = new Line
                                                   {
                                                       Style = (Style)this.Resources["SeparatorLineColor"],
                                                       Uid = String.Format("headerBottomLine{0}", i),
                                                       X1 = 0,
                                                       Y1 = 0,
                                                       X2 = 1,
                                                       Y2 = 0,
                                                       Stretch = Stretch.Fill,
                                                       VerticalAlignment = VerticalAlignment.Bottom
                                                   };

                linhaInferiorHoraSplits.SetValue(Grid.ColumnProperty, i);
                linhaInferiorHoraSplits.SetValue(Grid.RowProperty, 0);

                this.gridHoursPanel.Children.Add(linhaInferiorHoraSplits);

                // This body column gets no width of its own. It follows the header column through
                // the shared group and the binding.
                var cDef2 = new ColumnDefinition
                                {
                                    SharedSizeGroup = String.Format("ssgHourColumn{0}", i)
                                };

                cDef2.SetBinding(ColumnDefinition.WidthProperty, cDefBinding);
                this.gridHoursLevels.ColumnDefinitions.Add(cDef2);

                var cDef3 = new ColumnDefinition
                                {
                                    SharedSizeGroup = String.Format("ssgHourColumn{0}", i)
                                };

                cDef3.SetBinding(ColumnDefinition.WidthProperty, cDefBinding);
                this.GridHoursDashedLinesTopMargin.ColumnDefinitions.Add(cDef3);

                var cDef4 = new ColumnDefinition
                {
                    SharedSizeGroup = String.Format("ssgHourColumn{0}", i)
                };

                cDef4.SetBinding(ColumnDefinition.WidthProperty, cDefBinding);
                this.GridHoursDashedLines.ColumnDefinitions.Add(cDef4);

                column++;
            }

            //Margem do splitter Horas <-> Níveis
            var cDef5 = new ColumnDefinition
            {
                MinWidth = 17,
                MaxWidth = 17,
                Width = new GridLength(17),
                SharedSizeGroup = String.Format("ssgHourColumn{0}", this.NumberColumns + 1)
            };

            this.gridHoursPanel.ColumnDefinitions.Add(cDef5);

            var cDef6 = new ColumnDefinition
            {
                SharedSizeGroup = String.Format("ssgHourColumn{0}", this.NumberColumns + 1)
            };

            this.gridHoursLevels.ColumnDefinitions.Add(cDef6);

            //Cria splitter
            for (int i = 0; i <= this.NumberColumns; i++)
            {
                var gsplitter = new GridSplitter
                                    {
                                        Style =
                                            (Style)this.Resources["ScheduleControlGridSplitters"],
                                        Width = GridSplitterThickness,
                                        VerticalAlignment = VerticalAlignment.Stretch,
                                        Name = String.Format("grdSplitter{0}", i),
                                        ResizeDirection = GridResizeDirection.Columns,
                                        ShowsPreview = true
                                    };

                gsplitter.SetValue(Grid.ColumnProperty, i);
                gsplitter.DragCompleted += this.GridHoursSplittersDragCompletedEvent;

                gsplitter.DragDelta += this.GridHoursSplittersDragDeltaEvent;

                gsplitter.MouseMove += this.GridHoursSplittersMouseMoveEvent;

                // These subscriptions sit inside the loop, so the body grid's size handlers are
                // attached once per pass.
                this.gridHoursLevels.SizeChanged += this.GridHoursPanelSizeChanged;
                this.gridHoursLevels.SizeChanged += this.GridHoursLevelsSizeChanged;

                this.gridHoursPanel.Children.Add(gsplitter);
            }

            //Se desenha as levels grid lines
            if (isToAddGridLines)
            {
                this.AddGridLines();
            }
        }

        /// <summary>
        /// Adds the grid lines.
        /// </summary>
        private void AddGridLines()
        {
            //Define que linhas de levels, vão ser ocupadas com o canvas
            this.CanvasArea.SetValue(Grid.RowSpanProperty, this.NumberItems + 1);

            //Define que linhas de levels, vão ser ocupadas com o grid de linhas
            this.GridHoursDashedLines.SetValue(Grid.RowSpanProperty, this.NumberItems + 1);
            this.GridLevelsDashedLines.SetValue(Grid.RowSpanProperty, this.NumberItems + 1);

            //Se desenha as linhas, rows, levels, do lado esquerdo
            for (int i = 0; i < this.NumberItems; i++)
            {
                // Level rows take their sizes from properties set in Start, so Start must have run
                // first. RowDefaultHeight 30 px is used for the new rows.
                var r = new RowDefinition
                            {
                                SharedSizeGroup = String.Format("ssgLevelRow{0}", i),
                                MinHeight = this.RowMinHeight,
                                MaxHeight = this.RowMaxHeight,
                                Height = this.RowDefaultHeight,
                                Name = String.Format("gridLevelsPanelRow{0}", i)
                            };

                //addca RowDefinition ao grid do lado esquerdo
                this.gridLevelsPanel.RowDefinitions.Add(r);

                //Cria binding do height do r
                var rBinding = new Binding("Height") { Source = r };

                //addca RowDefinition ao grid do lado direito
                var r2 = new RowDefinition
                             {
                                 SharedSizeGroup = String.Format("ssgLevelRow{0}", i),
                                 MinHeight = this.RowMinHeight,
                                 MaxHeight = this.RowMaxHeight,
                                 Height = this.RowDefaultHeight,
                                 Name = String.Format("gridHoursLevelsRow{0}", i)
                             };

                r2.SetBinding(RowDefinition.HeightProperty, rBinding);
                this.gridHoursLevels.RowDefinitions.Add(r2);

                //addca RowDefinition ao grid de linhas dos levels
                var r3 = new RowDefinition
                {
                    SharedSizeGroup = String.Format("ssgLevelRow{0}", i)
                };

                r3.SetBinding(RowDefinition.HeightProperty, rBinding);
                this.GridLevelsDashedLines.RowDefinitions.Add(r3);
            }

            // A fixed 17 px trailing row, shared with the body through "ssgLevelRowLayout", keeps
            // the left panel and the body the same total height. It is a row definition like the
            // others, so row counts include it.
            var layoutRow = new RowDefinition
                                {
                                    Height = new GridLength(17),
                                    MinHeight = 17,
                                    MaxHeight = 17,
                                    SharedSizeGroup = "ssgLevelRowLayout"
                                };

            this.gridLevelsPanel.RowDefinitions.Add(layoutRow);

            var layoutRow2 = new RowDefinition
                                 {
                                     SharedSizeGroup = "ssgLevelRowLayout"
                                 };

            this.gridHoursLevels.RowDefinitions.Add(layoutRow2);

            //Level row spliter no grid esquerdo
            {
                int i;
                
                //Adiciona splitters horizontais e linhas do lado direito do grid das levels
                for (i = 0; i < this.NumberItems; i++)
                {
                    this.AddGridSplitter(i);
                }

                //Desenha as linhas hour, das colunas
                this.AddDashLines();

                //Insere as linhas nas hours, das colunas
                this.gridHoursLevels.Children.Add(this.GridHoursDashedLines);
                this.gridHoursLevels.Children.Add(this.GridLevelsDashedLines);

                //Insere as areas de elementos no da hours, levels
                this.gridHoursLevels.Children.Add(this.CanvasArea);
            }
        }

        /// <summary>
        /// Adds the dash lines.
        /// </summary>
        private void AddDashLines()
        {
            // With Stretch Fill, a Y2 of 1 makes each hour line stretch to the full height of the
            // spanned rows. With no levels it stays a zero-length line.
            double yDash = this.NumberItems > 0 ? 1 : 0;

            //Se desenha as linhas, columns, hours, de cima para baixo
            for (int i = 0; i < this.NumberColumns; i++)
            {
                var l3 = new Line
                             {
                                 Stroke = this.DashedLineColor,
                                 StrokeThickness = 1,
                                 Uid = String.Format("hourDashColumn{0}", i),
                                 StrokeDashArray = new DoubleCollection { 5, 5 },
                                 X1 = 0,
                                 Y1 = 0,
                                 X2 = 0,
                                 Y2 = yDash,
                                 Stretch = Stretch.Fill,
                                 HorizontalAlignment = HorizontalAlignment.Right,
                                 Visibility = this.IsHoursLinesVisible ? Visibility.Visible : Visibility.Collapsed
                             };

                l3.SetValue(Grid.ColumnProperty, i);
                l3.MouseMove += this.HoursDashLineMouseMove;
                l3.MouseLeftButtonDown += this.HoursDashLineMouseLeftButtonDown;
                this.GridHoursDashedLines.Children.Add(l3);
            }

            // Level lines are drawn only when IsLevelDashed is set before the grid is built.
            // AddLevel adds them one at a time only when asked.
            if (this.IsLevelDashed)
            {
                double xDash = this.NumberItems > 0 ? 1 : 0;

                for (int i = 0; i < this.NumberItems; i++)
                {
                    this.AddLevelDash(i, xDash);
                }
            }
        }

        /// <summary>
        /// Adds the level dash.
        /// </summary>
        /// <param name="rowNumber">The row number.</param>
        private void AddLevelDash(int rowNumber)
        {
            // The same length rule as the hour lines: 1, stretched across the full width, once any
            // level exists.
            this.AddLevelDash(rowNumber, this.NumberItems > 0 ? 1 : 0);
        }

        /// <summary>
        /// Adds the level dash.
        /// </summary>
        /// <param name="rowNumber">The row number.</param>
        /// <param name="xDash">The x dash.</param>
        private void AddLevelDash(int rowNumber, double xDash)
        {
            var l3 = new Line
                         {
                             Stroke = this.DashedLineColor,
                             StrokeThickness = 1,
                             Uid = String.Format("levelDashColumn{0}", rowNumber),
                             StrokeDashArray = new DoubleCollection { 5, 5 },
                             X1 = 0,
                             Y1 = 0,
                             X2 = xDash,
                             Y2 = 0,
                             Stretch = Stretch.Fill,
                             VerticalAlignment = VerticalAlignment.Center,
                             Visibility = this.IsLevelsLinesVisible ? Visibility.Visible : Visibility.Collapsed
                         };

            // Level lines go into the dashed-lines grid only, in the same row as the level,
            // centred vertically.
            l3.SetValue(Grid.RowProperty, rowNumber);
            
            this.GridLevelsDashedLines.Children.Add(l3);
        }

        /// <summary>
        /// Adds the grid splitter.
        /// </summary>
        /// <param name="i">The i.</param>
        private void AddGridSplitter(int i)
        {
            //gridsplitters

            var gsplitter = new GridSplitter
                                {
                                    Style =
                                        (Style)
                                        this.Resources["ScheduleControlGridSplitters"],
                                    Height = GridSplitterThickness,
                                    VerticalAlignment = VerticalAlignment.Bottom,
                                    HorizontalAlignment = HorizontalAlignment.Stretch,
                                    Name = String.Format("grdLevelsPanelSplitter{0}", i),
                                    ResizeDirection = GridResizeDirection.Rows,
                                    ShowsPreview = true
                                };

            // A z-index of 10 keeps the splitter above the level content placed in the same row of
            // the left panel.
            gsplitter.SetValue(Panel.ZIndexProperty, 10);
            gsplitter.SetValue(Grid.RowProperty, i);

            gsplitter.DragCompleted += this.LowerLeftGridSplitterDragCompletedEvent;

            gsplitter.DragDelta += this.GridHoursSplittersDragDeltaEvent;

            // A double click on a row splitter is reported through
            // OnLowerLeftGridSplitterMouseDoubleClickDelegate.
            gsplitter.AddHandler(MouseDoubleClickEvent,
                                 new RoutedEventHandler(
                                     LowerLeftGridSplitterMouseDoubleClick));

            this.gridLevelsPanel.Children.Add(gsplitter);

            // Each level gets a right-edge separator line in the left panel, in the same row as
            // its splitter. RemoveLevel drops both when that row goes.
            var lineRight = new Line
                                {
                                    Style = (Style)this.Resources["SeparatorLineColor"],
                                    Name = String.Format("grdLevelsPanelRightLine{0}", i),
                                    X1 = 0,
                                    Y1 = 0,
                                    X2 = 0,
                                    Y2 = 1,
                                    Stretch = Stretch.Fill,
                                    HorizontalAlignment = HorizontalAlignment.Right
                                };

            lineRight.SetValue(Grid.ColumnProperty, 0);
            lineRight.SetValue(Grid.RowProperty, i);
            this.gridLevelsPanel.Children.Add(lineRight);
        }

        /// <summary>
        /// Gets the X position coordinate from a time.
        /// </summary>
        /// <param name="time">The time.</param>
        /// <param name="x">The x.</param>
        internal void GetX(int? time, out double x)
        {
            if (!time.HasValue)
            {
                x = -1;
                return;
            }

            // Time is in seconds. For 3725 s this gives hour 1, min 62 and minInHour 2, with 5
            // seconds left over.
            int? hour = time / 3600;
            int? min = time / 60;

            int? hourMin = hour * 60;
            int? minInHour = min - hourMin;

            int? remaind = time % 60;
            // The remainder is an integer, so any leftover second moves the minute up by one. 3725
            // s is placed at 1:03 rather than 1:02.
            if (remaind >= 0.5)
            {
                minInHour += 1;
            }

            // A null time returns -1 above, and GetHourPosition also returns -1 for an hour
            // outside the columns. Callers must treat a negative x as "no position".
            x = GetHourPosition(hour.Value, minInHour.Value);
        }

        /// <summary>
        /// Returns the position in the upper right panel that represents the hour-min
        /// </summary>
        /// <param name="hour">Hour</param>
        /// <param name="min">Min</param>
        internal double GetHourPosition(int hour, int min)
        {
            double position = 0;
            // The Hours cache keeps each hour's left edge and width as they were at its first
            // lookup. Only RefreshHours clears it, so positions taken from the cache reflect the
            // column widths of that first lookup.
            if (Hours.ContainsKey(hour))
            {
                Hour hourStr = Hours[hour];
                // With every column 250 wide, hour 2 at minute 30 gives X 500 plus 250 * 30 / 60,
                // so 625.
                position = hourStr.X + ((hourStr.Width * min) / 60);
            }
            else
            {
                // A hour past the last column definition, including the fixed margin column, or
                // below zero, has no position and is not cached.
                if (this.gridHoursPanel.ColumnDefinitions.Count <= hour || hour < 0)
                {
                    return -1;
                }

                // The left edge is the sum of the widths of all earlier hour columns. Each Width
                // is an absolute pixel GridLength set in DrawGrids.
                for (int i = 0; i < hour; i++)
                {
                    position += this.gridHoursPanel.ColumnDefinitions[i].Width.Value;
                }

                var hourStr = new Hour
                                  {
                                      Width = this.gridHoursPanel.ColumnDefinitions[hour].Width.Value,
                                      X = position
                                  };

                position += this.gridHoursPanel.ColumnDefinitions[hour].Width.Value * min / 60;
                Hours.Add(hour, hourStr);
            }

            return position;
        }

        /// <summary>
        /// Get the pixel position in x position from a int time.
        /// </summary>
        /// <param name="time">The time.</param>
        internal double GetHourPosition(int time)
        {
            // This overload reads the live column widths and never touches the Hours cache. The
            // zoom methods use it because they have just changed the widths.
            int hour = time / 3600;
            int min = (time / 60) - (hour * 60);

            // The remainder is an integer here too, so any leftover second adds a minute, the same
            // as in GetX.
            if (time % 60 >= 0.5)
            {
                min++;
            }

            double position = 0;

            if (this.gridHoursPanel.ColumnDefinitions.Count <= hour || hour < 0)
            {
                return -1;
            }

            for (int i = 0; i < hour; i++)
            {
                position += this.gridHoursPanel.ColumnDefinitions[i].Width.Value;
            }

            position += this.gridHoursPanel.ColumnDefinitions[hour].Width.Value * min / 60;

            return position;
        }

        /// <summary>
        /// Returns hour and minutes from a screen position in the hours grid.
        /// </summary>
        /// <param name="x">X desired position</param>
        /// <param name="pHour">Hour</param>
        /// <param name="pMin">Min</param>
        internal void GetHourMinInPosition(double x, out int pHour, out int pMin)
        {
            // This is the inverse of GetHourPosition, snapped to whole minutes. With columns 250
            // wide, x = 630 gives hour 2 and minute 31, because 130 px over a 250/60 ≈ 4.17 px
            // minute is 31.2.
            double hour = 0;
            double min = 0;
            int colCount = 0;

            double widhtSum = 0;

            // The last column is the fixed 17 px margin column. The walk stops before running past
            // the collection.
            int colLimit = this.gridHoursPanel.ColumnDefinitions.Count - 1;
            // Each whole column to the left of x adds one hour. An x of 0 or less stays in hour 0.
            while (widhtSum + this.gridHoursPanel.ColumnDefinitions[colCount].Width.Value <= x)
            {
                hour++;
                widhtSum += this.gridHoursPanel.ColumnDefinitions[colCount++].Width.Value;
                if (colCount > colLimit)
                {
                    // Once the walk reaches the end of the columns, the minutes are measured
                    // against the column before the margin column.
                    colCount = colLimit - 1;
                    break;
                }
            }

            //minute unit
            double minunitWith = this.gridHoursPanel.ColumnDefinitions[colCount].Width.Value / 60;
            // The walk moves one minute at a time until x falls within half a minute-width of the
            // running edge. This is what rounds to the nearest minute.
            while (!((widhtSum - (minunitWith / 2) <= x) && (x <= widhtSum + (minunitWith / 2))))
            {
                min++;
                widhtSum += minunitWith;
                // Reaching 60 minutes carries into the next hour at minute 0, so the minute never
                // comes back as 60.
                if (min == 60)
                {
                    hour++;
                    min = 0;
                    break;
                }
            }

            pHour = (int)hour;
            pMin = (int)min;
        }

        /// <summary>
        /// Returns hour and minutes frin a time in seconds
        /// </summary>
        /// <param name="time">Time in seconds</param>
        /// <param name="hour">Hour</param>
        /// <param name="min">Min</param>
        public void GetHourMinInIntTime(int time, out int hour, out int min)
        {
            // Same split as GetHourPosition(int). 7290 s gives hour 2 and min 1, and the 30 s
            // remainder bumps it to 2.
            hour = time / 3600;
            min = (time / 60) - (hour * 60);

            if (time % 60 >= 0.5)
            {
                min++;
            }
        }

        /// <summary>
        /// Gets the int time from a position in the screen.
        /// </summary>
        /// <param name="x">X position</param>
        /// <returns>Returns Int Time in seconds</returns>
        internal int GetIntTime(double x)
        {
            int hour;
            int minutes;

            //Find the corresponding hour and min from mouse E.

            //Dobra na mao o valor x e vai uma coluna por vez encontrando a hora, min.
            this.GetHourMinInPosition(x, out hour, out minutes);

            //Returns time in seconds
            return (hour * 3600) + (minutes * 60);
        }

        /// <summary>
        /// Gets the level grid sidebar Y position in the screen, relative to control. And the height of the level in from this position
        /// </summary>
        /// <param name="y">Y position.</param>
        internal int GetLevelIndexInY(double y)
        {
            // Every row counts, including the 17 px layout row. A y below all rows returns the
            // total row count, not a level index.
            int level = 0;
            int row = 0;

            double sum = 0;
            int rowMax = this.gridLevelsPanel.RowDefinitions.Count;

            // A row is counted only while its bottom edge is at or above y. So y exactly on a
            // boundary belongs to the lower row. With rows of 30, y = 30 gives level 1.
            while (row < rowMax && sum + this.gridLevelsPanel.RowDefinitions[row].Height.Value <= y)
            {
                level++;
                sum += this.gridLevelsPanel.RowDefinitions[row++].Height.Value;
            }

            return level;
        }

        /// <summary>
        /// Gets the level grid sidebar Y position in the screen, relative to control. And the height of the level in from this position
        /// </summary>
        /// <param name="y">The y.</param>
        /// <param name="lastLevelHeight">The last level height.</param>
        internal double GetLevelPositionInY(double y, out double lastLevelHeight)
        {
            // This returns the top of the row that contains y and, through lastLevelHeight, that
            // row's height. With rows of 30 and 30, y = 45 returns 30 with a height of 30.
            int level = 0;
            double sum = 0;
            int rowMax = this.gridLevelsPanel.RowDefinitions.Count;

            // The same boundary rule as GetLevelIndexInY: a row whose bottom equals y is skipped.
            while (level < rowMax && sum + this.gridLevelsPanel.RowDefinitions[level].Height.Value <= y)
            {
                sum += this.gridLevelsPanel.RowDefinitions[level++].Height.Value;
            }

            lastLevelHeight = level < rowMax ? this.gridLevelsPanel.RowDefinitions[level].Height.Value : 0;

            return sum;
        }

        /// <summary>
        /// Adds the level.
        /// </summary>
        public void AddLevel()
        {
            this.AddLevel(false);
        }

        /// <summary>
        /// Adds the level.
        /// </summary>
        /// <param name="addLevelDash">if set to <c>true</c> [add level dash].</param>
        public void AddLevel(bool addLevelDash)
        {
            this.NumberItems += 1;

            // The hour dashed lines are first drawn when the first level appears, because before
            // that there were none to span. They are added to the existing GridHoursDashedLines.
            if (this.NumberItems == 1)
            {
                this.AddDashLines();
            }
            else if (addLevelDash)
            {
                this.AddLevelDash(this.NumberItems - 1);
            }

            this.CanvasArea.SetValue(Grid.RowSpanProperty, this.NumberItems);
            this.GridHoursDashedLines.SetValue(Grid.RowSpanProperty, this.NumberItems);
            this.GridLevelsDashedLines.SetValue(Grid.RowSpanProperty, this.NumberItems);

            //Posicion de colocar as levels
            int position = this.gridLevelsPanel.RowDefinitions.Count > 1 ? this.gridLevelsPanel.RowDefinitions.Count - 1 : 0;

            var r = new RowDefinition
                            {
                                SharedSizeGroup = String.Format("ssgLevelRow{0}", this.NumberItems),
                                MinHeight = this.RowMinHeight,
                                MaxHeight = this.RowMaxHeight,
                                Height = this.RowDefaultHeight,
                                Name = String.Format("gridLevelsPanelRow{0}", this.NumberItems)
                            };

            //addca RowDefinition ao grid do lado esquerdo
            this.gridLevelsPanel.RowDefinitions.Insert(position, r);

            //Cria binding do height do r
            var rBinding = new Binding("Height") { Source = r };

            //addca RowDefinition ao grid do lado direito
            var r2 = new RowDefinition
                         {
                             SharedSizeGroup = String.Format("ssgLevelRow{0}", this.NumberItems),
                             MinHeight = this.RowMinHeight,
                             MaxHeight = this.RowMaxHeight,
                             Height = this.RowDefaultHeight,
                             Name = String.Format("gridHoursLevelsRow{0}", this.NumberItems)
                         };

            r2.SetBinding(RowDefinition.HeightProperty, rBinding);
            this.gridHoursLevels.RowDefinitions.Insert(position, r2);

            var r3 = new RowDefinition
                         {
                             SharedSizeGroup = String.Format("ssgLevelRow{0}", this.NumberItems),
                         };

            r3.SetBinding(RowDefinition.HeightProperty, rBinding);

            this.GridLevelsDashedLines.RowDefinitions.Insert(position, r3);

            // The splitter index is the new row's index, NumberItems - 1, which is the position
            // the row was inserted at when the layout row is present.
            this.AddGridSplitter(this.NumberItems - 1);
        }

        /// <summary>
        /// Removes the level.
        /// </summary>
        /// <param name="index">The index.</param>
        internal void RemoveLevel(int index)
        {
            this.NumberItems -= 1;

            // RowSpan must be at least 1, so the span never drops to 0 even after the last level
            // is removed.
            int levelNumber = this.NumberItems <= 1 ? 1 : this.NumberItems;

            this.CanvasArea.SetValue(Grid.RowSpanProperty, levelNumber);

            this.GridHoursDashedLines.SetValue(Grid.RowSpanProperty, levelNumber);
            this.GridLevelsDashedLines.SetValue(Grid.RowSpanProperty, levelNumber);

            // Remove row definitons
            this.gridLevelsPanel.RowDefinitions.RemoveAt(index);

            //Initialize array of elements to be removed.
            var elementsToRemove = new List<UIElement>();
            // Children are only collected in this loop and removed afterwards, because removing
            // from the collection while enumerating it throws.
            foreach (UIElement obj in this.gridLevelsPanel.Children)
            {
                //Retrieves the index number
                var rowIndex = (int)obj.GetValue(Grid.RowProperty);

                //If the element is below the one removed, update the row index
                if (rowIndex > index)
                {
                    obj.SetValue(Grid.RowProperty, rowIndex - 1);
                }
                //If the elment is the one removed, add it to the elements to remove list.
                else if (rowIndex == index)
                {
                    elementsToRemove.Add(obj);
                }
            }

            foreach (UIElement obj in elementsToRemove)
            {
                this.gridLevelsPanel.Children.Remove(obj);
            }

            //remove row definitons
            this.gridHoursLevels.RowDefinitions.RemoveAt(index);

            //init array of elements to remove
            elementsToRemove = new List<UIElement>();
            foreach (UIElement obj in this.gridHoursLevels.Children)
            {
                //fetch index
                int rowIndex = (int)obj.GetValue(Grid.RowProperty);

                //if elm is below the one removed, update row index
                if (rowIndex > index)
                {
                    obj.SetValue(Grid.RowProperty, rowIndex - 1);
                }

                    //if elm is the one removed, add it to the list of elements to remove 
                else if (rowIndex == index)
                {
                    elementsToRemove.Add(obj);
                }
            }

            foreach (UIElement obj in elementsToRemove)
            {
                this.gridLevelsPanel.Children.Remove(obj);
            }

            //remove row definitons
            this.GridLevelsDashedLines.RowDefinitions.RemoveAt(index);
        }

        /// <summary>
        /// Updates the levels.
        /// </summary>
        public void UpdateLevels()
        {
            // The grids are rebuilt from NumberItems. The caller sets NumberItems to the new level
            // count first.
            this.gridLevelsPanel.Children.Clear();
            this.gridLevelsPanel.RowDefinitions.Clear();

            this.gridHoursLevels.Children.Clear();
            this.gridHoursLevels.RowDefinitions.Clear();

            this.GridLevelsDashedLines.Children.Clear();
            this.GridLevelsDashedLines.RowDefinitions.Clear();

            this.GridHoursDashedLines.Children.Clear();
            this.GridHoursDashedLines.RowDefinitions.Clear();

            this.AddGridLines();
        }

        /// <summary>
        /// Clears the levels.
        /// </summary>
        public void ClearLevels()
        {
            // This removes the canvas and line grids from the body as well. Nothing is drawn again
            // until UpdateLevels or a new DrawGrids(true).
            this.gridLevelsPanel.Children.Clear();
            this.gridLevelsPanel.RowDefinitions.Clear();

            this.gridHoursLevels.Children.Clear();
            this.gridHoursLevels.RowDefinitions.Clear();

            this.GridLevelsDashedLines.Children.Clear();
            this.GridLevelsDashedLines.RowDefinitions.Clear();

            this.GridHoursDashedLines.Children.Clear();
            this.GridHoursDashedLines.RowDefinitions.Clear();
        }

        /// <summary>
        /// Grids the hours splitters mouse move event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="MouseEventArgs"/> instance containing the event data.</param>
        private void GridHoursSplittersMouseMoveEvent(object sender, MouseEventArgs e)
        {
            if (e.RightButton == MouseButtonState.Pressed)
            {
                // The next hour-splitter DragCompleted reads this flag to decide whether to copy
                // widths to all columns.
                this.StartRightButtonDrag = true;
            }
        }

        #region GetHoursWidth

        /// <summary>
        /// Gets the hours panel width
        /// </summary>
        /// <returns>Returns an dictionary with a list of each hour column width</returns>
        public List<double> GetHoursWidth()
        {
            var hoursColumnDefinition = new List<double>();
            ColumnDefinitionCollection cDefs = this.gridHoursPanel.ColumnDefinitions;

            foreach (ColumnDefinition cDef in cDefs)
            {
                hoursColumnDefinition.Add(cDef.Width.Value);
            }

            return hoursColumnDefinition;
        }

        internal void SetHoursWidth(List<double> widthList)
        {
            ColumnDefinitionCollection cDefs = this.gridHoursPanel.ColumnDefinitions;

            int cDefsCount = cDefs.Count;

            // Extra entries in widthList are ignored, and if the list is shorter, the remaining
            // columns keep their widths.
            if (cDefsCount > widthList.Count)
            {
                cDefsCount = widthList.Count;
            }

            for (int i = 0; i < cDefsCount; i++)
            {
                double value = widthList[i];

                // A zero or negative width would be an invalid GridLength, so 10 is used instead
                // and MinWidth still applies on top.
                if (value <= 0)
                {
                    value = 10;
                }

                cDefs[i].Width = new GridLength(value);
            }

            // The zoom flags are worked out from the requested list, not from the widths actually
            // applied.
            this.IsHoursMinOrMaxZoom(widthList);
        }

        /// <summary>
        /// Determina se os valores do width correspondem ah escala minima ou maxima
        /// </summary>
        /// <param name="widthList">Lista com a largura de cada hora</param>
        public void IsHoursMinOrMaxZoom(List<double> widthList)
        {
            bool isZoomInMax = true, isZoomOutMin = true;

            foreach (double value in widthList)
            {
                var width = (double)value;

                // Each width is compared with the limits of column 0 only, so all hour columns are
                // assumed to share the same MinWidth and MaxWidth.
                if (width <= this.gridHoursPanel.ColumnDefinitions[0].MinWidth)
                {
                    isZoomOutMin = false;
                }
                else if (width >= this.gridHoursPanel.ColumnDefinitions[0].MaxWidth)
                {
                    isZoomInMax = false;
                }
                else
                {
                    isZoomInMax = false;
                    isZoomOutMin = false;
                }
            }

            if (isZoomInMax)
            {
                this.IsZoomOutMin = true;
                this.IsZoomInMax = false;
            }
            else if (isZoomOutMin)
            {
                this.IsZoomOutMin = false;
                this.IsZoomInMax = true;
            }
            else
            {
                this.IsZoomOutMin = false;
                this.IsZoomInMax = false;
            }
        }

        /// <summary>
        /// Determina se os valores do height correspondem a escala minima ou maxima
        /// </summary>
        /// <param name="widthList">Lista com a largura de cada hora</param>
        public void IsLevelsMinOrMaxZoom(List<double> widthList)
        {
            bool isZoomInMax = true, isZoomOutMin = true;

            foreach (double value in widthList)
            {
                var width = (double)value;

                // This reads RowDefinitions[0], so it needs at least one row. Row 0's limits stand
                // for all level rows.
                if (width <= this.GridLevelsPanel.RowDefinitions[0].MinHeight)
                {
                    isZoomOutMin = false;
                }
                else if (width >= this.GridLevelsPanel.RowDefinitions[0].MaxHeight)
                {
                    isZoomInMax = false;
                }
                else
                {
                    isZoomInMax = false;
                    isZoomOutMin = false;
                }
            }

            if (isZoomInMax)
            {
                this.IsLevelsZoomOutMin = true;
                this.IsLevelsZoomInMax = false;
            }
            else if (isZoomOutMin)
            {
                this.IsLevelsZoomOutMin = false;
                this.IsLevelsZoomInMax = true;
            }
            else
            {
                this.IsLevelsZoomOutMin = false;
                this.IsLevelsZoomInMax = false;
            }
        }

        #endregion

        /// <summary>
        /// Resets the width of the hours.
        /// </summary>
        public void ResetHoursWidth()
        {
            ColumnDefinitionCollection cDefs = this.gridHoursPanel.ColumnDefinitions;
            int cDefinitionsCount = cDefs.Count;
            for (int i = 0; i < cDefinitionsCount; i++)
            {
                // Every column, including the fixed 17 px margin column, is set to
                // HoursColumnWidth (250). The margin column's MaxWidth of 17 still limits its
                // actual size.
                cDefs[i].Width = HoursColumnWidth;
            }
        }

        /// <summary>
        /// Increases the hours zoom.
        /// </summary>
        public void IncreaseHoursZoom()
        {
            this.IsZoomOutMin = false;

            //Conta.
            short widthMax = 0;

            int hour, minutes;
            // The time at the left edge is taken before resizing. After zooming, the header is
            // scrolled back to that same time, and the body follows.
            this.GetHourMinInPosition(this.svUpperRight.HorizontalOffset, out hour, out minutes);

            ColumnDefinitionCollection cDefs = this.gridHoursPanel.ColumnDefinitions;

            foreach (ColumnDefinition cDef in cDefs)
            {
                // Each step grows a column by 25%, so 250 becomes 312.5, capped at MaxWidth (1100
                // after Start).
                double width = cDef.Width.Value * 1.25;

                if (width >= cDef.MaxWidth)
                {
                    widthMax++;
                    cDef.Width = new GridLength(cDef.MaxWidth);
                }
                else
                {
                    cDef.Width = new GridLength(width);
                }
            }

            this.svUpperRight.ScrollToHorizontalOffset(this.GetHourPosition((hour * 3600) + (minutes * 60)));

            // The margin column is already at its maximum and counts every time. The flag is set
            // only when every column hits the cap.
            if (widthMax == cDefs.Count)
            {
                this.IsZoomInMax = true;
            }

            if (this.OnGridHoursLevelsSizeChangedEventDelegate != null)
            {
                this.OnGridHoursLevelsSizeChangedEventDelegate(this.ScheduleControlType);
            }
        }

        /// <summary>
        /// Decreases the hours zoom.
        /// </summary>
        public void DecreaseHoursZoom()
        {
            this.IsZoomInMax = false;

            //Conta.
            short widthMax = 0;

            int hour, minutes;
            this.GetHourMinInPosition(this.svUpperRight.HorizontalOffset, out hour, out minutes);

            ColumnDefinitionCollection cDefs = this.gridHoursPanel.ColumnDefinitions;

            foreach (ColumnDefinition cDef in cDefs)
            {
                // Each step shrinks a column by 25%, so 250 becomes 200, down to MinWidth (9 after
                // Start).
                double width = cDef.Width.Value / 1.25;

                if (width <= cDef.MinWidth)
                {
                    widthMax++;
                    cDef.Width = new GridLength(cDef.MinWidth);
                }
                else
                {
                    cDef.Width = new GridLength(width);
                }
            }

            // The scroll target is read from the live widths, because GetHourPosition(int) skips
            // the cache.
            this.svUpperRight.ScrollToHorizontalOffset(this.GetHourPosition((hour * 3600) + (minutes * 60)));

            if (widthMax == cDefs.Count)
            {
                this.IsZoomOutMin = true;
            }

            if (this.OnGridHoursLevelsSizeChangedEventDelegate != null)
            {
                this.OnGridHoursLevelsSizeChangedEventDelegate(this.ScheduleControlType);
            }
        }

        /// <summary>
        /// Increases the levels zoom.
        /// </summary>
        public void IncreaseLevelsZoom()
        {
            RowDefinitionCollection rDefs = this.gridLevelsPanel.RowDefinitions;
            this.IsLevelsZoomOutMin = false;

            int widthMax = 0;

            foreach (RowDefinition rDef in rDefs)
            {
                // This includes the trailing 17 px layout row, which always counts as capped. The
                // count > 1 check stops a lone layout row from reporting maximum zoom.
                double height = rDef.Height.Value * 1.25;

                if (height >= rDef.MaxHeight)
                {
                    widthMax++;
                    rDef.Height = new GridLength(rDef.MaxHeight);
                }
                else
                {
                    rDef.Height = new GridLength(height);
                }
            }

            if (widthMax == rDefs.Count && rDefs.Count > 1)
            {
                this.IsLevelsZoomInMax = true;
            }

            if (this.OnGridHoursLevelsSizeChangedEventDelegate != null)
            {
                this.OnGridHoursLevelsSizeChangedEventDelegate(this.ScheduleControlType);
            }
        }

        /// <summary>
        /// Decreases the levels zoom.
        /// </summary>
        public void DecreaseLevelsZoom()
        {
            RowDefinitionCollection rDefs = this.gridLevelsPanel.RowDefinitions;
            this.IsLevelsZoomInMax = false;

            short widthMax = 0;

            foreach (RowDefinition rDef in rDefs)
            {
                // Rows shrink by 25% per step, down to RowMinHeight, which is 4 unless changed.
                double height = rDef.Height.Value / 1.25;

                if (height <= rDef.MinHeight)
                {
                    widthMax++;
                    rDef.Height = new GridLength(rDef.MinHeight);
                }
                else
                {
                    rDef.Height = new GridLength(height);
                }
            }

            if (widthMax == rDefs.Count && rDefs.Count > 1)
            {
                this.IsLevelsZoomOutMin = true;
            }

            if (this.OnGridHoursLevelsSizeChangedEventDelegate != null)
            {
                this.OnGridHoursLevelsSizeChangedEventDelegate(this.ScheduleControlType);
            }
        }

        /// <summary>
        /// Selecteds the element.
        /// </summary>
        /// <param name="uiElement">The UI element.</param>
        internal void SelectedElement(UIElement uiElement)
        {
            this.SelectedElement(uiElement, false);
        }

        /// <summary>
        /// Selecteds the element.
        /// </summary>
        /// <param name="uiElement">The UI element.</param>
        /// <param name="changeSelection">if set to <c>true</c> [change selection].</param>
        internal void SelectedElement(UIElement uiElement, bool changeSelection)
        {
            DesignerElementVisualLayer designerElement =
            DesignerElements.Find(u => u.UiElement == uiElement);

            if (designerElement != null)
            {
                if (changeSelection)
                {
                    // With changeSelection, a click flips the selection. A deselected element is
                    // sent back at once, whatever its type.
                    designerElement.IsSelected = !designerElement.IsSelected;

                    if (designerElement.IsSelected == false)
                    {
                        this.CanvasArea.SendBack((UIElement)designerElement.UiElement);
                    }
                }
                else
                {
                    // Without changeSelection, the element is always selected, never toggled off.
                    designerElement.IsSelected = true;
                }

                if (designerElement.DesignerElementType == DesignerElementType.WorkBlock)
                {
                    if (designerElement.IsSelected)
                    {
                        // A work block whose Uid is already recorded in _itemZindex is not raised
                        // again.
                        if (!this._itemZindex.ContainsKey(uiElement.Uid))
                        {
                            this.CanvasArea.BringToFront(uiElement);
                            // Front visuals are raised again after the work block, so they stay
                            // above it.
                            this.UpdateFrontVisuals();
                        }
                    }
                    else if (this._itemZindex.ContainsKey(uiElement.Uid))
                    {
                        //if the element is unselected, restore the ZIndex of the element
                        uiElement.SetValue(Panel.ZIndexProperty, this._itemZindex[uiElement.Uid]);
                        this._itemZindex.Remove(uiElement.Uid);
                    }
                }
            }

            // Listeners are told even when uiElement belongs to no known designer element.
            if (this.OnElementSelected != null)
            {
                this.OnElementSelected();
            }
        }

        /// <summary>
        /// Updates the front visuals.
        /// </summary>
        internal void UpdateFrontVisuals()
        {
            foreach (UIElement item in this._frontVisuals)
            {
                this.CanvasArea.BringToFront(item);
            }
        }

        /// <summary>
        /// Used in the VisitControl, because a visit is composed by a start time and end time, 
        /// which in turn are composed by a Label, Border and Thumb. When the visit is selected all of its components need to be selected
        /// </summary>
        /// <param name="uiElement">The UI element.</param>
        internal void SelectedAllGroupElements(UIElement uiElement)
        {
            DesignerElementVisualLayer designerElement =
            DesignerElements.Find(u => u.UiElement == uiElement);

            if (designerElement != null)
            {
                this.SelectedAllGroupElements(designerElement);
            }
        }

        /// <summary>
        /// Selecteds all group elements.
        /// </summary>
        /// <param name="pDesignerElement">The p designer element.</param>
        internal List<DesignerElementVisualLayer> SelectedAllGroupElements(
            DesignerElementVisualLayer pDesignerElement)
        {
            return this.SelectedAllGroupElements(pDesignerElement, false);
        }

        /// <summary>
        /// Selecteds all group elements.
        /// </summary>
        /// <param name="pDesignerElement">The p designer element.</param>
        /// <param name="changeSelection">if set to <c>true</c> [change selection].</param>
        internal List<DesignerElementVisualLayer> SelectedAllGroupElements(
            DesignerElementVisualLayer pDesignerElement, Boolean changeSelection)
        {
            // The group name must be a key in GroupDesignerElements, or the lookup throws.
            // AddGroupElement is what creates the key.
            string groupName = pDesignerElement.GroupName;
            List<DesignerElementVisualLayer> groupElements =
                this.GroupDesignerElements[groupName];

            foreach (DesignerElementVisualLayer element in groupElements)
            {
                if (changeSelection)
                {
                    element.IsSelected = !element.IsSelected;

                    // With toggling, None and RoundTrip elements keep their visibility. Every
                    // other element shows only while selected.
                    if (element.DesignerElementType != DesignerElementType.None &&
                        element.DesignerElementType != DesignerElementType.RoundTrip)
                    {
                        element.IsVisible = element.IsSelected;
                        element.IsNecessaryUpdatePosition = element.IsSelected;
                    }
                }
                else
                {
                    // Plain selection always shows the whole group and marks it for a position
                    // update.
                    element.IsSelected = true;
                    element.IsVisible = true;
                    element.IsNecessaryUpdatePosition = true;                    
                }                
            }

            if (this.OnElementSelected != null)
            {
                this.OnElementSelected();
            }

            // This returns the stored list itself, not a copy. ClearGroup swaps in a new list, so
            // a list returned earlier keeps its old contents.
            return groupElements;
        }

        /// <summary>
        /// Deselects all elements in canvas.
        /// </summary>
        internal void DeselectAllInCanvas()
        {
            // Every selected element is cleared, and all recorded z-indexes are forgotten without
            // being restored.
            foreach (DesignerElementVisualLayer designerElement in this.SelectedItems)
            {
                designerElement.IsSelected = false;
            }

            this._itemZindex.Clear();
        }

        /// <summary>
        /// Gets the dislocation int time.
        /// </summary>
        /// <param name="dragStartPoint">The drag start point.</param>
        /// <param name="currentPoint">The current point.</param>
        internal int GetDislocationIntTime(double dragStartPoint, Point? currentPoint)
        {
            // A missing pointer position means no movement, so the shift is 0.
            if (!currentPoint.HasValue)
            {
                return 0;
            }

            int startHour, endHour, startMin, endMin;
            // Both ends are snapped to whole minutes before subtracting. The shift is always a
            // multiple of 60 seconds, and it is negative when dragging left.
            this.GetHourMinInPosition(dragStartPoint, out startHour, out startMin);

            int startTime = (startHour * 3600) + (startMin * 60);

            this.GetHourMinInPosition(currentPoint.Value.X, out endHour, out endMin);

            int endTime = (endHour * 3600) + (endMin * 60);

            return endTime - startTime;
        }

        /// <summary>
        /// Gets the dislocation formatted.
        /// </summary>
        /// <param name="dislocationIntTime">The dislocation int time.</param>
        internal string GetDislocation(int dislocationIntTime)
        {
            // The sign is carried by both parts. -5400 s gives hour -1 and min -30, and the
            // Math.Abs calls below drop the sign, so the text shows only the size of the shift.
            int hour = dislocationIntTime / 3600;
            int min = (dislocationIntTime / 60) - (hour * 60);

            int thoursWorked = Math.Abs(hour);
            int thoursWorkedMinutes = Math.Abs(min);

            // If the remaining seconds are 30 or more, add one more minute.
            if (dislocationIntTime % 60 >= 30)
            {
                thoursWorkedMinutes++;
            }

            return GetTimeFormated(thoursWorked, thoursWorkedMinutes);
        }

        /// <summary>
        /// Gets hour and min int time and returns a string with this data formated.
        /// </summary>
        /// <param name="hour">The hour.</param>
        /// <param name="min">The min.</param>
        public static string GetTimeFormated(int hour, int min)
        {
            // "d2" pads to at least two digits. Values of 100 or more print in full, so the text
            // can be wider than five characters.
            string shour = hour.ToString("d2");
            string smin = min.ToString("d2");

            return string.Format("{0}:{1}", shour, smin);
        }

        /// <summary>
        /// Shows the content in position.
        /// </summary>
        /// <param name="contentControl">The content control.</param>
        /// <param name="point">The point.</param>
        /// <param name="content">The content.</param>
        internal void ShowContentInPosition(ContentControl contentControl, Point point, object content)
        {
            contentControl.Content = content;
            this.SetCurrentPosition(contentControl, point);
        }

        /// <summary>
        /// Sets the current position.
        /// </summary>
        /// <param name="uiElement">The UI element.</param>
        /// <param name="point">The point.</param>
        internal void SetCurrentPosition(UIElement uiElement, Point point)
        {
            // The content is placed 10 px right of the point and 5 px above it, so it sits beside
            // the pointer. This only works when the element's parent is a Canvas.
            uiElement.SetValue(Canvas.TopProperty, point.Y - 5);
            uiElement.SetValue(Canvas.LeftProperty, point.X + 10);
        }

        /// <summary>
        /// Shows the hide hours lines.
        /// </summary>
        /// <param name="isLinesVisible">if set to <c>true</c> [is lines visible].</param>
        public void ShowHideHoursLines(bool isLinesVisible)
        {
            this.IsHoursLinesVisible = isLinesVisible;

            foreach (object obj in this.GridHoursDashedLines.Children)
            {
                if (obj is Line)
                {
                    var hDLine = (Line)obj;

                    // Hidden, unlike the Collapsed used when the lines were created, keeps each
                    // line's layout space.
                    hDLine.Visibility = isLinesVisible ? Visibility.Visible : Visibility.Hidden;
                }
            }

            foreach (object obj in this.GridHoursDashedLinesTopMargin.Children)
            {
                if (obj is Line)
                {
                    var hDLine = (Line)obj;

                    hDLine.Visibility = isLinesVisible ? Visibility.Visible : Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// Shows the hide levels lines.
        /// </summary>
        /// <param name="isLinesVisible">if set to <c>true</c> [is lines visible].</param>
        public void ShowHideLevelsLines(bool isLinesVisible)
        {
            this.IsLevelsLinesVisible = isLinesVisible;

            foreach (object obj in this.GridLevelsDashedLines.Children)
            {
                if (obj is Line)
                {
                    var hDLine = (Line)obj;

                    hDLine.Visibility = isLinesVisible ? Visibility.Visible : Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// Gets a menu item that only holds sub items (no command).
        /// </summary>
        internal MenuItem GetMenuItem(string header, string icon)
        {
            return this.GetMenuItem(header, icon, null, null, null, null);
        }

        /// <summary>
        /// Gets the menu item.
        /// </summary>
        /// <param name="header">The header.</param>
        /// <param name="icon">The icon.</param>
        /// <param name="commandParameter">The command parameter.</param>
        /// <param name="localCommand">The local command.</param>
        /// <param name="handler">The handler.</param>
        internal MenuItem GetMenuItem(string header, string icon, object commandParameter, ICommand localCommand, ExecutedRoutedEventHandler handler)
        {
            return this.GetMenuItem(header, icon, null, commandParameter, localCommand, handler);
        }

        /// <summary>
        /// Gets the menu item.
        /// </summary>
        /// <param name="header">The header.</param>
        /// <param name="icon">The icon.</param>
        /// <param name="style">The style.</param>
        /// <param name="commandParameter">The command parameter.</param>
        /// <param name="localCommand">The local command.</param>
        /// <param name="handler">The handler.</param>
        internal MenuItem GetMenuItem(string header, string icon, string style, object commandParameter, ICommand localCommand, ExecutedRoutedEventHandler handler)
        {
            var menuItem = new MenuItem
                                                     {
                                                         Header = this.Resources[header].ToString(),
                                                         Command = localCommand,
                                                         VerticalAlignment = VerticalAlignment.Center,
                                                         IsEnabled = true
                                                     };

            // A null or empty style uses "MenuItemStyle". The header and any style name must be
            // existing resource keys.
            if (string.IsNullOrEmpty(style))
            {
                menuItem.Style = (Style)this.Resources["MenuItemStyle"];
            }
            else
            {
                menuItem.Style = (Style)this.Resources[style];
            }

            // An empty icon name means no icon. Any other name is looked up as an ImageSource and
            // shown at 16 × 16.
            if (icon != string.Empty)
            {
                Image image = this.GetImageFromResource(icon);
                image.Height = 16;
                image.Width = 16;
                menuItem.Icon = image;
            }

            if (commandParameter != null)
            {
                menuItem.CommandParameter = commandParameter;
            }

            // The binding sits on the menu item, so the handler runs only when the command is
            // routed from this item.
            if (handler != null)
            {
                var commandBinding = new CommandBinding { Command = localCommand };
                commandBinding.Executed += handler;
                menuItem.CommandBindings.Add(commandBinding);
            }

            return menuItem;
        }

        /// <summary>
        /// Gets the image from resource.
        /// </summary>
        /// <param name="resourceName">Name of the resource.</param>
        public Image GetImageFromResource(string resourceName)
        {
            var image = new Image
                            {
                                Source =
                                    (ImageSource)this.Resources[resourceName]
                            };

            return image;
        }

        /// <summary>
        /// Sets the resource.
        /// </summary>
        /// <param name="colorScheme">The color scheme.</param>
        internal void SetResource(string colorScheme)
        {
            // This depends on the nested merged dictionaries declared in the XAML. The inner
            // dictionary at [0][0] is the one whose Source is swapped, so changing that nesting
            // breaks the lookup.
            ResourceDictionary rdD = this.Resources.MergedDictionaries[0];
            ResourceDictionary rdD2 = rdD.MergedDictionaries[0];

            rdD2.Source = ColorSchemeUtils.GetURIForColorScheme(colorScheme);

            foreach (object obj in this.gridHoursPanel.Children)
            {
                if (obj is HourLines)
                {
                    var hourLines = (HourLines)obj;

                    // HourLines and header labels get their brushes again here, because they were
                    // assigned when built and do not follow the new dictionary by themselves.
                    hourLines.Resources = this.Resources;

                    foreach (object objH in hourLines.canvasHourLines.Children)
                    {
                        if (objH is Label)
                        {
                            ((Label)objH).Foreground =
                                (SolidColorBrush)this.Resources["HoursLabelBrush"];
                        }
                    }
                }
                else if (obj is Label)
                {
                    ((Label)obj).Foreground = (SolidColorBrush)this.Resources["HoursLabelBrush"];
                }
            }

            // A layout pass is forced so the new brushes and any size changes appear at once.
            this.UpdateLayout();
        }

        /// <summary>
        /// Resets the hidden visuals.
        /// </summary>
        public void ResetHiddenVisuals()
        {
        }

        /// <summary>
        /// Adds the group element.
        /// </summary>
        /// <param name="designerElementVisualLayer">The designer element visual layer.</param>
        internal void AddGroupElement(DesignerElementVisualLayer designerElementVisualLayer)
        {
            // A group is created on its first element. Later elements with the same name are added
            // to the end of its list.
            if (!this.GroupDesignerElements.ContainsKey(designerElementVisualLayer.GroupName))
            {
                this.GroupDesignerElements.Add(designerElementVisualLayer.GroupName,
                                                new List<DesignerElementVisualLayer>
                                                    {
                                                        designerElementVisualLayer
                                                    });
            }
            else
            {
                this.GroupDesignerElements[designerElementVisualLayer.GroupName].
                    Add(designerElementVisualLayer);
            }
        }

        /// <summary>
        /// Removes the group element.
        /// </summary>
        /// <param name="designerElementVisualLayer">The designer element visual layer.</param>
        internal void RemoveGroupElement(DesignerElementVisualLayer designerElementVisualLayer)
        {
            // The group must already exist, or the lookup throws. An emptied group keeps its key.
            this.GroupDesignerElements[designerElementVisualLayer.GroupName].
                    Remove(designerElementVisualLayer);
        }

        /// <summary>
        /// Sends the work blocks back.
        /// </summary>
        /// <param name="groupName">Name of the group.</param>
        internal void SendWorkBlocksBack(string groupName)
        {
            List<DesignerElementVisualLayer> groupElements = this.GroupDesignerElements[groupName];

            // Everything in the group except work blocks and their connectors is raised, which
            // leaves the blocks beneath the group's other visuals.
            foreach (DesignerElementVisualLayer el in groupElements)
            {
                if (el.DesignerElementType != DesignerElementType.WorkBlock &&
                    el.DesignerElementType != DesignerElementType.WorkBlockConnector)
                {
                    this.CanvasArea.BringToFront(el.UiElement);
                }
            }
        }

        /// <summary>
        /// Clears the group.
        /// </summary>
        /// <param name="groupName">Name of the group.</param>
        internal void ClearGroup(string groupName)
        {
            if (this.GroupDesignerElements.ContainsKey(groupName))
            {
                // The key stays, with an empty list, so later group lookups do not throw.
                this.GroupDesignerElements[groupName] = new List<DesignerElementVisualLayer>();
            }
        }

        #region Nested type: AddLevelDelegate

        /// <summary>
        /// Delegate send a request back to the Schedule control to create a new level
        /// </summary>
        public delegate void AddLevelDelegate();

        #endregion

        #region Nested type: Column0DragCompletedDelegate

        /// <summary>
        /// Delegate to handle the event Column0DragCompletedDelegate
        /// </summary>
        public delegate void Column0DragCompletedDelegate();

        #endregion

        #region Nested type: DataGridCheckDropDelegate

        /// <summary>
        /// Delegate to handle the event DataGridCheckDropDelegate. Occurs when is moving the duty task process.
        /// </summary>
        /// <param name="sender">Grid that owns the drag action.</param>
        /// <param name="e">Drag event arguments.</param>
        public delegate void DataGridCheckDropDelegate(object sender, DragEventArgs e);

        #endregion

        #region Nested type: DataGridDropDelegate

        /// <summary>
        /// Delegate to handle the event DataGridDropDelegate. Occurs when is an drop event.
        /// </summary>
        /// <param name="sender">Grid that owns the drag action.</param>
        /// <param name="e">Drag event arguments.</param>
        public delegate void DataGridDropDelegate(object sender, DragEventArgs e);

        #endregion

        #region Nested type: DataGridMouseMoveDelegate

        /// <summary>
        /// Delegate to handle the event DataGridMouseMoveDelegate. Occurs when is an drop event.
        /// </summary>
        /// <param name="sender">Grid that owns the drag action.</param>
        /// <param name="e">Mouse event arguments.</param>
        public delegate void DataGridMouseMoveDelegate(object sender, MouseEventArgs e);

        #endregion

        #region Nested type: ElementSelectedDelegate

        /// <summary>
        /// Delegate to handle when an element is selected
        /// </summary>
        public delegate void ElementSelectedDelegate();

        #endregion

        #region Nested type: GridHoursLevelsSizeChangedEventDelegate

        /// <summary>
        /// Occurs when the sizes of the upper right panel and the lower right panel are changed, probably the operator has changed in the hour-min, and the max and min values for each column needs to be calculated again
        /// </summary>
        public delegate void GridHoursLevelsSizeChangedEventDelegate(
            ScheduleControlTypes? scheduleControlType);

        #endregion

        #region Nested type: GridHoursPanelSizeChangedEventDelegate

        /// <summary>
        /// Occurs when the size of the upper right panel is changed.
        /// </summary>
        public delegate void GridHoursPanelSizeChangedEventDelegate(object sender,
                                                                     SizeChangedEventArgs e);

        #endregion

        #region Nested type: GridHoursSplittersDragCompletedEventDelegate

        /// <summary>
        /// Occurs when one of the grid splitters will be dragged.
        /// </summary>
        public delegate void GridHoursSplittersDragCompletedEventDelegate(object sender,
                                                                           DragCompletedEventArgs
                                                                               e);

        #endregion

        #region Nested type: GridHoursSplittersDragDeltaEventDelegate

        /// <summary>
        /// Occurs when one of the grid splitters will be dragged.
        /// </summary>
        public delegate void GridHoursSplittersDragDeltaEventDelegate(object sender,
                                                                       DragDeltaEventArgs e);

        #endregion

        #region Nested type: HoursDashLineMouseLeftButtonDownDelegate

        /// <summary>
        /// Occurs when the mouse left button of a dash line is pressed.
        /// </summary>
        public delegate void HoursDashLineMouseLeftButtonDownDelegate(object sender,
                                                                       MouseButtonEventArgs e);

        #endregion

        #region Nested type: HoursDashLineMouseMoveDelegate

        /// <summary>
        /// Occurs when the mouse move over a dash line.
        /// </summary>
        public delegate void HoursDashLineMouseMoveDelegate(object sender, MouseEventArgs e);

        #endregion

        #region Nested type: LowerLeftGridSplitterDragCompletedDelegate

        /// <summary>
        /// Occurs when one of the grid splitters left of the lower right panel will be dragged.
        /// </summary>
        public delegate void LowerLeftGridSplitterDragCompletedDelegate(object sender,
                                                                         DragCompletedEventArgs e);

        #endregion

        #region Nested type: LowerLeftGridSplitterMouseDoubleClickDelegate

        /// <summary>
        /// Occurs when duty splitters next to the grid left of the lower right panel is double clicked.
        /// </summary>
        public delegate void LowerLeftGridSplitterMouseDoubleClickDelegate(object sender);

        #endregion

        #region Nested type: ScrollViewerHoursChangedEventDelegate

        /// <summary>
        /// Occurs when the hours panel is scrolled .
        /// </summary>
        public delegate void ScrollViewerHoursChangedEventDelegate(object sender,
                                                                    ScrollChangedEventArgs e);

        #endregion
    }
}
