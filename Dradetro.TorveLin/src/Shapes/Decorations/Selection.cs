namespace Dradetro.TorveLin.Shapes.Decorations
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Threading;
    using Dradetro.TorveLin;
    using Dradetro.TorveLin.Drawing;
    using Dradetro.TorveLin.Drawing.Styles;
    using Dradetro.TorveLin.Projections;
    using Dradetro.TorveLin.Shapes;
    using Math = System.Math;

    /// <summary>
    /// Displays selected objects inside a map.
    /// </summary>
    [DesignTimeVisible(false)]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public sealed class Selection : Decoration
    {
        /// <summary>
        /// Defines the object used to synchronize access to this <see cref="Selection"/>.
        /// </summary>
        private readonly object SyncRoot = new object();

        private UnscaledOutlinedFilledStyle _CommittedSelectionStyle;

        /// <summary>
        /// Defines the current start point for a selection.
        /// </summary>
        private PointF _CurrentSelectionStartPoint;

        /// <summary>
        /// Used to control the animation of selected objects and ongoing selections.
        /// </summary>
        private double _DisplayIterator = 180;

        /// <summary>
        /// Used to control the animation of selected objects and ongoing selections.
        /// </summary>
        private double _DisplayIterator2;

        /// <summary>
        /// Defines the timer used to animate the representation of selected items.
        /// </summary>
        private System.Threading.Timer _DisplayTimer;

        private UnscaledOutlinedFilledStyle _EditingSelectionStyle;

        /// <summary>
        /// Defines whether the ruler of the ongoing selection is displayed.
        /// </summary>
        private bool _IsRulerVisible;

        /// <summary>
        /// Defines the distance unit used for ruler labels when it is not calculated automatically.
        /// </summary>
        private DistanceUnit _LabelDistanceUnit;

        /// <summary>
        /// Defines the projection used to calculate distances.
        /// </summary>
        private Projection _Projection;

        /// <summary>
        /// Defines the style used to paint the ruler.
        /// </summary>
        private OutlinedStyle _RulerPenStyle;

        /// <summary>
        /// Defines the end point of the horizontal ruler.
        /// </summary>
        private PointF _RulerTextEndPoint;

        /// <summary>
        /// Defines the start point of the rulers.
        /// </summary>
        private PointF _RulerTextStartPoint;

        /// <summary>
        /// Defines the style used to paint the ruler text.
        /// </summary>
        private TextStyle _RulerTextStyle;

        /// <summary>
        /// Defines the end point of the vertical ruler.
        /// </summary>
        private PointF _RulerTextVerticalEndPoint;

        /// <summary>
        /// Defines whether to allow the zoom level to alter during a mouse click.
        /// </summary>
        private bool _AllowZoom = true;

        /// <summary>
        /// Defines the <see cref="SolidBrush"/> used to paint committed selections.
        /// </summary>
        private SolidBrush _CommittedSelectionBrush = new SolidBrush(Color.FromArgb(24, Color.Black));

        /// <summary>
        /// Holds the geometry of committed selections.
        /// </summary>
        private GraphicsPath _CommittedSelectionPath = new GraphicsPath(FillMode.Winding);

        /// <summary>
        /// Defines the <see cref="Pen"/> used to paint committed selections.
        /// </summary>
        private Pen _CommittedSelectionPen = new Pen(Color.FromArgb(220, Color.Red), 1);

        /// <summary>
        /// Defines whether the selection has ended or not.
        /// </summary>
        private bool _IsDrawingNewSelection;

        /// <summary>
        /// Holds the geometry of editing.
        /// </summary>
        private GraphicsPath _EditingSelectionPath = new GraphicsPath(FillMode.Winding);

        /// <summary>
        /// Defines the <see cref="Pen"/> used to paint the ongoing selection.
        /// </summary>
        private Pen _EditingSelectionPen = new Pen(Color.FromArgb(72, Color.Red), 1.5f);

        /// <summary>
        /// Defines the <see cref="SolidBrush"/> used to paint the ongoing selection.
        /// </summary>
        private SolidBrush _EditingSelectionBrush = new SolidBrush(Color.FromArgb(10, Color.Black));

        /// <summary>
        /// Defines whether selected objects, and selection shapes, are animated in a Blink-like way.
        /// </summary>
        private bool _IsAnimated = true;

        public static int MaximumSelectedItems
        {
            get
            {
                return Selection._MaximumAllowedSelections;
            }
            set
            {
                // The limit is static and shared by every Selection instance.
                if (value <= 0)
                {
                    throw new ArgumentOutOfRangeException("MaximumAllowedSearchResults", "The maximum search results allowed by a Search method must be greater than zero.");
                }

                Selection._MaximumAllowedSelections = value;
            }
        }

        /// <summary>
        /// Defines whether the distance unit for the <see cref="Selection"/> labels is automatically set.
        /// </summary>
        private bool _IsDistanceUnitAutomatic = true;

        /// <summary>
        /// Defines whether <see cref="GeographicObject"/>s outside the current viewport are selectable as well.
        /// </summary>
        private bool _IsSelectingOffScreen = true;

        private List<GeographicObject> _Items = new List<GeographicObject>();

        /// <summary>
        /// Holds temporary references to points for polygon-based selections.
        /// </summary>
        private List<PointF> _PolygonPoints = new List<PointF>();

        /// <summary>
        /// Used to display the length of the current selection rectangle.
        /// </summary>
        private GraphicsPath _Ruler = new GraphicsPath();

        /// <summary>
        /// Defines the <see cref="Pen"/> used to paint the ruler.
        /// </summary>
        private Pen _RulerPen = new Pen(Color.FromArgb(128, Color.Black), 5);

        /// <summary>
        /// Used to display the length of the current selection rectangle.
        /// </summary>
        private GraphicsPath _RulerText = new GraphicsPath();

        /// <summary>
        /// Defines the <see cref="SolidBrush"/> used to paint the ruler text.
        /// </summary>
        private SolidBrush _RulerTextBrush = new SolidBrush(Color.FromArgb(230, Color.Black));

        /// <summary>
        /// Defines the <see cref="Font"/> used to paint the ruler text.
        /// </summary>
        private Font _RulerTextFont = new Font("Segoe UI", 12f, FontStyle.Regular);

        /// <summary>
        /// Defines the <see cref="Pen"/> used to paint the ruler text.
        /// </summary>
        private Pen _RulerTextPen = new Pen(Color.FromArgb(230, Color.White), 1.5f);

        /// <summary>
        /// Defines the <see cref="SearchMode"/> to use when searching within this <see cref="Selection"/>.
        /// </summary>
        private SearchMode _SearchMode = Shapes.SearchMode.IsCompletelyContained;

        /// <summary>
        /// Defines the <see cref="SolidBrush"/> used to paint selected polygons.
        /// </summary>
        private SolidBrush _SelectedItemBrush = new SolidBrush(Color.FromArgb(32, Color.DarkGreen));
        
        /// <summary>
        /// Holds the geometry of selected line items.
        /// </summary>
        private GraphicsPath _SelectedLinePath = new GraphicsPath(FillMode.Winding);

        /// <summary>
        /// Defines the <see cref="Pen"/> used to paint selected lines.
        /// </summary>
        private Pen _SelectedLinePen = new Pen(Color.FromArgb(210, Color.White), 1.5f);

        private UnscaledOutlinedStyle _SelectedLineStyle;

        /// <summary>
        /// Holds the geometry of selected items.
        /// </summary>
        private GraphicsPath _SelectedPolygonPath = new GraphicsPath(FillMode.Winding);

        /// <summary>
        /// Defines the <see cref="Pen"/> used to paint selected polygons.
        /// </summary>
        private Pen _SelectedPolygonPen = new Pen(Color.FromArgb(210, Color.White), 1.5f);

        private UnscaledOutlinedFilledStyle _SelectedPolygonStyle;

        /// <summary>
        /// Defines the <see cref="SelectionShape"/> used to attempt new selections.
        /// </summary>
        private SelectionShape _SelectionShape = SelectionShape.Rectangle;

        /// <summary>
        /// Holds cached selection shapes so that selection shapes do not need to be reconstructed every time.
        /// </summary>
        private List<Polygon> _SelectionShapes = new List<Polygon>();

        internal Selection() : base()
        {
            this._RulerPen.StartCap = LineCap.RoundAnchor;
            this._RulerPen.EndCap = LineCap.ArrowAnchor;
            this._RulerPen.DashStyle = DashStyle.Dot;

            this._RulerPenStyle = new OutlinedStyle(this._RulerPen);

            this._CommittedSelectionPen.LineJoin = LineJoin.Round;
            this._CommittedSelectionStyle = new UnscaledOutlinedFilledStyle(this._CommittedSelectionPen, this._CommittedSelectionBrush);

            this._EditingSelectionPen.LineJoin = LineJoin.Round;
            this._EditingSelectionStyle = new UnscaledOutlinedFilledStyle(this._EditingSelectionPen, this._EditingSelectionBrush);

            this._SelectedPolygonPen.LineJoin = LineJoin.Round;
            this._SelectedPolygonStyle = new UnscaledOutlinedFilledStyle(this._SelectedPolygonPen, this._SelectedItemBrush);

            this._SelectedLinePen.LineJoin = LineJoin.Round;
            this._SelectedLineStyle = new UnscaledOutlinedStyle(this._SelectedLinePen);

            this._RulerTextPen.LineJoin = LineJoin.Round;
            this._RulerTextStyle = new OutlinedTextStyle(this._RulerTextFont, this._RulerTextBrush, this._RulerTextPen, LabelAlignment.MiddleCenter, LabelAlignmentPrecision.Low);

            // The timer is created stopped. Add, Select and Deselect start it when IsAnimated is
            // true.
            this._DisplayTimer = new System.Threading.Timer(CycleColor, null, Timeout.Infinite, Timeout.Infinite);

            this._Projection = Projection.Default;

            this.Clear();
        }

        /// <summary>
        /// Gets or sets whether clicking on a selection causes the map to zoom.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Category("Behavior")]
        [Description("Controls whether clicking on a selection causes the map to zoom.")]
        [Localizable(false)]
        [Browsable(true)]
        public bool AllowZoom
        {
            get
            {
                return this._AllowZoom;
            }
            set
            {
                this._AllowZoom = value;
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="UnscaledOutlinedFilledStyle"/> that defines the appearance of committed selections.
        /// </summary>
        /// <exception cref="System.ArgumentNullException"><paramref name="value"/> is <b>null</b>.</exception>
        public UnscaledOutlinedFilledStyle CommittedSelectionStyle
        {
            get
            {
                return this._CommittedSelectionStyle;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("Style", "The style used to paint selections cannot be null.");
                }

                this._CommittedSelectionStyle = value;
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="DistanceUnit"/> to use when <see cref="IsDistanceUnitAutomatic"/> is <b>false</b>.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Localizable(false)]
        [Category("Behavior")]
        [Description("Controls the distance unit used for labels when selections are being drawn.")]
        [Browsable(true)]
        public DistanceUnit DistanceUnit
        {
            get
            {
                return this._LabelDistanceUnit;
            }
            set
            {
                this._LabelDistanceUnit = value;
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="UnscaledOutlinedFilledStyle"/> that defines the appearance of the ongoing selection.
        /// </summary>
        /// <exception cref="System.ArgumentNullException"><paramref name="value"/> is <b>null</b>.</exception>
        public UnscaledOutlinedFilledStyle EditingSelectionStyle
        {
            get
            {
                return this._EditingSelectionStyle;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("ExistingSelectionStyle", "The style used to paint existing selections cannot be null.");
                }

                this._EditingSelectionStyle = value;
            }
        }

        /// <summary>
        /// Returns whether or not drawing animated objects is enabled.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Description("Controls whether the selection polygon and selected objects are animated to make them more visible.")]
        [Browsable(true)]
        [Localizable(false)]
        [Category("Behavior")]
        [DefaultValue(true)]
        public bool IsAnimated
        {
            get
            {
                return this._IsAnimated;
            }
            set
            {
                this._IsAnimated = value;
            }
        }

        /// <summary>
        /// Returns whether or not the <see cref="DistanceUnit"/> is being calculated dynamically based on the current viewing level of the map.
        /// </summary>
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Category("Behavior")]
        [Localizable(false)]
        [Description("Controls whether the distance unit for labels is calculated automatically.")]
        public bool IsDistanceUnitAutomatic
        {
            get
            {
                return this._IsDistanceUnitAutomatic;
            }
            set
            {
                this._IsDistanceUnitAutomatic = value;
            }
        }

        /// <summary>
        /// Returns a value indicating whether a selection operation is journeying on.
        /// </summary>
        public bool IsDrawingNewSelection
        {
            get
            {
                return this._IsDrawingNewSelection;
            }
        }

        /// <summary>
        /// Returns a value indicating whether the <see cref="Selection"/> is empty.
        /// </summary>
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Localizable(false)]
        [Category("Behavior")]
        [Description("Returns whether any selection shapes currently exist.")]
        public bool IsEmpty
        {
            get
            {
                bool empty;
                lock (this.SyncRoot)
                {
                    empty = this._CommittedSelectionPath.PointCount == 0 && this._EditingSelectionPath.PointCount == 0;
                }
                return empty;
            }
        }

        /// <summary>
        /// Gets or sets whether objects that are not currently being drawn are included in the selection.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Browsable(true)]
        [Localizable(false)]
        [Description("Controls whether the objects that are not currently being drawn are included in the selection.")]
        [Category("Behavior")]
        public bool IsSelectingOffScreen
        {
            get
            {
                return this._IsSelectingOffScreen;
            }
            set
            {
                this._IsSelectingOffScreen = value;
            }
        }

        /// <summary>
        /// Returns the <see cref="GeographicObject"/>s stored in this <see cref="Selection"/> object.
        /// </summary>
        [Category("Search")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Localizable(false)]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        [Description("Returns the current list of selected items in the map.")]
        [Browsable(true)]
        public List<GeographicObject> Items
        {
            get
            {
                List<GeographicObject> items;
                // Returns the live list, not a copy. Callers that enumerate it race with Select
                // and Deselect, and the lock does not cover that.
                lock (this.SyncRoot)
                {
                    items = this._Items;
                }
                return items;
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="SelectionOrigin"/> of the <see cref="Selection"/> objects.
        /// </summary>
        public static SelectionOrigin Origin
        {
            get
            {
                return Selection._Origin;
            }
            set
            {
                Selection._Origin = value;
            }
        }

        /// <summary>
        /// Returns the smallest <see cref="RectangleF"/> that contains all committed selections.
        /// </summary>
        internal RectangleF ProjectedExtent
        {
            get
            {
                RectangleF extent;
                lock (this.SyncRoot)
                {
                    extent = this._CommittedSelectionPath.GetBounds();
                }
                return extent;
            }
        }

        /// <summary>
        /// Gets the <see cref="Map"/> <see cref="Projection"/> that is used to calculate distances.
        /// </summary>
        internal Projection Projection
        {
            get
            {
                return this._Projection;
            }
            set
            {
                // A projection change invalidates all projected geometry, so everything is
                // cleared.
                if (this._Projection == null || !this._Projection.Equals(value))
                {
                    this._Projection = value;
                    this.Clear();
                }
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="OutlinedStyle"/> that defines the appearance of the ruler.
        /// </summary>
        /// <exception cref="System.ArgumentNullException"><paramref name="value"/> is <b>null</b>.</exception>
        public OutlinedStyle RulerStyle
        {
            get
            {
                return this._RulerPenStyle;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("RulerStyle", "The style used to paint rulers cannot be null.");
                }

                this._RulerPenStyle = value;
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="TextStyle"/> that defines the appearance of the ruler text.
        /// </summary>
        /// <exception cref="System.ArgumentNullException"><paramref name="value"/> is <b>null</b>.</exception>
        public TextStyle RulerTextStyle
        {
            get
            {
                return this._RulerTextStyle;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("RulerTextStyle", "The style used to paint ruler text cannot be null.");
                }

                this._RulerTextStyle = value;
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="SearchMode"/> of the <see cref="Selection"/> objects.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Category("Search")]
        [Localizable(false)]
        [DefaultValue(typeof(SearchMode), "IsCompletelyContained")]
        [Description("Controls how geographic objects interact with selection shapes during a search.")]
        [Browsable(true)]
        public SearchMode SearchMode
        {
            get
            {
                return this._SearchMode;
            }
            set
            {
                this._SearchMode = value;
            }
        }

        /// <summary>
        /// Gets or sets the shape used to attempt new selections.
        /// </summary>
        [Localizable(false)]
        [Description("Controls the shape of new selections.")]
        [DefaultValue(typeof(SelectionShape), "Rectangle")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Category("Behavior")]
        public SelectionShape SelectionShape
        {
            get
            {
                return this._SelectionShape;
            }
            set
            {
                if (!this._SelectionShape.Equals(value))
                {
                    // Point selection turns off off-screen selection. Switching back to another
                    // shape does not turn it on again.
                    if (value == SelectionShape.Point)
                    {
                        this._IsSelectingOffScreen = false;
                    }
                    this._SelectionShape = value;
                    // Changing the shape commits any shape still being drawn, so it is never
                    // redrawn as a different shape.
                    this.CommitSelection();
                }
            }
        }

        /// <summary>
        /// Returns the <see cref="Polygon"/> objects committed to this instance.
        /// </summary>
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public List<Polygon> SelectionShapes
        {
            get
            {
                List<Polygon> paths;
                lock (this.SyncRoot)
                {
                    paths = this._SelectionShapes;
                }
                return paths;
            }
        }

        /// <summary>
        /// Adds an object to the selection.
        /// </summary>
        /// <param name="item">The <see cref="GeographicObject"/> to add to the selection.</param>
        public void Add(GeographicObject item)
        {
            if (item is GeographicPath)
            {
                GeographicPath geographicPath = (GeographicPath)item;
                lock (geographicPath.GraphicsPathSyncRoot)
                {
                    this.Add(geographicPath.GetGraphicsPath());
                }
            }
            else
            {
                GraphicsPath rectanglePath = new GraphicsPath();
                rectanglePath.AddRectangle(item.ProjectedExtent);
                this.Add(rectanglePath);
            }
        }

        /// <summary>
        /// Adds a <see cref="GraphicsPath"/> to the <see cref="Selection"/>.
        /// </summary>
        /// <param name="path">The <see cref="GraphicsPath"/> to add to the <see cref="Selection"/>.</param>
        public void Add(GraphicsPath path)
        {
            // A path whose final point type is a plain Line is cloned before it is appended. Any
            // other path, including a closed one (its last type carries the CloseSubpath flag), is
            // appended directly. An empty path throws here, because PointCount - 1 is -1.
            if (path.PathTypes[path.PointCount - 1] == (byte)PathPointType.Line)
            {
                GraphicsPath safePath = path.Clone() as GraphicsPath;
                lock (this.SyncRoot)
                {
                    // AddPath with connect false keeps each selection as a separate subpath.
                    // OnSelectionAdded and ToString count shapes by subpath.
                    this._CommittedSelectionPath.AddPath(safePath, false);
                }
                this.OnSelectionAdded();
            }
            else
            {
                lock (this.SyncRoot)
                {
                    this._CommittedSelectionPath.AddPath(path, false);
                }
                this.OnSelectionAdded();
            }
            if (this._IsAnimated)
            {
                // Starts the 50 ms pulse timer. Clear and CommitSelection stop it with Infinite.
                this._DisplayTimer.Change(50, 50);
            }
        }

        /// <summary>
        /// Clears the selection.
        /// </summary>
        public void Clear()
        {
            lock (this.SyncRoot)
            {
                this._CommittedSelectionPath.Reset();
                this._EditingSelectionPath.Reset();
                this._Items.Clear();
                this._SelectedPolygonPath.Reset();
                this._SelectedLinePath.Reset();
                this._Ruler.Reset();
                this._RulerText.Reset();
                this._RulerTextStartPoint = PointF.Empty;
                this._RulerTextEndPoint = PointF.Empty;
                this._RulerTextVerticalEndPoint = PointF.Empty;
                this._SelectionShapes.Clear();
                this._DisplayTimer.Change(Timeout.Infinite, Timeout.Infinite);
                this.Refresh();
            }
        }

        /// <summary>
        /// Adds a control point to the current selection shape.
        /// </summary>
        /// <param name="projectedCoordinate">A <see cref="PointF"/> that defines a control point to add to the current selection shape.</param>
        public void CommitPoint(PointF projectedCoordinate)
        {
            // Duplicate clicks on the same coordinate are ignored so the polygon gets no
            // zero-length edges. The ruler start still moves to the clicked point.
            if (!this._PolygonPoints.Contains(projectedCoordinate))
            {
                this._PolygonPoints.Add(projectedCoordinate);
            }
            if (this._SelectionShape == SelectionShape.Polygon)
            {
                this._RulerTextStartPoint = projectedCoordinate;
            }
        }

        /// <summary>
        /// Completes the current ongoing selection process.
        /// </summary>
        public void CommitSelection()
        {
            lock (this.SyncRoot)
            {
                // Fewer than three points cannot enclose an area, so a click without a drag, or a
                // polygon with one segment, is dropped instead of committed.
                if (this._EditingSelectionPath.PointCount > 2)
                {
                    this.Add(this._EditingSelectionPath);
                }
                else if (this._CommittedSelectionPath.PointCount == 0)
                {
                    this._DisplayTimer.Change(Timeout.Infinite, Timeout.Infinite);
                }
                this._EditingSelectionPath.Reset();
                this._IsDrawingNewSelection = false;
                this._Ruler.Reset();
                this._RulerText.Reset();
                this._RulerTextStartPoint = PointF.Empty;
                this._RulerTextEndPoint = PointF.Empty;
                this._RulerTextVerticalEndPoint = PointF.Empty;
                this._IsRulerVisible = false;
                // Resets the committed fill phase so each new commit starts from the same point in
                // the pulse.
                this._DisplayIterator = 207;
            }
            this.Refresh();
        }

        /// <summary>
        /// Continues a current in-progress selection.
        /// </summary>
        /// <param name="projectedCoordinate">The <see cref="PointF"/> that defines the ending location of the current selection box.</param>
        public void ContinueSelection(PointF projectedCoordinate)
        {
            lock (this.SyncRoot)
            {
                // Square uses the larger of the two axis distances, so the side follows whichever
                // direction the pointer moved furthest.
                float xDistance = Math.Abs((float)(projectedCoordinate.X - this._CurrentSelectionStartPoint.X));
                float yDistance = Math.Abs((float)(projectedCoordinate.Y - this._CurrentSelectionStartPoint.Y));
                float distance = Math.Max(xDistance, yDistance);
                PointF p1 = PointF.Empty;
                PointF p2 = PointF.Empty;

                this._EditingSelectionPath.Reset();
                this._Ruler.Reset();
                this._RulerText.Reset();

                this._IsDrawingNewSelection = true;

                switch (this._SelectionShape)
                {
                    case SelectionShape.Circle:
                        switch (Selection._Origin)
                        {
                            case SelectionOrigin.UpperLeft:
                            case SelectionOrigin.Center:
                                // Circle radius is the straight-line distance from the start point
                                // to the pointer. For example, an offset of (3, 4) gives radius 5
                                // and a 10 x 10 bounding box. Both origins draw the circle around
                                // the start point.
                                float radius = (float)Math.Sqrt(Math.Pow(Convert.ToDouble(projectedCoordinate.X - this._CurrentSelectionStartPoint.X), 2) + Math.Pow(Convert.ToDouble(projectedCoordinate.Y - this._CurrentSelectionStartPoint.Y), 2));
                                p1 = new PointF((this._CurrentSelectionStartPoint.X - radius), this._CurrentSelectionStartPoint.Y - radius);
                                p2 = new PointF(this._CurrentSelectionStartPoint.X + radius, this._CurrentSelectionStartPoint.Y + radius);
                                this._EditingSelectionPath.AddEllipse(new RectangleF(p1.X, p1.Y, p2.X - p1.X, p2.Y - p1.Y));

                                this._RulerTextEndPoint = projectedCoordinate;
                                break;
                        }
                        break;

                    case SelectionShape.Ellipse:
                        switch (Selection._Origin)
                        {
                            case SelectionOrigin.UpperLeft:
                                this._EditingSelectionPath.AddEllipse(RectangleF.FromLTRB(
                                    Math.Min(this._CurrentSelectionStartPoint.X, projectedCoordinate.X),
                                    Math.Min(this._CurrentSelectionStartPoint.Y, projectedCoordinate.Y),
                                    Math.Max(projectedCoordinate.X, this._CurrentSelectionStartPoint.X),
                                    Math.Max(projectedCoordinate.Y, this._CurrentSelectionStartPoint.Y)));

                                this._RulerTextStartPoint = new PointF((this._CurrentSelectionStartPoint.X + projectedCoordinate.X) * 0.5f,
                                    (this._CurrentSelectionStartPoint.Y + projectedCoordinate.Y) * 0.5f);
                                this._RulerTextEndPoint = new PointF(projectedCoordinate.X, (this._CurrentSelectionStartPoint.Y + projectedCoordinate.Y) * 0.5f);
                                this._RulerTextVerticalEndPoint = new PointF(this._RulerTextStartPoint.X, projectedCoordinate.Y);
                                break;

                            case SelectionOrigin.Center:
                                // Mirrors the pointer offset around the start point. When the
                                // offset is negative, p2 is left of p1 and the RectangleF width is
                                // negative.
                                float offsetX = (projectedCoordinate.X - this._CurrentSelectionStartPoint.X);
                                float offsetY = (projectedCoordinate.Y - this._CurrentSelectionStartPoint.Y);
                                p1 = new PointF(this._CurrentSelectionStartPoint.X - offsetX, this._CurrentSelectionStartPoint.Y - offsetY);
                                p2 = new PointF(this._CurrentSelectionStartPoint.X + offsetX, this._CurrentSelectionStartPoint.Y + offsetY);
                                this._EditingSelectionPath.AddEllipse(new RectangleF(p1.X, p1.Y, p2.X - p1.X, p2.Y - p1.Y));

                                this._RulerTextEndPoint = new PointF(p2.X, (p2.Y + p1.Y) * 0.5f);
                                this._RulerTextVerticalEndPoint = new PointF((p2.X + p1.X) * 0.5f, p2.Y);
                                break;
                        }
                        break;

                    case SelectionShape.Square:
                        switch (Selection._Origin)
                        {
                            case SelectionOrigin.UpperLeft:
                                xDistance = Math.Abs((float)(projectedCoordinate.X - this._CurrentSelectionStartPoint.X));
                                yDistance = Math.Abs((float)(projectedCoordinate.Y - this._CurrentSelectionStartPoint.Y));
                                distance = Math.Max(xDistance, yDistance);
                                p1 = PointF.Empty;
                                p2 = PointF.Empty;
                                // The square grows from the fixed start corner toward the
                                // pointer's quadrant. For example, start (10, 10) and pointer (4,
                                // 13) give distance 6, so the square spans X 4..10 and Y 10..16.
                                if (projectedCoordinate.X < this._CurrentSelectionStartPoint.X)
                                {
                                    p1.X = this._CurrentSelectionStartPoint.X - distance;
                                    p2.X = this._CurrentSelectionStartPoint.X;
                                }
                                else
                                {
                                    p1.X = this._CurrentSelectionStartPoint.X;
                                    p2.X = this._CurrentSelectionStartPoint.X + distance;
                                }
                                if (projectedCoordinate.Y < this._CurrentSelectionStartPoint.Y)
                                {
                                    p1.Y = this._CurrentSelectionStartPoint.Y - distance;
                                    p2.Y = this._CurrentSelectionStartPoint.Y;
                                }
                                else
                                {
                                    p1.Y = this._CurrentSelectionStartPoint.Y;
                                    p2.Y = this._CurrentSelectionStartPoint.Y + distance;
                                }
                                this._EditingSelectionPath.AddRectangle(RectangleF.FromLTRB(p1.X, p1.Y, p2.X, p2.Y));

                                this._RulerTextStartPoint = new PointF((p2.X + p1.X) * 0.5f,
                                    (p2.Y + p1.Y) * 0.5f);
                                this._RulerTextEndPoint = new PointF(p2.X, (p2.Y + p1.Y) * 0.5f);
                                this._RulerTextVerticalEndPoint = new PointF((p2.X + p1.X) * 0.5f, p2.Y);
                                break;

                            case SelectionOrigin.Center:
                                xDistance = Math.Abs((float)(projectedCoordinate.X - this._CurrentSelectionStartPoint.X));
                                yDistance = Math.Abs((float)(projectedCoordinate.Y - this._CurrentSelectionStartPoint.Y));
                                distance = Math.Max(xDistance, yDistance);
                                p1 = new PointF(this._CurrentSelectionStartPoint.X - distance, this._CurrentSelectionStartPoint.Y - distance);
                                p2 = new PointF(this._CurrentSelectionStartPoint.X + distance, this._CurrentSelectionStartPoint.Y + distance);
                                this._EditingSelectionPath.AddRectangle(RectangleF.FromLTRB(
                                    Math.Min(p1.X, p2.X),
                                    Math.Min(p1.Y, p2.Y),
                                    Math.Max(p1.X, p2.X),
                                    Math.Max(p1.Y, p2.Y)));

                                this._RulerTextEndPoint = new PointF(p2.X, (p2.Y + p1.Y) * 0.5f);
                                this._RulerTextVerticalEndPoint = new PointF((p2.X + p1.X) * 0.5f, p2.Y);
                                break;
                        }
                        break;

                    case SelectionShape.Rectangle:
                        switch (Selection._Origin)
                        {
                            case SelectionOrigin.UpperLeft:
                                this._EditingSelectionPath.AddRectangle(RectangleF.FromLTRB(
                                    Math.Min(this._CurrentSelectionStartPoint.X, projectedCoordinate.X),
                                    Math.Min(this._CurrentSelectionStartPoint.Y, projectedCoordinate.Y),
                                    Math.Max(projectedCoordinate.X, this._CurrentSelectionStartPoint.X),
                                    Math.Max(projectedCoordinate.Y, this._CurrentSelectionStartPoint.Y)));

                                this._RulerTextStartPoint = new PointF((this._CurrentSelectionStartPoint.X + projectedCoordinate.X) * 0.5f,
                                    (this._CurrentSelectionStartPoint.Y + projectedCoordinate.Y) * 0.5f);
                                this._RulerTextEndPoint = new PointF(projectedCoordinate.X, this._RulerTextStartPoint.Y);
                                this._RulerTextVerticalEndPoint = new PointF(this._RulerTextStartPoint.X, projectedCoordinate.Y);
                                break;

                            case SelectionOrigin.Center:
                                // Offsets are signed here, so p1 and p2 can swap sides. Min and
                                // Max below reorder them.
                                xDistance = projectedCoordinate.X - this._CurrentSelectionStartPoint.X;
                                yDistance = projectedCoordinate.Y - this._CurrentSelectionStartPoint.Y;
                                p1 = new PointF(this._CurrentSelectionStartPoint.X - xDistance, this._CurrentSelectionStartPoint.Y - yDistance);
                                p2 = new PointF(this._CurrentSelectionStartPoint.X + xDistance, this._CurrentSelectionStartPoint.Y + yDistance);
                                this._EditingSelectionPath.AddRectangle(RectangleF.FromLTRB(Math.Min(p1.X, p2.X),
                                    Math.Min(p1.Y, p2.Y),
                                    Math.Max(p1.X, p2.X),
                                    Math.Max(p1.Y, p2.Y)));

                                this._RulerTextEndPoint = new PointF(p2.X, (p2.Y + p1.Y) * 0.5f);
                                this._RulerTextVerticalEndPoint = new PointF((p2.X + p1.X) * 0.5f, p2.Y);
                                break;
                        }
                        break;

                    case SelectionShape.Polygon:
                        // The live pointer is appended to a copy of the committed points so moving
                        // the mouse never alters _PolygonPoints.
                        List<PointF> points = new List<PointF>(this._PolygonPoints);
                        points.Add(projectedCoordinate);

                        // GDI+ AddPolygon needs at least three points, so shorter input is drawn
                        // as an open line.
                        if (points.Count < 3)
                        {
                            this._EditingSelectionPath.AddLines(points.ToArray());
                        }
                        else
                        {
                            this._EditingSelectionPath.AddPolygon(points.ToArray());
                        }

                        this._RulerTextEndPoint = projectedCoordinate;
                        break;
                }
            }
            this.Refresh();
        }

        /// <summary>
        /// Deselects specified objects.
        /// </summary>
        /// <param name="item">The <see cref="GeographicObject"/> to deselect.</param>
        public void Deselect(GeographicObject item)
        {
            Int32 i;
            GeographicObject geographicObject;
            GeographicPath geographicPath;
            GraphicsPath safePath;

            lock (this.SyncRoot)
            {
                if (!this._Items.Contains(item))
                {
                    return;
                }

                //// remove the object from the selection list
                this._Items.Remove(item);
                // After the removal, the remaining items are kept in reverse Z order so the
                // rebuilt highlight paths draw them in that order.
                this._Items.Sort(GeographicObject.ZOrderReverseComparison);

                //// clear all selection paths
                this._SelectedPolygonPath.Reset();
                this._SelectedLinePath.Reset();

                //// readd all of the selected objects, in reverse depth order
                for (i = 0; i < this._Items.Count; i++)
                {
                    geographicObject = this._Items[i];
                    geographicPath = geographicObject as GeographicPath;
                    if (geographicPath == null)
                    {
                        //// if it's not a geographicpath, then it should be a geometric object (image, sphere)
                        this._SelectedPolygonPath.AddRectangle(geographicObject.ProjectedExtent);
                    }
                    else
                    {
                        lock (geographicPath.GraphicsPathSyncRoot)
                        {
                            GraphicsPath path = geographicPath.GetGraphicsPath();
                            // Geometry ending in a plain Line goes to the line path, which is
                            // stroked only. Everything else goes to the filled polygon path.
                            if (path.PathTypes[path.PointCount - 1] == (byte)PathPointType.Line)
                            {
                                safePath = path.Clone() as GraphicsPath;
                                this._SelectedLinePath.AddPath(safePath, false);
                                safePath.Dispose();
                            }
                            else
                            {
                                this._SelectedPolygonPath.AddPath(path, false);
                            }
                        }
                    }
                }
                if (this._IsAnimated)
                {
                    this._DisplayTimer.Change(50, 50);
                }
            }
            this.Refresh();
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        /// <param name="disposing"><b>true</b> to release both managed and unmanaged resources; <b>false</b> to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            if (this._CommittedSelectionBrush != null)
            {
                this._CommittedSelectionBrush.Dispose();
                this._CommittedSelectionBrush = null;
            }
            if (this._CommittedSelectionPath != null)
            {
                this._CommittedSelectionPath.Dispose();
                this._CommittedSelectionPath = null;
            }
            if (this._CommittedSelectionPen != null)
            {
                this._CommittedSelectionPen.Dispose();
                this._CommittedSelectionPen = null;
            }
            if (this._CommittedSelectionStyle != null)
            {
                this._CommittedSelectionStyle.Dispose();
                this._CommittedSelectionStyle = null;
            }
            if (this._DisplayTimer != null)
            {
                this._DisplayTimer.Dispose();
                this._DisplayTimer = null;
            }
            if (this._EditingSelectionBrush != null)
            {
                this._EditingSelectionBrush.Dispose();
                this._EditingSelectionBrush = null;
            }
            if (this._EditingSelectionPath != null)
            {
                this._EditingSelectionPath.Dispose();
                this._EditingSelectionPath = null;
            }
            if (this._EditingSelectionPen != null)
            {
                this._EditingSelectionPen.Dispose();
                this._EditingSelectionPen = null;
            }
            if (this._EditingSelectionStyle != null)
            {
                this._EditingSelectionStyle.Dispose();
                this._EditingSelectionStyle = null;
            }
            if (this._Ruler != null)
            {
                this._Ruler.Dispose();
                this._Ruler = null;
            }
            if (this._RulerPen != null)
            {
                this._RulerPen.Dispose();
                this._RulerPen = null;
            }
            if (this._RulerPenStyle != null)
            {
                this._RulerPenStyle.Dispose();
                this._RulerPenStyle = null;
            }
            if (this._RulerText != null)
            {
                this._RulerText.Dispose();
                this._RulerText = null;
            }
            if (this._RulerTextBrush != null)
            {
                this._RulerTextBrush.Dispose();
                this._RulerTextBrush = null;
            }
            if (this._RulerTextFont != null)
            {
                this._RulerTextFont.Dispose();
                this._RulerTextFont = null;
            }
            if (this._RulerTextPen != null)
            {
                this._RulerTextPen.Dispose();
                this._RulerTextPen = null;
            }
            if (this._RulerTextStyle != null)
            {
                this._RulerTextStyle.Dispose();
                this._RulerTextStyle = null;
            }
            if (this._SelectedItemBrush != null)
            {
                this._SelectedItemBrush.Dispose();
                this._SelectedItemBrush = null;
            }
            if (this._SelectedPolygonPen != null)
            {
                this._SelectedPolygonPen.Dispose();
                this._SelectedPolygonPen = null;
            }
            if (this._SelectedPolygonPath != null)
            {
                this._SelectedPolygonPath.Dispose();
                this._SelectedPolygonPath = null;
            }
            if (this._SelectedPolygonStyle != null)
            {
                this._SelectedPolygonStyle.Dispose();
                this._SelectedPolygonStyle = null;
            }
            if (this._SelectedLinePath != null)
            {
                this._SelectedLinePath.Dispose();
                this._SelectedLinePath = null;
            }
            if (this._SelectedLineStyle != null)
            {
                this._SelectedLineStyle.Dispose();
                this._SelectedLineStyle = null;
            }
            // GDI+ objects are released on both the Dispose and the finalizer path. Managed lists
            // are touched only when disposing.
            if (disposing)
            {
                if (this._Items != null)
                {
                    try
                    {
                        try
                        {
                            this._Items.Clear();
                        }
                        catch
                        {
                        }
                    }
                    finally
                    {
                        this._Items = null;
                    }
                }
                if (this._SelectionShapes != null)
                {
                    try
                    {
                        try
                        {
                            this._SelectionShapes.Clear();
                        }
                        catch
                        {
                        }
                    }
                    finally
                    {
                        this._SelectionShapes = null;
                    }
                }
                if (this._PolygonPoints != null)
                {
                    this._PolygonPoints.Clear();
                    this._PolygonPoints = null;
                }

                this._Projection = null;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Draws a ruler with its distance label.
        /// </summary>
        /// <param name="context">The <see cref="GraphicsContext"/> that defines the current drawing operation.</param>
        /// <param name="startPoint">The <see cref="PointF"/> that defines the starting point of the ruler.</param>
        /// <param name="endPoint">the <see cref="PointF"/> that defines the ending point of the ruler.</param>
        private void DrawRuler(GraphicsContext context, PointF startPoint, PointF endPoint)
        {
            // The length is measured geodesically through the projection, not from the projected
            // planar distance, so rulers show real-world distances.
            Distance safeDistance = this._Projection.ToPosition(startPoint).DistanceTo(this._Projection.ToPosition(endPoint));
            if (this._IsDistanceUnitAutomatic)
            {
                safeDistance = safeDistance.ToLocalUnitType();
            }
            else
            {
                safeDistance = safeDistance.ToUnitType(this._LabelDistanceUnit);
            }

            PointF pixelStartPoint = context.ToPixel(startPoint);
            PointF pixelEndPoint = context.ToPixel(endPoint);

            this._RulerText.Reset();
            this._RulerText.AddString(safeDistance.ToString("v.v uuu"), this._RulerTextStyle.Font.FontFamily, (Int32)this._RulerTextStyle.Font.Style, this._RulerTextStyle.Font.Size, PointF.Empty, GeographicObject.DefaultStringFormat);

            Matrix textMatrix = new Matrix();

            RectangleF bounds = this._RulerText.GetBounds();
            // Moves the text's top-left to the origin, then centres it horizontally and drops it 4
            // pixels, so it sits just beside the ruler line once rotated.
            textMatrix.Translate(-bounds.Left, -bounds.Top, MatrixOrder.Append);
            textMatrix.Translate((-bounds.Width * 0.5f), 4, MatrixOrder.Append);

            // LineAngle already adds 90 and this adds another 90, so the text runs along the
            // ruler. The map rotation is added so the label follows the rotated view.
            float angle = Convert.ToSingle(this.LineAngle(startPoint, endPoint) + 90 + context.Rotation.DecimalDegrees);

            // Angles from 90 to 270 would render the text upside down, so it is flipped by 180.
            // The result can exceed 360, which Matrix.Rotate accepts.
            if (angle >= 90 && angle <= 270)
            {
                angle += 180f;
            }

            textMatrix.Rotate(angle, MatrixOrder.Append);
            this._RulerText.Transform(textMatrix);
            textMatrix.Reset();

            bounds = this._RulerText.GetBounds();

            //// if the text will not fit inside the selection box, then make it smaller...
            if (this._SelectionShape != SelectionShape.Polygon)
            {
                SizeF selectionBoundsPixelSize = context.ToPixelSize(this._EditingSelectionPath.GetBounds());
                // The label may use at most half of the selection's pixel width and height. The
                // smaller of the two factors is applied uniformly so the text keeps its aspect
                // ratio. For example, a 200x40 px box with 120x20 px text gives widthScale 100/120
                // ≈ 0.83 and heightScale 20/20 = 1, so 0.83 is used. A zero-size selection gives a
                // zero scale, which collapses the text.
                if (bounds.Width > selectionBoundsPixelSize.Width * 0.5f || bounds.Height > selectionBoundsPixelSize.Height * 0.5f)
                {
                    //// get the x and y scaling factors
                    float widthScale = (selectionBoundsPixelSize.Width * 0.5f / bounds.Width);
                    float heightScale = (selectionBoundsPixelSize.Height * 0.5f) / bounds.Height;

                    if (widthScale < heightScale)
                    {
                        textMatrix.Scale(widthScale, widthScale, MatrixOrder.Append);
                    }
                    else
                    {
                        textMatrix.Scale(heightScale, heightScale, MatrixOrder.Append);
                    }

                    this._RulerText.Transform(textMatrix);
                    textMatrix.Reset();
                    bounds = this._RulerText.GetBounds();
                }
            }

            // Places the rotated and scaled text at the ruler's pixel midpoint. The text is built
            // in pixel space, which is why the Graphics transform is reset before drawing.
            textMatrix.Translate((pixelStartPoint.X + pixelEndPoint.X) * 0.5f, (pixelStartPoint.Y + pixelEndPoint.Y) * 0.5f, MatrixOrder.Append);
            this._RulerText.Transform(textMatrix);
            textMatrix.Dispose();

            // The ruler and text are in pixels, but OnPaint set a projected transform on the
            // Graphics. Any drawing that comes after this in OnPaint therefore runs without that
            // transform.
            context.Graphics.ResetTransform();
            context.Graphics.DrawLine(this._RulerPen, pixelStartPoint, pixelEndPoint);
            context.Graphics.FillPath(this._RulerTextBrush, this._RulerText);
        }

        /// <summary>
        /// Returns whether a given point is enclosed by the <see cref="Selection"/> object or not.
        /// </summary>
        public bool IsVisible(PointF projectedCoordinate)
        {
            bool isVisible;
            lock (this.SyncRoot)
            {
                if (this._CommittedSelectionPath == null || this._CommittedSelectionPath.PointCount == 0)
                {
                    return false;
                }
                isVisible = false;
                // The committed path is tested as closed and the editing path as open. The
                // committed test returns early on empty, so the editing shape is never tested when
                // nothing is committed.
                isVisible = PolyMath.IsEnclosing(this._CommittedSelectionPath.PathPoints, true, projectedCoordinate);
                if (!isVisible && this._EditingSelectionPath.PointCount != 0)
                {
                    isVisible = PolyMath.IsEnclosing(this._EditingSelectionPath.PathPoints, false, projectedCoordinate);
                }
            }
            return isVisible;
        }

        /// <summary>
        /// Returns the angle based on two points.
        /// </summary>
        /// <param name="point1">The <see cref="PointF"/> that defines the first point.</param>
        /// <param name="point2">The <see cref="PointF"/> that defines the second point.</param>
        private double LineAngle(PointF point1, PointF point2)
        {
            double dx = point2.X - point1.X;
            double dy = point2.Y - point1.Y;
            // Angle in degrees, offset by 90 so 0 points along the screen's negative Y axis. For
            // example, dx = 1 and dy = 0 gives 90 + 0 = 90.
            return 90.0D + 180.0D / Math.PI * Math.Atan2(dy, dx);
        }

        /// <summary>
        /// Defines the maximum selection capability.
        /// </summary>
        private static Int32 _MaximumAllowedSelections = 100;

        /// <summary>
        /// Defines the <see cref="SelectionOrigin"/> of the <see cref="Selection"/> object.
        /// </summary>
        private static SelectionOrigin _Origin = SelectionOrigin.UpperLeft;

        /// <summary>
        /// Draws the selection on the map.
        /// </summary>
        /// <param name="context">The <see cref="GraphicsContext"/> to use when drawing.</param>
        protected override void OnPaint(GraphicsContext context)
        {
            lock (this.SyncRoot)
            {
                // Paths are in projected coordinates, so the map transform is applied before
                // drawing. The order keeps selected items under the selection shapes, with the
                // editing shape on top.
                context.Graphics.Transform = context.Transform;
                //// draw selected polygons...
                if (this._SelectedPolygonPath.PointCount != 0)
                {
                    RectangleF selectedPolygonExtent = this._SelectedPolygonPath.GetBounds();
                    if (selectedPolygonExtent.IntersectsWith(context.ProjectedExtent))
                    {
                        this._SelectedPolygonStyle.InvokePaintStarted(context);
                        this._SelectedPolygonStyle.InvokePaint(context, this._SelectedPolygonPath);
                    }
                }

                //// draw selected lines...
                if (this._SelectedLinePath.PointCount != 0)
                {
                    RectangleF selectedLineExtent = this._SelectedLinePath.GetBounds();
                    if (selectedLineExtent.IntersectsWith(context.ProjectedExtent))
                    {
                        this._SelectedLineStyle.InvokePaintStarted(context);
                        this._SelectedLineStyle.InvokePaint(context, this._SelectedLinePath);
                    }
                }

                //// draw committed selections...
                if (this._CommittedSelectionPath.PointCount != 0)
                {
                    RectangleF committedSelectionExtent = this._CommittedSelectionPath.GetBounds();
                    if (committedSelectionExtent.IntersectsWith(context.ProjectedExtent))
                    {
                        this._CommittedSelectionStyle.InvokePaintStarted(context);
                        this._CommittedSelectionStyle.InvokePaint(context, this._CommittedSelectionPath);
                    }
                }

                //// draw editing selections...
                if (this._EditingSelectionPath.PointCount != 0)
                {
                    RectangleF ongoingSelectionExtent = this._EditingSelectionPath.GetBounds();
                    if (ongoingSelectionExtent.IntersectsWith(context.ProjectedExtent))
                    {
                        this._EditingSelectionStyle.InvokePaintStarted(context);
                        this._EditingSelectionStyle.InvokePaint(context, this._EditingSelectionPath);
                    }
                }

                //// draw measuring cursors...
                if (this._IsRulerVisible)
                {
                    RectangleF viewport = context.ProjectedExtent;
                    // Rulers are skipped only when both the start and the end point are off
                    // screen.
                    if (viewport.Contains(this._RulerTextStartPoint) || context.ProjectedExtent.Contains(this._RulerTextEndPoint))
                    {
                        switch (this._SelectionShape)
                        {
                            case SelectionShape.Ellipse:
                            case SelectionShape.Square:
                            case SelectionShape.Rectangle:
                                this.DrawRuler(context, this._RulerTextStartPoint, this._RulerTextEndPoint);
                                this.DrawRuler(context, this._RulerTextStartPoint, this._RulerTextVerticalEndPoint);
                                break;
                            case SelectionShape.Polygon:
                                this.DrawRuler(context, this._RulerTextStartPoint, this._RulerTextEndPoint);
                                // With at least two committed points, a second ruler measures the
                                // closing edge back to the first point.
                                if (this._PolygonPoints.Count > 1)
                                {
                                    this.DrawRuler(context, this._PolygonPoints[0], this._RulerTextEndPoint);
                                }
                                break;
                            case SelectionShape.Circle:
                                this.DrawRuler(context, this._RulerTextStartPoint, this._RulerTextEndPoint);
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Updates the <see cref="SelectionShapes"/> to reflect the committed selection geometry.
        /// </summary>
        private void OnSelectionAdded()
        {
            lock (this.SyncRoot)
            {
                // Rebuilds the whole Polygon cache from scratch, one Polygon per subpath. This
                // runs on every add, so it costs time linear in the number of committed shapes.
                GraphicsPathIterator committedSelectionIterator = new GraphicsPathIterator(this._CommittedSelectionPath);
                GraphicsPath subPath;
                Boolean closed;

                this._SelectionShapes.Clear();
                for (Int32 x = 0; x < committedSelectionIterator.SubpathCount; x++)
                {
                    subPath = new GraphicsPath();
                    committedSelectionIterator.NextSubpath(subPath, out closed);
                    this._SelectionShapes.Add(new Polygon(this.Projection, Drawing.Styles.Style.Default, Percent.Zero, this.Projection.ToPosition(subPath.PathPoints)));
                }
            }
        }

        /// <summary>
        /// Selects specified objects.
        /// </summary>
        /// <param name="items">The list of <see cref="GeographicObject"/>s to select.</param>
        public void Select(IEnumerable<GeographicObject> items)
        {
            lock (this.SyncRoot)
            {
                // The limit is checked only on entry, so one call can push the count past
                // MaximumSelectedItems.
                if (this._Items.Count >= Selection.MaximumSelectedItems)
                {
                    return;
                }

                GeographicPath geographicPath;
                foreach (GeographicObject item in items)
                {
                    if (!this._Items.Contains(item))
                    {
                        this._Items.Add(item);
                        geographicPath = item as GeographicPath;
                        if (geographicPath == null)
                        {
                            //// if it's not a geographicpath, then it should be a geometric object (image, sphere)
                            this._SelectedPolygonPath.AddRectangle(item.ProjectedExtent);
                        }
                        else
                        {
                            lock (geographicPath.GraphicsPathSyncRoot)
                            {
                                // In this overload every path, open lines included, goes into the
                                // filled polygon path.
                                this._SelectedPolygonPath.AddPath(geographicPath.GetGraphicsPath(), false);
                            }
                        }
                    }
                }
                this._Items.Sort(GeographicObject.ZOrderReverseComparison);
            }
            if (this._IsAnimated)
            {
                this._DisplayTimer.Change(50, 50);
            }
            this.Refresh();
        }

        /// <summary>
        /// Selects the selectable objects of a list.
        /// </summary>
        /// <param name="items">The list of <see cref="GeographicObject"/>s to select.</param>
        public void Select(IList<GeographicObject> items)
        {
            lock (this.SyncRoot)
            {
                if (this._Items.Count >= Selection.MaximumSelectedItems)
                {
                    return;
                }

                Int32 length = items.Count;
                GeographicObject item;
                GeographicPath geographicPath;
                for (Int32 x = 0; x < length; x++)
                {
                    item = items[x];
                    // Only this overload checks IsSelectable.
                    if (item.IsSelectable && !this._Items.Contains(item))
                    {
                        this._Items.Add(item);
                        geographicPath = item as GeographicPath;
                        if (geographicPath == null)
                        {
                            //// if it's not a geographicpath, then it should be a geometric object (image, sphere)
                            this._SelectedPolygonPath.AddRectangle(item.ProjectedExtent);
                        }
                        else
                        {
                            // The path of a GeographicPath is not added here, so such items enter
                            // Items without a highlight.
                            lock (geographicPath.GraphicsPathSyncRoot)
                            {
                            }
                        }
                    }
                }
                this._Items.Sort(GeographicObject.ZOrderReverseComparison);
            }
            if (this._IsAnimated)
            {
                this._DisplayTimer.Change(50, 50);
            }
            this.Refresh();
        }

        /// <summary>
        /// Selects specified objects.
        /// </summary>
        /// <param name="item">The <see cref="GeographicObject"/> to select.</param>
        public void Select(GeographicObject item)
        {
            lock (this.SyncRoot)
            {
                // A duplicate is a no-op, as is a call made once the selection is full.
                if (this._Items.Count >= Selection.MaximumSelectedItems || this._Items.Contains(item))
                {
                    return;
                }

                //// add the object to the selection list
                this._Items.Add(item);
                this._Items.Sort(GeographicObject.ZOrderReverseComparison);

                GeographicPath geographicPath = item as GeographicPath;
                if (geographicPath == null)
                {
                    //// if it's not a geographicpath, then it should be a geometric object (image, sphere)
                    this._SelectedPolygonPath.AddRectangle(item.ProjectedExtent);
                }
                else
                {
                    GraphicsPath safePath;
                    lock (geographicPath.GraphicsPathSyncRoot)
                    {
                        GraphicsPath path = geographicPath.GetGraphicsPath();
                        if (path.PathTypes[path.PointCount - 1] == (byte)PathPointType.Line)
                        {
                            safePath = path.Clone() as GraphicsPath;
                            this._SelectedLinePath.AddPath(safePath, false);
                            safePath.Dispose();
                        }
                        else
                        {
                            this._SelectedPolygonPath.AddPath(path, false);
                        }
                    }
                }

                if (this._IsAnimated)
                {
                    this._DisplayTimer.Change(50, 50);
                }
            }
            this.Refresh();
        }

        /// <summary>
        /// Starts a new <see cref="SelectionShape"/>.
        /// </summary>
        /// <param name="projectedCoordinate">A <see cref="PointF"/> that defines the starting location of the selection.</param>
        public void StartSelection(PointF projectedCoordinate)
        {
            this._IsRulerVisible = true;
            this._IsDrawingNewSelection = true;

            // A shape still being edited when a new one starts is committed first. Any non-empty
            // path is kept, even one with fewer than three points.
            if (this._EditingSelectionPath.PointCount != 0)
            {
                this.Add(this._EditingSelectionPath);
                this._EditingSelectionPath.Reset();
                this._Ruler.Reset();
                this._RulerText.Reset();
            }

            this._CurrentSelectionStartPoint = projectedCoordinate;
            this._RulerTextStartPoint = projectedCoordinate;
            this._RulerTextEndPoint = projectedCoordinate;
            this._RulerTextVerticalEndPoint = projectedCoordinate;

            // Polygon points start with the anchor. OnPaint draws the closing ruler from
            // _PolygonPoints[0].
            if (this._SelectionShape == SelectionShape.Polygon)
            {
                this._PolygonPoints.Clear();
                this._PolygonPoints.Add(projectedCoordinate);
            }
        }

        /// <summary>
        /// Returns a <see cref="String"/> that represents the contents of the <see cref="Selection"/>.
        /// </summary>
        /// <param name="format">A <see cref="String"/> value indicating the format to use.</param>
        /// <param name="formatProvider">An <see cref="IFormatProvider"/> implementation that supplies format information about the current instance.</param>
        public override string ToString(String format, IFormatProvider formatProvider)
        {
            if (this.IsEmpty)
            {
                return "(Empty)";
            }

            // Counts subpaths, so each committed shape counts once. The editing shape is not
            // counted, so a selection that is only being drawn reports 0 shapes.
            GraphicsPathIterator committedSelectionIterator = new GraphicsPathIterator(this._CommittedSelectionPath);
            if (committedSelectionIterator.SubpathCount == 1)
            {
                return "(1 shape)";
            }

            return "(" + committedSelectionIterator.SubpathCount.ToString() + " shapes)";
        }

        /// <summary>
        /// Timer callback that pulses the selection colours. It runs on a thread-pool thread, so it
        /// can fire while or after Dispose runs. The NullReferenceException catch absorbs calls
        /// that arrive after the styles and paths are set to null, and the bare catch drops every
        /// other error so the timer thread never faults. The parameter is the unused timer state.
        /// </summary>
        private void CycleColor(Object chezburger)
        {
            try
            {
                if (this.Visible)
                {
                    // The two phases advance at different rates, 0.15 and 0.45 per tick, so the
                    // committed selection and the selected items pulse out of step. They are
                    // passed to Math.Sin as radians, but wrapped at 360, so the wrap point only
                    // bounds the value and is not one full cycle.
                    this._DisplayIterator += 0.15;
                    this._DisplayIterator2 += 0.45;
                    if (this._DisplayIterator > 360) { this._DisplayIterator %= 360; }
                    if (this._DisplayIterator2 > 360) { this._DisplayIterator2 %= 360; }
                    Double val2 = Math.Sin(this._DisplayIterator);
                    Double val1 = Math.Sin(this._DisplayIterator2);
                    // Maps sin from -1..1 onto 0..10 for the fill alpha. For example, val1 = 0
                    // gives (0 + 1) * 0.5 * 10 = 5, so the fills stay almost transparent.
                    Int32 pulseAlpha = Convert.ToInt32((((val1 + 1) * 0.5) * 10) + 0);
                    // Maps sin onto an outline alpha from 255 down to 15. For example, val1 = 1
                    // gives 255 - 240 = 15 and val1 = -1 gives 255, so the outline never fully
                    // disappears.
                    Int32 pulseDarkness = 255 - Convert.ToInt32((((val1 + 1) * 0.5) * 240));
                    Int32 fillAlpha = Convert.ToInt32((((val2 + 1) * 0.5) * 10) + 0);
                    Int32 fillDarkness = 255 - Convert.ToInt32((((val2 + 1) * 0.5) * 240));

                    // Style colours are rewritten under SyncRoot because OnPaint reads the same
                    // styles under that lock on the UI thread. Only the alpha changes, since each
                    // FromArgb keeps the existing RGB.
                    lock (this.SyncRoot)
                    {
                        this._CommittedSelectionStyle.FillColor = Color.FromArgb(fillAlpha, this._CommittedSelectionStyle.FillColor);
                        this._CommittedSelectionStyle.OutlineColor = Color.FromArgb(fillDarkness, this._CommittedSelectionStyle.OutlineColor);
                        this._SelectedPolygonStyle.FillColor = Color.FromArgb(pulseAlpha, this._SelectedPolygonStyle.FillColor);
                        this._SelectedPolygonStyle.OutlineColor = Color.FromArgb(pulseDarkness, this._SelectedPolygonStyle.OutlineColor);
                        this._SelectedLineStyle.OutlineColor = Color.FromArgb(pulseDarkness, this._SelectedLineStyle.OutlineColor);
                    }

                    // Refresh is called outside the lock so a repaint cannot run while this timer
                    // thread still holds SyncRoot.
                    this.Refresh();
                }
            }
            catch (NullReferenceException)
            {
                //// Here to capture the possible errors after .Dispose()... if not, you get a bunch of errors in output
                //// append in the finalization, when Dispose is called
            }
            catch
            {
            }
        }
    }
}
