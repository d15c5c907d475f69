namespace Dradetro.TorveLin.Shapes
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Globalization;
    using System.Xml;
    using Dradetro.TorveLin;
    using Dradetro.TorveLin.Drawing;
    using Dradetro.TorveLin.Drawing.Styles;
    using Dradetro.TorveLin.Projections;
    using Dradetro.TorveLin.Shapes;
    using Dradetro.TorveLin.Shapes.IO;

    /// <summary>
    /// A linear open polygon where the first and last points are not connected, but
    /// instead have free endpoints.
    /// </summary>
    public class Line : GeographicList
    {
        #region Events
        /// <summary>
        /// An event that is raised when the value of the Smoothing property has been changed.
        /// </summary>
        public event EventHandler SmoothingChanged;
        #endregion Events

        #region Data
        //Tension is defined as a value between zero and one (such as the interblend factor in the alpha blend) and
        //therefore uses a type of percent.  We can then use the Value property to get to the slope/tension
        //value.
        private static Percent _DefaultSmoothing = Percent.Zero;

        //The default rendering style instantiates a new OutlinedStyle that contains one disposable object, a Pen.
        //We use the disposal manager to prevent a leak by creating a new copy of Pen every single time the default
        //value is used, which would result in a massive GDI+ resource leak.
        private static Style _DefaultStyle = new UnscaledOutlinedStyle(DisposalManager.Pen(Color.FromArgb(128, Color.Black), 1f));

        //Again, we use the Percent data type since our concept of tension is valid between zero and one; each
        //constructor initializes it from the default smoothing
        private Percent _Smoothing;
        #endregion Data

        #region Constructor
        /// <summary>
        /// Constructs a new Line using the nautical latitude and longitude system.
        /// </summary>
        public Line()
            : base(Projections.Projection.Default, Line._DefaultStyle)
        {
            // Each constructor copies the static default at construction time, so later changes to
            // DefaultSmoothing do not affect existing lines.
            this._Smoothing = _DefaultSmoothing;
        }

        /// <summary>
        /// Constructs a new, empty Line object in the supplied projection.
        /// </summary>
        /// <param name="projection">Projection that is defining the absolute local-to-Earth
        /// coordinates supplied to this Line object.</param>
        public Line(Projection projection)
            : base(projection, Line._DefaultStyle)
        {
            this._Smoothing = _DefaultSmoothing;
        }

        /// <summary>
        /// Constructs a new Line object using the supplied absolute positions as coordinates
        /// for this linear geographic object.
        /// </summary>
        /// <param name="positions">Parameter list of absolute locations that are to become the
        /// coordinate list of this Line.</param>
        public Line(params Position[] positions)
            : this(_DefaultStyle, positions)
        { }

        /// <summary>
        /// Constructs a new Line object using the supplied absolute positions as coordinates
        /// for this linear geographic object.
        /// </summary>
        /// <param name="positions">IEnumerable collection of absolute locations that are to become the
        /// coordinate list of this Line.</param>
        public Line(IEnumerable<Position> positions)
            : this(_DefaultStyle, positions)
        { }

        /// <summary>
        /// Constructs a new Line geographic object from an existing line.  The line is
        /// cloned and a new object is returned with the same projection, style, smoothing, and
        /// position list.
        /// </summary>
        /// <param name="line">The original geographic object that describes the line to be 
        /// reconstructed.</param>
        public Line(Line line)
            : base(line.Projection, line.StyleLine, line)
        {
            // Immediately replaced by the source line's smoothing on the next line.
            _Smoothing = _DefaultSmoothing;
            // Copies the value through the public getter. The source's SmoothingChanged handlers
            // are not copied.
            this._Smoothing = line.Smoothing;
        }

        /// <summary>
        /// Constructs a new Line object using the supplied absolute positions as coordinates
        /// for this linear geographic object.
        /// </summary>
        /// <param name="style">Style with which the Line will be rendered on a GeoGraphics
        /// canvas.</param>
        /// <param name="positions">Parameter list of absolute locations that are to become the
        /// coordinate list of this Line.</param>
        public Line(Style style, params Position[] positions)
            : base(style, positions)
        {
            // Built without a projection argument, so the projection is whatever the base
            // constructor picks for style plus positions.
            this._Smoothing = _DefaultSmoothing;
        }

        /// <summary>
        /// Constructs a new Line object using the supplied absolute positions as coordinates
        /// for this linear geographic object.
        /// </summary>
        /// <param name="style">Style with which the Line will be rendered on a GeoGraphics
        /// canvas.</param>
        /// <param name="positions">IEnumerable list of absolute locations that are to become the
        /// coordinate list of this Line.</param>
        public Line(Style style, IEnumerable<Position> positions)
            : base(style, positions)
        {
            this._Smoothing = _DefaultSmoothing;
        }

        /// <summary>
        /// Constructs a new Line object using the GML XML readers supplied to populate the
        /// interior set of point objects and their associated geography in the natural latitude/longitude
        /// (nautical) geographic coordinate system.
        /// </summary>
        /// <param name="style">Style with which the line will be rendered on a GeoGraphics
        /// canvas.</param>
        /// <param name="reader">XML Reader positioned and ready to read under the nested
        /// LineString element structure within the GML skeleton that additional polylines are persisted
        /// within.</param>
        /// <seealso cref="WriteXml(XmlWriter)">WriteXml</seealso>
        public Line(Style style, XmlReader reader)
            : base(Projections.Projection.Default, style, reader)
        {
            // GML read through this constructor is always taken as the default projection,
            // whatever the file says.
            this._Smoothing = _DefaultSmoothing;
        }

        /// <summary>
        /// Constructs a new Line object using the supplied absolute positions as coordinates
        /// for this linear geographic object.
        /// </summary>
        /// <param name="projection">Coordinate system that the points in this geographic object belong to.</param>
        /// <param name="positions">Parameter list of absolute locations that are to become the
        /// coordinate list of this Line.</param>
        public Line(Projection projection, List<Position> positions)
            : base(projection, DefaultStyleLine, positions)
        {
            // Reads DefaultStyleLine when the constructor runs, so the line keeps the style that
            // was the default at that moment.
            this._Smoothing = _DefaultSmoothing;
        }

        /// <summary>
        /// Constructs a new Line geographic object using the supplied projection and renderable GDI+
        /// style.
        /// </summary>
        /// <param name="projection">Coordinate system that the points in this geographic object
        /// refer to.</param>
        /// <param name="style">A Style object that includes one or more GDI+ drawing primitives
        /// (Pen, Brush, or Font classes) used to render the line.</param>
        public Line(Projection projection, Style style)
            : base(projection, style)
        {
            // Starts with no points. The smoothing is the default in force at construction.
            _Smoothing = _DefaultSmoothing;
        }

        /// <summary>
        /// Constructs a new Line object using the supplied absolute positions as coordinates
        /// for this linear geographic object.
        /// </summary>
        /// <param name="projection">Coordinate system that the points in this geographic object belong to.</param>
        /// <param name="positions">IEnumerable set of absolute locations that are to become the
        /// coordinate list of this Line.</param>
        public Line(Projection projection, IEnumerable<Position> positions)
            : base(projection, DefaultStyleLine, positions)
        {
            this._Smoothing = _DefaultSmoothing;
        }

        /// <summary>
        /// Constructs a new Line object using the GML XML readers supplied to populate the
        /// interior set of point objects and their associated geography.
        /// </summary>
        /// <param name="projection">Coordinate system that the points in this geographic object belong to.</param>
        /// <param name="reader">XML Reader positioned and ready to read under the nested
        /// LineString element structure within the GML skeleton that additional polylines are persisted
        /// within.</param>
        /// <seealso cref="WriteXml(XmlWriter)">WriteXml</seealso>
        public Line(Projection projection, XmlReader reader)
            : base(projection, DefaultStyleLine, reader)
        {
            // Smoothing is not read from the GML. It always starts at the current default.
            this._Smoothing = _DefaultSmoothing;
        }

        /// <summary>
        /// Constructs a new Line object using the supplied absolute positions as coordinates
        /// for this linear geographic object.
        /// </summary>
        /// <param name="projection">Coordinate system that the points in this geographic object belong to.</param>
        /// <param name="positions">Parameter list of absolute locations that are to become the
        /// coordinate list of this Line.</param>
        public Line(Projection projection, params Position[] positions)
            : base(projection, DefaultStyleLine, positions)
        {
            this._Smoothing = _DefaultSmoothing;
        }

        /// <summary>
        /// Constructs a new Line object using the supplied positions list as coordinates
        /// for this linear geographic object.  Because the smoothing factor is specified,
        /// the reconstructed Line geographic object will also include smoothing when it is
        /// rendered by the GeoGraphics object.
        /// </summary>
        /// <param name="style">Style with which the Line will be rendered on a GeoGraphics
        /// canvas.</param>
        /// <param name="smoothing">A percentage value (between zero and one) to use in
        /// the smoothing of points using the cardinal spline method provided by GDI+.</param>
        /// <param name="positions">IEnumerable list of absolute locations that are to become the
        /// coordinate list of this Line.</param>
        public Line(Style style, Percent smoothing, IEnumerable<Position> positions)
            : base(style, positions)
        {
            // Immediately replaced by the smoothing argument.
            this._Smoothing = _DefaultSmoothing;
            // The range is not checked here as it is in the setters, so values outside 0 to 1 are
            // accepted. No SmoothingChanged is raised during construction.
            this._Smoothing = smoothing;
        }

        /// <summary>
        /// Constructs a new Line object using the supplied positions list as coordinates
        /// for this linear geographic object.  Because the smoothing factor is specified,
        /// the reconstructed Line geographic object will also include smoothing when it is
        /// rendered by the GeoGraphics object.
        /// </summary>
        /// <param name="style">Style with which the Line will be rendered on a GeoGraphics
        /// canvas.</param>
        /// <param name="smoothing">A percentage value (between zero and one) to use in 
        /// the smoothing of points using the cardinal spline method provided by GDI+.</param>
        /// <param name="positions">Parameter list of absolute locations that are to become the
        /// coordinate list of this Line.</param>
        public Line(Style style, Percent smoothing, params Position[] positions)
            : base(style, positions)
        {
            // Immediately replaced by the smoothing argument.
            this._Smoothing = _DefaultSmoothing;
            // Unchecked as in the IEnumerable overload. A value outside 0 to 1 reaches the GDI+
            // AddCurve tension unchanged.
            this._Smoothing = smoothing;
        }

        /// <summary>
        /// Constructs a new Line object using the supplied absolute positions as coordinates
        /// for this linear geographic object.
        /// </summary>
        /// <param name="projection">Coordinate system that the points in this geographic object belong to.</param>
        /// <param name="positions">Parameter list of absolute locations that are to become the
        /// coordinate list of this Line.</param>
        /// <param name="style">Style with which the line will be rendered on a GeoGraphics
        /// canvas.</param>
        public Line(Projection projection, Style style, params Position[] positions)
            : base(projection, style, positions)
        {
            this._Smoothing = _DefaultSmoothing;
        }

        /// <summary>
        /// Constructs a new Line object using the supplied absolute positions as coordinates
        /// for this linear geographic object.
        /// </summary>
        /// <param name="projection">Coordinate system that the points in this geographic object belong to.</param>
        /// <param name="positions">IEnumerable set of absolute locations that are to become the
        /// coordinate list of this Line.</param>
        /// <param name="style">Style with which the line will be rendered on a GeoGraphics
        /// canvas.</param>
        public Line(Projection projection, Style style, IEnumerable<Position> positions)
            : base(projection, style, positions)
        {
            this._Smoothing = _DefaultSmoothing;
        }

        /// <summary>
        /// Constructs a new Line geographic object using the supplied projection and renderable GDI+
        /// style.
        /// </summary>
        /// <param name="projection">Coordinate system that the points in this geographic object
        /// refer to.</param>
        /// <param name="style">A Style object that includes one or more GDI+ drawing primitives
        /// (Pen, Brush, or Font classes) used to render the line.</param>
        /// <param name="smoothing">A percentage value (between zero and 100%) denoting how much
        /// smoothing should be used to render this line using the GDI+ cardinal spline algorithm.</param>
        public Line(Projection projection, Style style, Percent smoothing)
            : base(projection, style)
        {
            // Immediately replaced by the smoothing argument.
            _Smoothing = _DefaultSmoothing;
            // The range is not checked here.
            this._Smoothing = smoothing;
        }

        /// <summary>
        /// Constructs a new Line object using the GML XML readers supplied to populate the
        /// interior set of point objects and their associated geography in the given projection
        /// geographic coordinate system.
        /// </summary>
        /// <param name="projection">Coordinate system that the points in this geographic object belong to.</param>
        /// <param name="style">Style with which the line will be rendered on a GeoGraphics
        /// canvas.</param>
        /// <param name="reader">XML Reader positioned and ready to read under the nested
        /// LineString element structure within the GML skeleton that additional polylines are persisted
        /// within.</param>
        /// <seealso cref="WriteXml(XmlWriter)">WriteXml</seealso>
        public Line(Projection projection, Style style, XmlReader reader)
            : base(projection, style, reader)
        {
            // The smoothing argument is absent here, so GML-loaded lines start at the current
            // default.
            this._Smoothing = _DefaultSmoothing;
        }

        /// <summary>
        /// Constructs a new Line object using the supplied positions list as coordinates
        /// for this linear geographic object.  Because the smoothing factor is specified,
        /// the reconstructed Line geographic object will also include smoothing when it is
        /// rendered by the GeoGraphics object.
        /// </summary>
        /// <param name="projection">Coordinate system that the points in this geographic object belong to.</param>
        /// <param name="style">Style with which the line will be rendered on a GeoGraphics
        /// canvas.</param>
        /// <param name="smoothing">A percentage value (between zero and one) to use in
        /// the smoothing of points using the cardinal spline method provided by GDI+.</param>
        /// <param name="positions">IEnumerable list of absolute locations that are to become the
        /// coordinate list of this Line.</param>
        public Line(Projection projection, Style style, Percent smoothing, IEnumerable<Position> positions)
            : base(projection, style, positions)
        {
            // Immediately replaced by the smoothing argument.
            this._Smoothing = _DefaultSmoothing;
            // The range is not checked here.
            this._Smoothing = smoothing;
        }

        /// <summary>
        /// Constructs a new Line object using the supplied positions list as coordinates
        /// for this linear geographic object.  Because the smoothing factor is specified,
        /// the reconstructed Line geographic object will also include smoothing when it is
        /// rendered by the GeoGraphics object.
        /// </summary>
        /// <param name="projection">Coordinate system that the points in this geographic object belong to.</param>
        /// <param name="style">Style with which the line will be rendered on a GeoGraphics
        /// canvas.</param>
        /// <param name="smoothing">A percentage value (between zero and one) to use in 
        /// the smoothing of points using the cardinal spline method provided by GDI+.</param>
        /// <param name="positions">Parameter list of absolute locations that are to become the
        /// coordinate list of this Line.</param>
        public Line(Projection projection, Style style, Percent smoothing, params Position[] positions)
            : base(projection, style, positions)
        {
            // Immediately replaced by the smoothing argument.
            this._Smoothing = _DefaultSmoothing;
            // The range is not checked here.
            this._Smoothing = smoothing;
        }

        /// <summary>
        /// Constructs a new Line object using the supplied positions list as coordinates
        /// for this linear geographic object.  Because the smoothing factor is specified,
        /// the reconstructed Line geographic object will also include smoothing when it is
        /// rendered by the GeoGraphics object.
        /// </summary>
        /// <param name="projection">Coordinate system that the points in this geographic object belong to.</param>
        /// <param name="style">Style with which the line will be rendered on a GeoGraphics
        /// canvas.</param>
        /// <param name="smoothing">A percentage value (between zero and one) to use in 
        /// the smoothing of points using the cardinal spline method provided by GDI+.</param>
        /// <param name="positions">List of absolute locations that are to become the
        /// coordinate list of this Line.</param>
        public Line(Projection projection, Style style, Percent smoothing, List<Position> positions)
            : base(projection, style, positions)
        {
            // Immediately replaced by the smoothing argument.
            this._Smoothing = _DefaultSmoothing;
            // The range is not checked here.
            this._Smoothing = smoothing;
        }

        /// <summary>
        /// Constructs a new Line object using the GML XML readers supplied to populate the
        /// interior set of point objects and their associated geography in the given projection
        /// geographic coordinate system.
        /// </summary>
        /// <param name="projection">Coordinate system that the points in this geographic object belong to.</param>
        /// <param name="style">Style with which the line will be rendered on a GeoGraphics
        /// canvas.</param>
        /// <param name="smoothing">A percentage value (between zero and one) to use in 
        /// the smoothing of points using the cardinal spline method provided by GDI+.</param>
        /// <param name="reader">XML Reader positioned and ready to read under the nested
        /// LineString element structure within the GML skeleton that additional polylines are persisted
        /// within.</param>
        /// <seealso cref="WriteXml(XmlWriter)">WriteXml</seealso>
        public Line(Projection projection, Style style, Percent smoothing, XmlReader reader)
            : base(projection, style, reader)
        {
            // Immediately replaced by the smoothing argument.
            this._Smoothing = _DefaultSmoothing;
            // Assigned after the base constructor has read the GML, so the file's content never
            // sets smoothing.
            this._Smoothing = smoothing;
        }
        #endregion Constructor

        /// <summary>
        /// Raises the SmoothingChanged event to indicate that the smoothing factor used
        /// to control GDI+ spline curves for rendering has changed.
        /// </summary>
        protected virtual void OnSmoothingChanged()
        {
            // The delegate is read twice, so a handler removed on another thread between the check
            // and the call can cause a null reference.
            if (SmoothingChanged != null) SmoothingChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Does the work of calculating the path to render a line.  Lines may be smoothed
        /// using the Smoothing property, if it has been changed from the default.
        /// </summary>
        /// <returns>A GraphicsPath object that contains a series of projected points,
        /// joined either as a cardinal spline (when smoothing is used and there are more
        /// than three points) or as straight line segments.</returns>
        protected override GraphicsPath CalculateGraphicsPath()
        {
            GraphicsPath path = new GraphicsPath();
            // Curves need more than three points. With one to three points, or with empty
            // smoothing, the line is drawn as straight segments.
            if (!_Smoothing.IsEmpty && this.Count > 3)
            {
                // The Percent value, from 0 to 1, is passed as GDI+ cardinal-spline tension.
                path.AddCurve(ProjectedPoints(), this._Smoothing.Value);
                return path;
            }
            // With zero points, AddLines gets an empty array. Whether GDI+ accepts that depends on
            // the library.
            path.AddLines(ProjectedPoints());
            return path;
        }

        /// <summary>
        /// Reads the position list of this line, skipping over an enclosing GML
        /// LineString element if the reader is positioned on one.
        /// </summary>
        /// <param name="reader">XML Reader positioned on the line's GML content.</param>
        protected override void OnReadXml(XmlReader reader)
        {
            // The wrapper is entered only when the reader is on it, so both wrapped and bare
            // coordinate lists can be read.
            if (reader.LocalName.Equals(GmlFile.ElementLineString, StringComparison.Ordinal))
                reader.ReadStartElement();

            base.OnReadXml(reader);

            // Checked again after the base read because the reader has moved. The end tag is
            // consumed only if the reader now sits on a LineString element.
            if (reader.LocalName.Equals(GmlFile.ElementLineString, StringComparison.Ordinal))
                reader.ReadEndElement();
        }

        /// <summary>
        /// Checks to see if a point in projected coordinates lies on the edge of this line.
        /// </summary>
        /// <param name="projectedPoint">A PointF structure (drawing space) to test for
        /// containment inside this geographic object.</param>
        /// <param name="results">The current result set from the search operation.  If
        /// projectedPoint is contained within the boundaries of this object, then a
        /// reference to this object is added to this list.</param>
        public override void Search(PointF projectedPoint, List<GeographicObject> results)
        {
            // Stops adding once the shared result cap is reached, so a line past the cap is
            // skipped even if it would match.
            if (this.IsSearchable && results.Count < GeographicObject.MaximumSearchResults && this.Visible)
            {
                //First check: does the projected point intersect the interior projected extent at all?
                if (this.ProjectedExtent.Contains(projectedPoint))
                {
                    // A width of zero means the point has to lie exactly on a segment of the drawn
                    // path, with no pixel tolerance.
                    float edgeWidth = 0;
                    // Uses the path points, so a smoothed line is tested against its flattened
                    // curve and not against the raw vertices.
                    if (PolyMath.EdgeContains(GraphicsPath.PathPoints, projectedPoint, false, edgeWidth)) results.Add(this);
                }
            }
        }

        /// <summary>
        /// Returns a string containing the number of points along with the string
        /// representation of the style used to render this graphic object.
        /// </summary>
        /// <returns>A string that is useful for displaying information about this
        /// geographic object to human viewers.
        /// </returns>
        public override string ToString()
        {
            // Empty lines skip StyleLine, so nothing about the style is shown for them.
            if (this.Count == 0) return "Line (Empty)";
            return "Line (" + this.Count.ToString() + " points) {" + this.StyleLine.ToString() + "}";
        }

        /// <summary>
        /// Called by this geographic object to write out GML definition records describing
        /// the surface that are to be persisted in the XmlWriter.
        /// </summary>
        /// <param name="writer">XmlWriter to use to serialize the element structure
        /// descriping this object.</param>
        public override void WriteXml(XmlWriter writer)
        {
            // The full type name is lowercased and compared with "line" below, so only subclasses
            // of Line are wrapped in a TorveLin element.
            string originalName = this.GetType().ToString().ToLower(CultureInfo.InvariantCulture);
            // Keeps the text after the last dot. For example "dradetro.torvelin.shapes.line" gives
            // "line".
            originalName = originalName.Substring(originalName.LastIndexOf(".") + 1);
            if (!originalName.Equals("line"))
                writer.WriteStartElement(TorveLinXmlPrefix, originalName, TorveLinXmlNamespace); //-- torveLin : terrain Element Wrapper --

            // The featureMember element is opened here and closed by the second end-element after
            // LineString.
            writer.WriteStartElement(GmlXmlPrefix, "featureMember", GmlXmlNamespace);   //-- wfs : FeatureMember Element Wrapper --
            // The static setting decides for all objects whether the bounding box is written
            // before the geometry.
            if (GeographicObject.IsExtentSerialized)
            {
                writer.WriteStartElement(GmlXmlPrefix, "boundedBy", GmlXmlNamespace);   //-- wfs : BoundedBy Element Wrapper --
                this.Extent.GeographicRectangle.WriteXml(writer);                       //-- TorveLin:GeographicRectangle --
                writer.WriteEndElement();
            }
            writer.WriteStartElement(GmlXmlPrefix, "LineString", GmlXmlNamespace);      //-- gml : LineString Element Wrapper --
            base.WriteXmlPositionList(writer);                                          //-- gml: CoordinateList --
            // The first WriteEndElement closes LineString and the second closes featureMember. The
            // order has to mirror the starts.
            writer.WriteEndElement();
            writer.WriteEndElement();

            // Uses the same test as the opening wrapper, so start and end elements stay balanced.
            if (!originalName.Equals("line"))
                writer.WriteEndElement();
        }

        #region Static members
        /// <summary>
        /// Returns a geographic line constructed of a series of points, each
        /// of which was chosen from a random number generator clipped between
        /// the maximum and minimum values supplied in the rectangle.
        /// </summary>
        /// <param name="generator">Handle to a System.Random object used
        /// to create the random point locations.</param>
        /// <param name="bounds">Bounding rectangle of the area random points 
        /// could be generated within.</param>
        /// <returns>A series of random points connected as a line for testing.</returns>
        public static Line Random(System.Random generator, GeographicRectangle bounds)
        {
            Line line = new Line();
            // Always produces exactly 20 points, so any line it returns is smoothed when smoothing
            // is set.
            for (int x = 0; x < 20; x++)
            {
                line.Add(Position.Random(generator, bounds));
            }
            return line;
        }

        /// <summary>
        /// The arc length of the entire line segment, excluding closure.  This is the simple
        /// euclidian distance summation of the segment lengths along the interpolated geodesic curve.
        /// </summary>
        /// <value>A Distance structure that describes the arc length of this
        /// line in whatever ScaleUnit value is defined by default in the Distance
        /// structure.</value>
        public Distance ArcLength
        {
            // Passing false leaves out the closing segment from the last point back to the first.
            get { return this.GetLength(false).ToLocalUnitType(); }
        }

        /// <summary>
        /// Referring to the smoothing factor used when rendering lines.  This
        /// static (shared) property is initialized to use zero smoothing (that is, 
        /// no smoothing at all) but it can be chagned at runtime as an application
        /// developer's needs see fit.  You should assign a <see cref="Percent">Percent</see>
        /// value to this property with a maximum value of 1.0, or 100% - this variance
        /// increases the degree to which the drawn line or smoothed outline arcs to form
        /// smooth curved corners rather than zig-zagging rectlinear lines.
        /// </summary>
        /// <value>A <see cref="Percent">Percent</see> describing the degree to which
        /// the line should be smoothed using the GDI+ functions.</value>
        public static Percent DefaultSmoothing
        {
            get { return _DefaultSmoothing; }
            set
            {
                // Rejects values outside 0 to 1. Percent values in this range map directly to the
                // spline tension.
                if (value.Value < 0.0f || value.Value > 1.0f)
                    throw new ArgumentOutOfRangeException("value",
                        "The default smoothing factor must be between zero and one.");
                // Affects only lines constructed afterwards. Existing lines keep the value they
                // copied.
                _DefaultSmoothing = value;
            }
        }

        /// <summary>
        /// This shared (static) value controls how lines are rendered by default.  The default
        /// is to use a semi-transparent black Pen when drawing.  This can be set to any system
        /// or custom style at runtime for global default rendering of lines.  Setting styles
        /// on a per-line basis can subsequently override the default style.
        /// </summary>
        public static Style DefaultStyleLine
        {
            get { return _DefaultStyle; }
            set
            {
                // Null is refused because constructors pass this value straight to the base as the
                // line's style.
                if (value == null) throw new ArgumentNullException("value",
                    "The default style for lines cannot be null.  Use a value of NullStyle.Empty instead.");
                // Existing lines keep the style object they were built with.
                _DefaultStyle = value;
            }
        }

        /// <summary>
        /// Line segments are never closed.
        /// </summary>
        protected override bool IsClosed
        {
            // GetLength(true) in Length may still add a closing segment even though the line is
            // open.
            get { return false; }
        }

        /// <summary>
        /// The interblend factor controlling how tightly this line segment should be
        /// rendered.  If left as none (the default value is to not smooth), the line is drawn
        /// entirely without corner cutting as a series of points.  Otherwise the line is drawn
        /// as a cardinal spline through its points using this value as the tension.
        /// </summary>
        public Percent Smoothing
        {
            get { return this._Smoothing; }
            set
            {
                // Equal values return early, so no range check runs and no event is raised.
                if (!_Smoothing.Equals(value))
                {
                    // Checked before assigning, so an out-of-range value leaves the old smoothing
                    // in place.
                    if (value.Value < 0.0f || value.Value > 1.0f)
                        throw new ArgumentOutOfRangeException("value",
                            "The smoothing factor must be between zero and one.");
                    this._Smoothing = value;
                    // Raised only after the field has changed, so handlers see the new value.
                    OnSmoothingChanged();
                }
            }
        }

        /// <summary>
        /// Returns the arc length of the entire line segment, including closure.  This is the simple
        /// euclidian distance summation of the segment lengths along the interpolated geodesic curve.
        /// </summary>
        /// <value>A Distance structure that describes the arc length of this
        /// line in whatever ScaleUnit value is defined by default in the Distance
        /// structure.</value>
        public Distance Length
        {
            // Passing true includes the segment from the last point back to the first, so this
            // differs from ArcLength by that span.
            get { return this.GetLength(true).ToLocalUnitType(); }
        }

        /// <summary>
        /// Returns the style with which the contents of this line will be rendered
        /// on a GeoGraphics object.  Style based on an OutlinedStyle, hence having
        /// a Pen included - since this is a line.
        /// </summary>
        /// <value>An OutlinedStyle object containing one or more Pens (or other
        /// surface intrinsic values) used to render the contents of the Line.</value>
        public OutlinedStyle StyleLine
        {
            // The cast throws InvalidCastException if the base Style was set to a style that is
            // not an OutlinedStyle.
            get { return (OutlinedStyle)Style; }
            set
            {
                if (value == null) throw new ArgumentNullException("value",
                    "The style of a path cannot be null.  " +
                    "to hide a path, set its IsVisible property to False.");
                base.Style = value;
                // The style-changed notification is raised only after the base style has been
                // replaced.
                this.OnStyleChanged();
            }
        }

        /// <summary>
        /// Gets or sets the z-ordering system for geographic objects when they are serialized
        /// to a GML-formatted spatial data store.  Lines always report a z-order of 50.
        /// </summary>
        public override int ZOrder
        {
            // Always reports 50, whatever was assigned.
            get { return 50; }
            // The value is not kept.
            set { }
        }
        #endregion Static members
    }
}
