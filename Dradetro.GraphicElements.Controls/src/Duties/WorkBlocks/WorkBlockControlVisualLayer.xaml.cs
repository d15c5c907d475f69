/*
 * Draws one work block on a schedule as stacked rows, one per duty, with the block's trips drawn
 * as line visuals on a DrawingCanvas laid over the rows. Start fills the labels and builds the
 * rows through InsertWorkBlockContent. RefreshWorkBlockContent then either rebuilds the rows
 * (deep) or clears and redraws the trip visuals through GetCanvasTrips (shallow). Horizontal
 * positions come from the owning ScheduleControlVisualLayer: subtracting this control's
 * Canvas.Left turns schedule x into local x, and adding it converts back. Mouse enter creates a
 * fresh relief-point canvas, mouse move replaces the relief-point marker at the pointer or passes
 * the hit trip to a subscriber, and mouse leave removes those canvases.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Dradetro.GraphicElements.Controls.Duties.Model;
using Dradetro.GraphicElements.Controls.Trips.Model;
using Dradetro.WPF.UI.Converters;

#endregion

namespace Dradetro.GraphicElements.Controls.Duties.WorkBlocks
{
    public partial class WorkBlockControlVisualLayer : UserControl
    {
        /// <summary>
        /// Layer order inside drawingGrid, from bottom to top: duty borders, trip canvas, duty name
        /// labels, relief point markers, relief point canvas, resize handles.
        /// </summary>
        private const int ZIndexBorders = 1;
        private const int ZIndexTripsCanvas = 2;
        private const int ZIndexDutiesLabels = 3;
        private const int ZIndexReliefPointControl = 4;
        private const int ZIndexReliefPointCanvas = 5;
        private const int ZindexResizers = 7;
        private bool _isSelected;
        /// <summary>
        /// Cached by InsertWorkBlockContent. The shallow RefreshWorkBlockContent reads it, so Start
        /// or a deep refresh must run before the first shallow refresh.
        /// </summary>
        private int _numberDuties;

        /// <summary>
        /// Can be null through the parameterless constructor. ShowReliefPoint skips its work when
        /// it is null, but GetPoint uses it unchecked, so drawing trips needs a schedule control.
        /// </summary>
        private readonly ScheduleControlVisualLayer _scheduleControl;

        /// <summary>
        /// Last pointer position relative to Canvas. WorkBlockControlMouseMove compares against it
        /// so that repeated events at the same point, including a left press that routes to the
        /// same handler, do not rebuild the relief point.
        /// </summary>
        internal Point _lastWorkBlockMouseMove = new Point(0, 0);
        /// <summary>
        /// Markers currently on ReliefPointCanvas, in insertion order. ReliefPointTime reads the
        /// first one, and CanvasLayoutUpdated centres each one.
        /// </summary>
        private List<ReliefPointControl> _reliefPointControls = new List<ReliefPointControl>();
        /// <summary>
        /// Trip layer that holds the polyline and path visuals. It sits in column 0 of drawingGrid
        /// and spans all duty rows.
        /// </summary>
        public DrawingCanvas Canvas = new DrawingCanvas();
        /// <summary>
        /// Replaced by a new instance on every mouse enter and null until the first one.
        /// InsertReliefPoint and ClearReliefPoint use it unchecked, so they depend on a prior mouse
        /// enter.
        /// </summary>
        public DrawingCanvas ReliefPointCanvas;
        public Grid DrawingGrid => drawingGrid;

        /// <summary>
        /// Puts the trip canvas and resize handles at their layer positions, adds the canvas to
        /// drawingGrid and applies the normal border style. It then wires the mouse handlers. A
        /// left press goes to the move handler, so a click also places a relief point at the click
        /// position.
        /// </summary>
        public WorkBlockControlVisualLayer(ScheduleControlVisualLayer scheduleControl)
        {
            _scheduleControl = scheduleControl;
            // Must run before any named XAML element (rectResizeEnd, drawingGrid, mainBorder) is
            // touched below.
            InitializeComponent();
            Canvas.SetValue(Grid.ColumnProperty, 0);
            Canvas.SetValue(Panel.ZIndexProperty, ZIndexTripsCanvas);
            Canvas.ClipToBounds = true;
            rectResizeEnd.SetValue(Panel.ZIndexProperty, ZindexResizers);
            rectResizeStart.SetValue(Panel.ZIndexProperty, ZindexResizers);
            drawingGrid.Children.Add(Canvas);
            mainBorder.Style = (Style) Resources["UniformGridBorderNormal"];

            MouseEnter += WorkBlockControlMouseEnter;
            MouseLeave += WorkBlockControlMouseLeave;
            MouseMove += WorkBlockControlMouseMove;
            MouseLeftButtonDown += WorkBlockControlMouseMove;
            // The RoutedEventHandler wrapper selects the RoutedEventArgs overload of
            // WorkBlockControlMouseDoubleClick.
            AddHandler(MouseDoubleClickEvent, new RoutedEventHandler(WorkBlockControlMouseDoubleClick));
        }

        /// <summary>
        /// Leaves the schedule control null, so hovering shows no relief points.
        /// </summary>
        public WorkBlockControlVisualLayer() : this(null)
        {
        }


        /// <summary>
        /// The state lives in the start node label itself: coincident means the label is Hidden,
        /// and the getter reads that visibility back.
        /// </summary>
        public bool IsBeginningNodeCoincident
        {
            get { return lblStartNode.Visibility == Visibility.Hidden; }
            set { lblStartNode.Visibility = (value) ? Visibility.Hidden : Visibility.Visible; }
        }

        /// <summary>
        /// Only the IsSelected setter reads these two. They must be set before IsSelected becomes
        /// true to affect which resize handles appear.
        /// </summary>
        public bool IsBeginningTimeCoincident { get; set; }
        public bool IsEndTimeCoincident { get; set; }
        /// <summary>
        /// Selecting swaps to the selected border style and shows the time labels and resize
        /// handles. Deselecting hides all of them unconditionally.
        /// </summary>
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                if (IsSelected)
                {
                    lblStartTime.Visibility = Visibility.Visible;
                    lblEndTime.Visibility = Visibility.Visible;
                    mainBorder.Style = (Style) Resources["UniformGridBorderSelected"];
                    // The start handle stays hidden only for a crew travel block whose start time
                    // coincides. For example, IsBeginningTimeCoincident true on an ordinary block
                    // still shows the handle.
                    if (!(IsBeginningTimeCoincident && WorkBlock.IsCrewTravelTime))
                    {
                        rectResizeStart.Visibility = Visibility.Visible;
                    }
                    if (!(IsEndTimeCoincident && WorkBlock.IsCrewTravelTime))
                    {
                        rectResizeEnd.Visibility = Visibility.Visible;
                    }
                }
                else
                {
                    {
                        lblStartTime.Visibility = Visibility.Hidden;
                        lblEndTime.Visibility = Visibility.Hidden;
                        mainBorder.Style = (Style) Resources["UniformGridBorderNormal"];
                        rectResizeStart.Visibility = Visibility.Hidden;
                        rectResizeEnd.Visibility = Visibility.Hidden;
                    }
                }
            }
        }
        public SolidColorBrush LineColor { get; set; }
        public int MaxDuties { get; set; }
        public int MinDuties { get; set; }
        public int? PreviousWorkBlockId { get; set; }
        /// <summary>
        /// Time of the first marker inserted since the last ClearReliefPoint, or -1 when there is
        /// none.
        /// </summary>
        public int ReliefPointTime
        {
            get { return (_reliefPointControls.Count > 0) ? _reliefPointControls[0].Time : -1; }
        }
        /// <summary>
        /// Ordered node list that decides which of a trip's end nodes is drawn higher. When it is
        /// null, GetCanvasTrips draws nothing.
        /// </summary>
        public List<Node> SchedulesNodes { get; set; }
        public WorkBlock WorkBlock { get; set; }
        public int DutyId { get; set; }
        /// <summary>
        /// While true, InsertReliefPoint adds no marker.
        /// </summary>
        public bool IsResizing { get; set; }

        /// <summary>
        /// While true, InsertReliefPoint adds nothing and ClearReliefPoint leaves the existing
        /// markers in place.
        /// </summary>
        public bool IsBeingShownAllReliefPoints { get; set; }

        public event ResizeSelectorMouseLeftButtonDownDelegate OnResizeSelectorMouseLeftButtonDownDelegate;
        public event WorkBlockMouseDoubleClickDelegate OnWorkBlockMouseDoubleClickDelegate;
        public event WorkBlockShowReliefPointDelegate OnWorkBlockShowReliefPointDelegate;
        public event WorkBlockReliefPointControlMouseLeftButtonDown OnWorkBlockReliefPointControlMouseLeftButtonDown;


        /// <summary>
        /// Empties the trip visuals, the children of the grid inside mainBorder and the row
        /// definitions, ready for InsertWorkBlockContent.
        /// </summary>
        public void ClearWorkBlockContent()
        {
            Canvas.Children.Clear();
            ((Grid) mainBorder.Child).Children.Clear();
            // Puts Canvas back at the front of drawingGrid if it is no longer a child, so the trip
            // layer survives the rebuild.
            if (!drawingGrid.Children.Contains(Canvas))
            {
                drawingGrid.Children.Insert(0, Canvas);
            }
            drawingGrid.RowDefinitions.Clear();
        }

        /// <summary>
        /// Builds the row layout in one of three ways: a single hatched row for crew travel time, a
        /// single white row when there are no duties, or one coloured row with a name label per
        /// duty.
        /// </summary>
        public void InsertWorkBlockContent()
        {
            _numberDuties = WorkBlock.Duties.Count;
            // Caps the height at 16 px of padding plus 50 px per duty. For example, MaxDuties 3
            // gives 166, and GetCanvasTrips also clamps its drawing height to this value.
            gridMain.MaxHeight = 8 + 50*MaxDuties + 8;
            if (WorkBlock.IsCrewTravelTime)
            {
                drawingGrid.RowDefinitions.Add(new RowDefinition());
                // Gives horizontal repeating stripes that are half transparent and half gray. The
                // scale below makes one period 5 px wide, and the 45 degree rotation turns the
                // stripes diagonal.
                var brush = new LinearGradientBrush {StartPoint = new Point(0, 0), EndPoint = new Point(1, 0), SpreadMethod = GradientSpreadMethod.Repeat};
                brush.GradientStops.Add(new GradientStop(Colors.Transparent, 0));
                brush.GradientStops.Add(new GradientStop(Colors.Transparent, 0.5));
                brush.GradientStops.Add(new GradientStop(Colors.Gray, 0.5));
                brush.GradientStops.Add(new GradientStop(Colors.Gray, 1));
                // Scale in relative units. For example, a width of 200 gives 0.025, so one period
                // is 5 px, 2.5 px of it gray. It falls back to Width when ActualWidth is 0, as
                // before the first layout.
                double rectSize = 5/((ActualWidth != 0) && (ActualWidth != Double.NaN) ? ActualWidth : Width);
                brush.RelativeTransform = new ScaleTransform(rectSize, rectSize);
                brush.Transform = new RotateTransform(45);
                drawingGrid.Background = brush;
                return;
            }
            // With no duties, a single white border uses the "last" style and the canvas spans
            // just that row.
            if (_numberDuties == 0)
            {
                drawingGrid.RowDefinitions.Add(new RowDefinition());
                Border border = GetVisualWorkBlock(new SolidColorBrush(Colors.White), string.Empty, true);
                border.SetValue(Panel.ZIndexProperty, ZIndexBorders);
                border.SetValue(Grid.ColumnProperty, 0);
                drawingGrid.Children.Add(border);
                Canvas.SetValue(Grid.RowSpanProperty, 1);
                return;
            }
            // The canvas spans every duty row so that trip lines can cross row boundaries. The
            // rows are added with default sizing and share the height equally.
            Canvas.SetValue(Grid.RowSpanProperty, _numberDuties);
            for (int count = 0; count < _numberDuties; count++)
            {
                drawingGrid.RowDefinitions.Add(new RowDefinition());
                OtherDuty duty = WorkBlock.Duties[count];
                // Only the bottom row gets the WorkBlockBorderLast style.
                Border border = GetVisualWorkBlock(duty.Color, duty.Name, (count == _numberDuties - 1));
                border.SetValue(Grid.ColumnProperty, 0);
                border.SetValue(Grid.RowProperty, count);
                border.SetValue(Panel.ZIndexProperty, ZIndexBorders);
                drawingGrid.Children.Add(border);

                // The label is not hit-test visible, so mouse events fall through to the control.
                // Mouse enter collapses these labels and mouse leave shows them again.
                var txt = new TextBlock
                              {
                                  ToolTip = duty.Name,
                                  Text = duty.Name,
                                  Style = (Style) Resources["WorkBlockTextBlock"],
                                  Background = new SolidColorBrush(Colors.Transparent),
                                  IsHitTestVisible = false
                              };
                // The text colour is derived from the duty colour through BrightnessConverter
                // instead of being fixed.
                txt.SetBinding(TextBlock.ForegroundProperty, GetBrushBinding(duty.Color));
                txt.SetValue(Grid.RowProperty, count);
                txt.SetValue(Panel.ZIndexProperty, ZIndexDutiesLabels);
                drawingGrid.Children.Add(txt);
            }
        }

        /// <summary>
        /// Builds a flat trip path whose two ends share the same y, stroked with the line colour
        /// when active and gray when inactive over a transparent fill. lineColor is passed by ref,
        /// so the stroke uses whatever brush GetPathGeometry leaves in it.
        /// </summary>
        private Visual GetPath(double x1, double x2, double y1, double rowHeight, Brush lineColor, bool isActive)
        {
            var pathGeometry = Shapes.GetPathGeometry(x1, x2, y1, y1, //left and right sets of line points are identical
                                                      rowHeight, ref lineColor, false, null, Width);
            var visual = new DrawingVisual();
            using (DrawingContext dc = visual.RenderOpen())
            {
                Pen pen = (isActive) ? new Pen(lineColor, 1) : new Pen(new SolidColorBrush(Colors.Gray), 1);
                pen.Brush.Freeze();
                pen.Freeze();

                var pq = new GeometryDrawing(new SolidColorBrush(Colors.Transparent), pen, pathGeometry);
                
                dc.DrawDrawing(pq);
            }
            pathGeometry.Freeze();
            return visual;
        }

        /// <summary>
        /// Draws one line per pair of consecutive points. Empty trips get a dash pattern of 4 units
        /// on and 4 off, and other trips are solid. Every segment is 1 px thick.
        /// </summary>
        private DrawingVisual GetPolyline(Trip trip, PointCollection points, SolidColorBrush color)
        {
            Brush brush = color;
            double thickness = 1;
            DashStyle dashStyle = null;

            if (trip.IsEmpty)
            {
                dashStyle = new DashStyle();
                dashStyle.Dashes.Add(4);
                dashStyle.Dashes.Add(4);
            }

            var visual = new DrawingVisual();
            using (DrawingContext dc = visual.RenderOpen())
            {
                for (int count = 0; count < points.Count - 1; count++)
                {
                    Point p1 = points[count];
                    Point p2 = points[count + 1];

                    var pen = new Pen(brush, thickness);
                    if (dashStyle != null) pen.DashStyle = dashStyle;

                    pen.Brush.Freeze();
                    pen.Freeze();
                    dc.DrawLine(pen, p1, p2);
                }
            }
            return visual;
        }

        private List<Trip> GetTripsToAdd()
        {
            return GetTripsToAdd(new List<int>());
        }

        /// <summary>
        /// Returns WorkBlock.Trips without repeated ids, keeping the first occurrence and the
        /// order. For example, ids 5, 7, 5 give trips 5 and 7. The list passed in is extended with
        /// every id added, so ids already in it are skipped.
        /// </summary>
        private List<Trip> GetTripsToAdd(List<int> tripsAdded)
        {
            var tripsToAdd = new List<Trip>();
            foreach (Trip trip in WorkBlock.Trips)
            {
                if (!tripsAdded.Contains(trip.Id))
                {
                    tripsAdded.Add(trip.Id);
                    tripsToAdd.Add(trip);
                }
            }
            return tripsToAdd;
        }

        public void RefreshWorkBlockContent()
        {
            // A refresh with no argument defaults to the deep rebuild.
            RefreshWorkBlockContent(true);
        }

        /// <summary>
        /// A deep refresh only rebuilds rows and backgrounds and returns without drawing trips. The
        /// shallow path keeps the rows, clears the trip visuals and redraws them.
        /// </summary>
        public void RefreshWorkBlockContent(bool isDeepRefresh)
        {
            if (isDeepRefresh)
            {
                ClearWorkBlockContent();
                InsertWorkBlockContent();
                return;
            }
            Canvas.ClearChildrenFast(); 

            // Same hatch as in InsertWorkBlockContent, but applied to Canvas. ShowReliefPoint
            // tests for this brush on Canvas to suppress relief points.
            if (WorkBlock.IsCrewTravelTime)
            {
                var brush = new LinearGradientBrush {StartPoint = new Point(0, 0), EndPoint = new Point(1, 0), SpreadMethod = GradientSpreadMethod.Repeat};
                brush.GradientStops.Add(new GradientStop(Colors.Transparent, 0));
                brush.GradientStops.Add(new GradientStop(Colors.Transparent, 0.5));
                brush.GradientStops.Add(new GradientStop(Colors.Gray, 0.5));
                brush.GradientStops.Add(new GradientStop(Colors.Gray, 1));
                // Unlike the deep path, this prefers Width and falls back to ActualWidth when
                // Width is 0 or NaN.
                double rectSize = 5/((Width != 0) && !Double.IsNaN(Width) ? Width : ActualWidth);
                brush.RelativeTransform = new ScaleTransform(rectSize, rectSize);
                brush.Transform = new RotateTransform(45);
                Canvas.Background = brush;
            }


            // With no duties, every trip is drawn and the contrast check runs against white only.
            // Otherwise trips are de-duplicated by id, and the duty colours serve both for the
            // contrast check and for recolouring the borders.
            if (_numberDuties == 0)
            {
                GetCanvasTrips(WorkBlock.Trips, SchedulesNodes, null);
            }
            else
            {
                GetCanvasTrips(GetTripsToAdd(), SchedulesNodes, WorkBlock.Duties.Select(duty => duty.Color).ToList()); 
            }
        }

        /// <summary>
        /// WorkBlock must be set first. This fills the time labels in hh:mm through
        /// IntTimeConverter, builds the rows and fills the node labels.
        /// </summary>
        public void Start()
        {
            var converter = new IntTimeConverter();
            lblStartTime.Text = converter.ConvertIntToTime(WorkBlock.StartTime, "hh:mm");
            lblEndTime.Text = converter.ConvertIntToTime(WorkBlock.EndTime, "hh:mm");
            lblEndTime.TextAlignment = TextAlignment.Right;
            InsertWorkBlockContent();
            lblStartNode.Text = WorkBlock.StartNode;
            lblEndNode.Text = WorkBlock.EndNode;
            lblEndNode.TextAlignment = TextAlignment.Right;
            lblStartTime.Style = lblEndTime.Style = lblStartNode.Style = lblEndNode.Style = (Style) Resources["WorkBlockLabels"];
        }

        /// <summary>
        /// A marker is inserted with its left edge at the pointer x. Once layout has given it an
        /// ActualWidth, it is shifted left by half that width so that it centres on the pointer.
        /// For example, left 100 and width 30 become 85. The UpdatedLeftProperty flag stops the
        /// shift from repeating on later layout passes.
        /// </summary>
        private void CanvasLayoutUpdated(object sender, EventArgs e)
        {
            if (_reliefPointControls.Count > 0)
            {
                foreach (ReliefPointControl control in _reliefPointControls)
                {
                    if (!control.UpdatedLeftProperty)
                    {
                        double currentLeftElementPositionX = (double) control.GetValue(System.Windows.Controls.Canvas.LeftProperty);
                        double middleElementSize = control.ActualWidth/2;
                        control.SetValue(System.Windows.Controls.Canvas.LeftProperty, currentLeftElementPositionX - middleElementSize);
                        control.UpdatedLeftProperty = true;
                    }
                }
            }
        }

        /// <summary>
        /// x is the schedule position of the passing time minus this control's Canvas.Left, which
        /// gives local coordinates. y comes from the per-trip node map and throws
        /// KeyNotFoundException when the passing time's node is not in it.
        /// </summary>
        private Point GetPoint(IDictionary<int, double> nodesYs, PassingTime passingTime)
        {
            double x = _scheduleControl.GetHourPosition(passingTime.Hour, passingTime.Min) - 
                       (double)GetValue(System.Windows.Controls.Canvas.LeftProperty);
            double y = nodesYs[passingTime.NodeId];
            return new Point(x, y);
        }

        private Border GetVisualWorkBlock(
            Brush borderBackground,
            string blockName,
            bool isLastWorkBlock)
        {
            var border = new Border
                             {
                                 Background = borderBackground,
                                 Style = (!isLastWorkBlock ? (Style) Resources["WorkBlockBorder"] : (Style) Resources["WorkBlockBorderLast"])
                             };
            return border;
        }

        /// <summary>
        /// Weighted RGB distance using the 0.3, 0.59 and 0.11 luma weights, ignoring alpha. The
        /// threshold 255/10 is integer division, so it is 25. For example, white against
        /// (230,230,230) gives sqrt(7.5² + 14.75² + 2.75²) ≈ 16.8, so the colours count as close.
        /// </summary>
        public bool IsColorClose(Color color1, Color color2){
    double deltaR = Convert.ToDouble(color1.R);
    double deltaR1 = Convert.ToDouble(color2.R);
    double deltaG = Convert.ToDouble(color1.G);
    double deltaG1 = Convert.ToDouble(color2.G);
    double deltaB = Convert.ToDouble(color1.B);
    double deltaB1 = Convert.ToDouble(color2.B);

    double limitDelta  = Math.Sqrt(Math.Pow((deltaR1 - deltaR)* 0.3, 2.0) + 
                                Math.Pow((deltaG1 - deltaG) * 0.59, 2.0) + 
                                Math.Pow((deltaB1 - deltaB) * 0.11, 2.0));

    return limitDelta < (255/10);
        }

        /// <summary>
        /// For each trip, picks a stroke colour, maps its first and last active nodes to y values,
        /// converts times to x and clips a sloped line to the control width. It draws either a
        /// polyline or a flat path. Afterwards it recolours the duty borders for the active or
        /// inactive state.
        /// </summary>
        private void GetCanvasTrips(
            IEnumerable<Trip> trips,
            IEnumerable<Node> nodesOrderedList,
            List<SolidColorBrush> borderBackgrounds)
        {
            // With no trips or no node order, it returns before drawing anything and leaves the
            // borders untouched.
            if ((trips == null) || (nodesOrderedList == null))
            {
                return;
            }
            if (borderBackgrounds == null)
            {
                // The default white list is also what the border recolouring at the end indexes
                // into.
                borderBackgrounds = new List<SolidColorBrush>
                                        {
                                            new SolidColorBrush(Colors.White)
                                        };
            }

            // Caches the contrast result per LineColor brush instance, so trips that share a brush
            // run IsColorClose only once.
            var hasLineColorSimilarToBackgroundDict = new Dictionary<Brush, bool>();
            // Declared outside the loop, so a trip whose LineColor is null is drawn in the colour
            // chosen for the previous trip, or black for the first trip.
            SolidColorBrush color = new SolidColorBrush(Colors.Black);
            
            foreach (Trip trip in trips)
            {
                if (trip.LineColor != null)
                {
                    var hasLineColorSimilarToBackground = false;
                    if (hasLineColorSimilarToBackgroundDict.ContainsKey(trip.LineColor))
                    {
                        hasLineColorSimilarToBackground = hasLineColorSimilarToBackgroundDict[trip.LineColor];
                    }
                    else
                    {
                        foreach (SolidColorBrush borderBackground in borderBackgrounds)
                        {
                            // LineColor is cast to SolidColorBrush, so any other brush type throws
                            // InvalidCastException here. The loop stops at the first background
                            // that is close.
                            hasLineColorSimilarToBackground |= IsColorClose(((SolidColorBrush)trip.LineColor).Color, borderBackground.Color);
                            if (hasLineColorSimilarToBackground)
                            {
                                break;
                            }
                        }
                        hasLineColorSimilarToBackgroundDict.Add(trip.LineColor, hasLineColorSimilarToBackground);
                    }

                    // A line too close to any duty background is drawn black so that it stays
                    // visible.
                    if (hasLineColorSimilarToBackground)
                    {
                        color = new SolidColorBrush(Colors.Black);
                    }
                    else
                    {
                        color = (SolidColorBrush)trip.LineColor;
                    }

                    // An inactive block turns every coloured line gray, overriding the contrast
                    // choice.
                    if (!WorkBlock.IsActive)
                    {
                        color = new SolidColorBrush(Colors.Gray);
                    }
                    
                    
                }



                var node = new List<int>();

                // Fazer verificação para verificar de quais nodes a trip está passando.
                double height = (!Double.IsNaN(this.Height) ? this.Height : this.ActualHeight);
                PassingTime firstActivePassingTime = trip.GetFirstActivePassingTime();
                PassingTime lastActivePassingTime = trip.GetLastActivePassingTime();

                // Keeps, in schedule node order, the ids that match the trip's first or last
                // active node, so at most two for distinct nodes. For example, with nodes A, B, C
                // and a trip C→A, node becomes [A, C], so A is drawn on top regardless of
                // direction.
                foreach (Node currentNode in nodesOrderedList)
                {
                    int currentNodeId = currentNode.Id;
                    if (firstActivePassingTime.NodeId == currentNodeId ||
                        ((lastActivePassingTime.NodeId == currentNodeId) && !node.Contains(currentNodeId)))
                        node.Add(currentNodeId);
                }

                double n = node.Count;
                var yAxes = new Dictionary<int, double>();
                for (int count = 0; count < node.Count; count++)
                {
                    int currentNodeId = node[count];
                    // Clamps to the MaxHeight that InsertWorkBlockContent derived from MaxDuties.
                    if (height > gridMain.MaxHeight)
                    {
                        height = gridMain.MaxHeight;
                    }
                    // With two nodes, the first in order gets y = 1 and the second gets y = 1 +
                    // (height - 22). For example, height 100 gives 1 and 79. A single node sits at
                    // height - 22. If neither node is listed, the map stays empty and GetPoint
                    // throws.
                    if (n != 1)
                    {
                        double heightPoint = height - 22;
                        double x = (1 + (count)/(n - 1)*heightPoint);
                        yAxes.Add(currentNodeId, x);
                    }
                    else
                    {
                        double heightPoint = height - 22;
                        yAxes.Add(currentNodeId, heightPoint);
                    }
                }

                PassingTime firstPassingTime = trip.GetFirstActivePassingTime();
                PassingTime lastPassingTime = trip.GetLastActivePassingTime();
                var point1 = GetPoint(yAxes, firstPassingTime);
                var point2 = GetPoint(yAxes, lastPassingTime);

                // Default row height for the flat path. Half of it is the path's y, so the path is
                // centred at Height - 22. For example, Height 60 gives 76 and y 38.
                double calcTimeRowHeight = (Height - 22)*2;

                // A line ending exactly at the right edge is pulled in 2 px so that its end stays
                // inside the clipped canvas.
                if (point2.X == Width && point1.X >= 0)
                {
                    point2.X -= 2; 
                }
                else if (n != 1)
                {
                    if (point1.Y != point2.Y)
                    {
                        // Clips a sloped line to the control using the line through both points, y
                        // = a·x + b. For example, p1(-20,1) and p2(80,79) give a = 0.78 and b =
                        // 16.6, so p1 becomes (0,16.6). A right end past Width moves to Width - 2.
                        if (point2.X > Width || point1.X < 0)
                        {
                            calcTimeRowHeight = Width*(Height - 22)/(point2.X - point1.X);
                            double angularCoefficient = (point2.Y - point1.Y)/(point2.X - point1.X);
                            double constantCoefficient = point1.Y - (angularCoefficient*point1.X);

                            if (point2.X > Width)
                            {
                                double x1 = Width - 2;

                                double x2 = x1;
                                double y2 = angularCoefficient*x2 + constantCoefficient;
                                point2.X = x2;
                                point2.Y = y2;
                            }
                            if (point1.X < 0)
                            {
                                double x1 = 0;
                                double y1 = angularCoefficient*x1 + constantCoefficient;
                                point1.X = x1;
                                point1.Y = y1;
                            }
                        }
                    }
                }

                // A sloped line becomes a polyline tagged with the trip id. A single-node or level
                // trip becomes a flat path tagged with the work block id, placed 3 px from the
                // top.
                if (n != 1 && point1.Y != point2.Y) 
                {
                    var pointCollection = new PointCollection {point1, point2};
                    DrawingVisual polyline = GetPolyline(trip, pointCollection, color);
                    polyline.SetValue(TagProperty, trip.Id);
                    polyline.SetValue(System.Windows.Controls.Canvas.TopProperty, 0d);
                    polyline.SetValue(System.Windows.Controls.Canvas.LeftProperty, 0d);
                    polyline.SetValue(Panel.ZIndexProperty, ZIndexTripsCanvas);
                    Canvas.AddVisual(polyline);
                }
                else
                {
                    Visual path = GetPath(point1.X, point2.X, calcTimeRowHeight / 2, calcTimeRowHeight, color, WorkBlock.IsActive);
                    path.SetValue(TagProperty, WorkBlock.Id);
                    path.SetValue(System.Windows.Controls.Canvas.TopProperty, 3.0);
                    path.SetValue(System.Windows.Controls.Canvas.LeftProperty, 0d);
                    path.SetValue(Panel.ZIndexProperty, ZIndexTripsCanvas);
                    Canvas.AddVisual(path);
                }
            }
            {
                // Runs after all trips, even when there are none. An active block colours the
                // Border at child index i with borderBackgrounds[(i - 1)/2], using truncating
                // division: indices 0, 1 and 2 map to 0, and 3 and 4 map to 1. An inactive block
                // paints every Border light gray.
                if (WorkBlock.IsActive)
                {
                    for (int i = 0; i < ((Grid)mainBorder.Child).Children.Count; i++)
                    {
                        var uiElement = ((Grid)mainBorder.Child).Children[i];
                        if (uiElement is Border)
                        {
                            ((Border)uiElement).Background = borderBackgrounds[(i - 1)/2];
                        }
                    }
                }
                else
                {
                    foreach (var uiElement in ((Grid) mainBorder.Child).Children)
                    {
                        if (uiElement is Border)
                        {
                            ((Border) uiElement).Background = new SolidColorBrush(Colors.LightGray);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Binds to the brush object itself through path "." and converts it with
        /// BrightnessConverter. Because the binding is OneWay, the text updates if the brush
        /// changes.
        /// </summary>
        private Binding GetBrushBinding(Brush background)
        {
            return new Binding(".")
                       {
                           Source = background,
                           Mode = BindingMode.OneWay,
                           UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                           Converter = new BrightnessConverter()
                       };
        }

        internal void InsertReliefPoint(double currentPositionX, string nodeName, int time, string stringTime)
        {
            // This overload always inserts a visible marker.
            InsertReliefPoint(currentPositionX, nodeName, time, stringTime, true);
        }

        /// <summary>
        /// Adds one marker at local x, 12 px above the top and 2 px taller than the control,
        /// sharing this control's resources. CanvasLayoutUpdated centres it later. Requires
        /// ReliefPointCanvas to have been created by a mouse enter.
        /// </summary>
        internal void InsertReliefPoint(double currentPositionX, string nodeName, int time, string stringTime,
                                        bool visible)
        {
            if (!IsBeingShownAllReliefPoints)
            {
                if (!IsResizing)
                {
                    var newReliefPoint = new ReliefPointControl
                                             {
                                                 Resources = Resources,
                                                 Height = Height + (2 * 1),
                                                 Time = time,
                                                 Visibility = (visible) ? Visibility.Visible : Visibility.Hidden
                                             };
                    newReliefPoint.SetLabels(stringTime, nodeName);
                    newReliefPoint.SetValue(System.Windows.Controls.Canvas.LeftProperty, currentPositionX);
                    newReliefPoint.SetValue(System.Windows.Controls.Canvas.TopProperty, (double) -12);
                    newReliefPoint.SetValue(Panel.ZIndexProperty, ZIndexReliefPointControl);
                    newReliefPoint.MouseLeftButtonDown += CanvasMouseLeftButtonDown;
                    ReliefPointCanvas.AddVisual(newReliefPoint);
                    // These handlers are attached at most once per canvas. The layout handler is
                    // removed in ClearReliefPoint.
                    ReliefPointCanvas.LayoutUpdated -= CanvasLayoutUpdated;
                    ReliefPointCanvas.LayoutUpdated += CanvasLayoutUpdated;
                    ReliefPointCanvas.MouseLeftButtonDown -= CanvasMouseLeftButtonDown;
                    ReliefPointCanvas.MouseLeftButtonDown += CanvasMouseLeftButtonDown;

                    // ClearAllReliefPointCanvas can remove the current canvas from the grid, so it
                    // is added back here when missing.
                    if (!DrawingGrid.Children.Contains(ReliefPointCanvas))
                    {
                        DrawingGrid.Children.Add(ReliefPointCanvas);
                    }
                    // Tracking the marker lets CanvasLayoutUpdated centre it and ReliefPointTime
                    // read its time.
                    _reliefPointControls.Add(newReliefPoint);
                }
            }
        }

        /// <summary>
        /// Forwards a press on a marker or on the relief canvas to subscribers, with this control
        /// as the sender.
        /// </summary>
        private void CanvasMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {   
            if (OnWorkBlockReliefPointControlMouseLeftButtonDown != null)
            {
                OnWorkBlockReliefPointControlMouseLeftButtonDown(this, e);
            }
        }

        /// <summary>
        /// Shows a horizontal resize cursor while the pointer is over a resize handle. The matching
        /// leave handlers restore the arrow.
        /// </summary>
        private void rectResizeEnd_MouseEnter(object sender, MouseEventArgs e)
        {
            Cursor = Cursors.SizeWE;
        }

        private void rectResizeEnd_MouseLeave(object sender, MouseEventArgs e)
        {
            Cursor = Cursors.Arrow;
        }

        /// <summary>
        /// Forwards a press on either resize handle. The handle is passed as sender alongside this
        /// control, so a subscriber can tell the start handle from the end handle.
        /// </summary>
        private void rectResizeSelectorMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (OnResizeSelectorMouseLeftButtonDownDelegate != null)
            {
                OnResizeSelectorMouseLeftButtonDownDelegate(sender, e, this);
            }
        }

        private void rectResizeStart_MouseEnter(object sender, MouseEventArgs e)
        {
            Cursor = Cursors.SizeWE;
        }

        private void rectResizeStart_MouseLeave(object sender, MouseEventArgs e)
        {
            Cursor = Cursors.Arrow;
        }

        private void WorkBlockControlMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (OnWorkBlockMouseDoubleClickDelegate != null)
            {
                OnWorkBlockMouseDoubleClickDelegate(this);
            }
        }

        /// <summary>
        /// Registered through AddHandler in the constructor. It passes only this control to
        /// subscribers and drops the sender and the event arguments.
        /// </summary>
        private void WorkBlockControlMouseDoubleClick(object sender, RoutedEventArgs e)
        {
            if (OnWorkBlockMouseDoubleClickDelegate != null)
            {
                OnWorkBlockMouseDoubleClickDelegate(this);
            }
        }

        /// <summary>
        /// Flags the parent canvas and collapses the duty name labels. It then adds a new relief
        /// point canvas, so one from an earlier enter can remain until ClearAllReliefPointCanvas
        /// removes it. Parent must be a DrawingCanvas or the cast throws.
        /// </summary>
        private void WorkBlockControlMouseEnter(object sender, MouseEventArgs e)
        {
            if (Parent != null)
            {
                ((DrawingCanvas) Parent).IsMouseOverWorkBlock = true;
            }
            for (short count = 0; count < drawingGrid.Children.Count; count++)
            {
                if (drawingGrid.Children[count] is TextBlock)
                {
                    var txt = (TextBlock)drawingGrid.Children[count];
                    txt.Visibility = Visibility.Collapsed;
                }
            }

            // ClearAllReliefPointCanvas finds these canvases by this name.
            ReliefPointCanvas = new DrawingCanvas {Name="ReliefPointCanvas"};
            ReliefPointCanvas.SetValue(Panel.ZIndexProperty, ZIndexReliefPointCanvas);
            DrawingGrid.Children.Add(ReliefPointCanvas);
        }

        /// <summary>
        /// Clears the parent flag and shows the labels again. With the right button released, every
        /// relief canvas is removed, including the current one. With it pressed, only older
        /// canvases are removed.
        /// </summary>
        private void WorkBlockControlMouseLeave(object sender, MouseEventArgs e)
        {
            if (Parent != null)
            {
                ((DrawingCanvas) Parent).IsMouseOverWorkBlock = false;
            }

            for (short count = 0; count < drawingGrid.Children.Count; count++)
            {
                if (drawingGrid.Children[count] is TextBlock)
                {
                    var txt = (TextBlock) drawingGrid.Children[count];
                    txt.Visibility = Visibility.Visible;
                }
            }

            ClearAllReliefPointCanvas(e.RightButton == MouseButtonState.Released);
        }
        /// <summary>
        /// Canvases are collected first and removed afterwards because drawingGrid's children
        /// cannot change during the foreach. Passing true removes the current ReliefPointCanvas
        /// too, and false removes only canvases left from earlier mouse enters.
        /// </summary>
        internal void ClearAllReliefPointCanvas(bool isRightMouseDownEventArgs)
        {
            var removeUiElements = new List<UIElement>();
            foreach (UIElement uiElement in DrawingGrid.Children)
            {
                if (uiElement is DrawingCanvas)
                {
                    var canvas = (DrawingCanvas) uiElement;
                    if (canvas.Name == "ReliefPointCanvas")
                    {
                        if (isRightMouseDownEventArgs || uiElement != ReliefPointCanvas)
                        {
                            removeUiElements.Add(uiElement);
                            canvas.ClearChildrenFast();
                        }
                    }
                }
            }

            foreach (UIElement uiElement in removeUiElements)
            {
                DrawingGrid.Children.Remove(uiElement);
            }
        }

        /// <summary>
        /// Only acts when the pointer actually moved and the block is not crew travel time. It
        /// removes the previous marker and stale canvases, then shows a relief point at the new x.
        /// </summary>
        private void WorkBlockControlMouseMove(object sender, MouseEventArgs e)
        {
            Point mousePoint = e.GetPosition(Canvas);
            if (mousePoint != _lastWorkBlockMouseMove && !WorkBlock.IsCrewTravelTime)
            {
                ClearReliefPoint(); 
                ClearAllReliefPointCanvas(false);

                _lastWorkBlockMouseMove = mousePoint;
                ShowReliefPoint(mousePoint.X);
            }
        }

        /// <summary>
        /// Does nothing for crew travel blocks or while all relief points are shown. Otherwise it
        /// forgets the tracked markers, removes every ReliefPointControl from both the canvas's
        /// Visuals and its Children (collected first, because neither collection may change while
        /// it is enumerated) and detaches the centring handler.
        /// </summary>
        internal void ClearReliefPoint()
        {
            if (WorkBlock.IsCrewTravelTime)
            {
                return;
            }
            if (!IsBeingShownAllReliefPoints)
            {
                _reliefPointControls.Clear();

                var removeUiElements = new List<UIElement>();
                var removeVisuals = new List<Visual>();
                foreach (Visual visual in ReliefPointCanvas.Visuals)
                {
                    if (visual is ReliefPointControl)
                    {
                        removeUiElements.Add((UIElement) visual);
                        removeVisuals.Add(visual);
                    }
                }
                foreach (Visual removeVisual in removeVisuals)
                {
                    ReliefPointCanvas.Visuals.Remove(removeVisual);
                }
                foreach (UIElement removeUiElement in removeUiElements)
                {
                    ReliefPointCanvas.Children.Remove(removeUiElement);
                }
                ReliefPointCanvas.LayoutUpdated -= CanvasLayoutUpdated;
            }
        }

        /// <summary>
        /// Does nothing when Canvas carries the hatched crew-travel brush or when there is no
        /// schedule control. Otherwise it converts the pointer to a schedule time and either hands
        /// a hit trip to a subscriber or inserts a local marker.
        /// </summary>
        internal void ShowReliefPoint(double currentPositionX)
        {
            if (Canvas.Background is LinearGradientBrush)
            {
                return;
            }
            // The inverse of GetPoint: adding this control's Canvas.Left gives the schedule x for
            // GetIntTime.
            double currentPosition = currentPositionX + (double) GetValue(System.Windows.Controls.Canvas.LeftProperty);

            if (_scheduleControl != null)
            {
                int time = _scheduleControl.GetIntTime(currentPosition);

                // Only times strictly inside the block count. For example, with StartTime 480 and
                // EndTime 600, 480 and 600 show nothing and 481 does.
                if ((time <= WorkBlock.StartTime) || (time >= WorkBlock.EndTime))
                {
                    return;
                }

                var converter = new IntTimeConverter();
                string stringTime = converter.ConvertIntToTime(time, "hh:mm");

                foreach (Trip trip in WorkBlock.Trips)
                {
                    PassingTime firstPassingTime = trip.GetFirstActivePassingTime();
                    PassingTime lastPassingTime = trip.GetLastActivePassingTime();

                    // The first trip whose active span contains the time wins, and the subscriber
                    // handles it instead of a local marker. Without a subscriber, the loop falls
                    // through to the marker.
                    if ((time >= firstPassingTime.Time) &&
                        (time <= lastPassingTime.Time) &&
                        OnWorkBlockShowReliefPointDelegate != null)
                    {
                        OnWorkBlockShowReliefPointDelegate(WorkBlock, trip, time);

                        return;
                    }
                }
                

                // The marker is placed at local x with an empty node name.
                InsertReliefPoint(currentPositionX, string.Empty, time, stringTime);
            }
        }

        /// <summary>
        /// Collapsed takes the handle out of layout. Setting IsSelected to true later makes it
        /// Visible again, subject to the coincidence checks.
        /// </summary>
        internal void HideResizeStart()
        {
            rectResizeStart.Visibility = Visibility.Collapsed;
        }

        internal void HideResizeEnd()
        {
            rectResizeEnd.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Refreshes only the node labels; the time labels keep the values set in Start.
        /// </summary>
        public void UpdateUINodesNames()
        {
            lblStartNode.Text = WorkBlock.StartNode;
            lblEndNode.Text = WorkBlock.EndNode;
        }

        public void updatWorkBlockContent(WorkBlock workblock)
        {
        }


        public delegate void WorkBlockReliefPointControlMouseLeftButtonDown(object sender,
                                                                            MouseButtonEventArgs e);

        public delegate void ResizeSelectorMouseRightButtonDownDelegate(WorkBlockControlVisualLayer sender,
                                                                        bool isStart);

        /// <summary>
        /// The sender is the resize handle that was pressed, and the last argument is the control
        /// that owns it.
        /// </summary>
        public delegate void ResizeSelectorMouseLeftButtonDownDelegate(object sender, MouseButtonEventArgs e,
                                                                       WorkBlockControlVisualLayer wbc);

        /// <summary>
        /// currentTime is in the integer units returned by GetIntTime and lies strictly between the
        /// block's start and end.
        /// </summary>
        public delegate void WorkBlockShowReliefPointDelegate(WorkBlock workBlock, Trip trip, int currentTime);

        public delegate void WorkBlockMouseDoubleClickDelegate(object sender);
    }
}
