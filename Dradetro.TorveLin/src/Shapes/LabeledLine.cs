using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Xml;
using Dradetro.TorveLin.Drawing;
using Dradetro.TorveLin.Drawing.Styles;
using Dradetro.TorveLin.Projections;
using Dradetro.TorveLin.Shapes.IO;

namespace Dradetro.TorveLin.Shapes
{
    /// <summary>
    /// Represents a line string that can contain a label.
    /// </summary>
    /// <version version="3.0.0">New class.</version>
    public class LabeledLine : Line, ILabeledGeographicObject
    {
        /// <summary>
        /// The default text style each instance will use if a different text style isn't provided at the time an instance is initialized.
        /// </summary>
        /// <version version="1.0.0">New field.</version>
        /// <remarks>
        /// <para style="note"><strong>Note: </strong>
        /// This field can be retrieved and set using the <see
        /// cref="DefaultTextStyle">DefaultTextStyle</see> property.
        /// </para>
        /// </remarks>
        private static TextStyle _DefaultTextStyle = new TextStyle(DisposalManager.Font("Segoe UI",
                                                                                        8F,
                                                                                        FontStyle.Regular),
                                                                    DisposalManager.SolidBrush(Color.Blue),
                                                                    LabelAlignment.BottomCenter,
                                                                    LabelAlignmentPrecision.Low);

        /// <version version="3.0.0">New field.</version>
        private Angle _AlignmentAngle;

        /// <version version="3.0.0">New field.</version>
        private RectangleF _FixedTextAlignmentExtent;

        /// <version version="3.0.0">New field.</version>
        private String _Text;

        /// <version version="3.0.0">New field.</version>
        private GraphicsPath _TextGraphicsPath;

        /// <version version="3.0.0">New field.</version>
        private RectangleF _TextProjectedExtent;

        /// <version version="3.0.0">New field.</version>
        private TextStyle _TextStyle;

        /// <summary>
        /// Occurs when the <see cref="Text">Text</see> property value changes.
        /// </summary>
        /// <version version="3.0.0">New event.</version>
        ///
        /// <remarks>
        /// <para style="note"><strong>Note:</strong>
        /// This event can be added to (or removed from) using the
        /// <see cref="TextChanged">TextChanged</see> event.
        /// </para>
        /// <para style="example"><strong>Code Example: </strong></para>
        /// <code>
        /// <![CDATA[
        /// public void Event_TextChanged(object sender, EventArgs e)
        /// {
        ///    // *** Your code here ***
        /// }
        /// ]]>
        /// </code>
        /// </remarks>
        public event EventHandler TextChanged;

        /// <summary>
        /// Occurs when the <see cref="TextStyle">TextStyle</see> property value changes.
        /// </summary>
        /// <version version="3.0.0">New event.</version>
        ///
        /// <remarks>
        /// <para style="note"><strong>Note: </strong>
        /// This event can be added to (or removed from) using the
        /// <see cref="TextStyleChanged">TextStyleChanged</see> event.
        /// </para>
        /// <para style="example"><strong>Code Example: </strong></para>
        /// <code>
        /// <![CDATA[
        /// public void Event_TextStyleChanged(object sender, EventArgs e)
        /// {
        ///    // *** Your code here ***
        /// }
        /// ]]>
        /// </code>
        /// </remarks>
        public event EventHandler TextStyleChanged;

        #region Constructors (2 of 3)

        /// <overloads>
        /// Initializes a new instance of the <see cref="LabeledLine" /> class.
        /// </overloads>
        /// <summary>
        /// Initializes a new instance of the <see cref="LabeledLine" /> class.
        /// </summary>
        /// <version version="3.0.0">New constructor.</version>
        public LabeledLine()
            : this(Projection.Default)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LabeledLine" /> class.
        /// </summary>
        /// <param name="locations">The geographical position(s) of this instance.</param>
        /// <version version="3.0.0">New constructor.</version>
        public LabeledLine(params Position[] locations)
            : this(null, _DefaultTextStyle, DefaultStyleLine, DefaultSmoothing, locations)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LabeledLine" /> class.
        /// </summary>
        /// <param name="projection">The projection used to draw the polyline.</param>
        /// <version version="3.0.0">New constructor.</version>
        public LabeledLine(Projection projection)
            : base(projection)
        {
            _TextStyle = _DefaultTextStyle;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LabeledLine" /> class.
        /// </summary>
        /// <param name="locations">The geographical positions that define this instance.</param>
        /// <version version="3.0.0">New constructor.</version>
        public LabeledLine(IEnumerable<Position> locations)
            : this(null, _DefaultTextStyle, DefaultStyleLine, DefaultSmoothing, locations)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LabeledLine" /> class.
        /// </summary>
        /// <param name="locations">The geographical positions that define this instance.</param>
        /// <version version="3.0.0">New constructor.</version>
        public LabeledLine(List<Position> locations)
            : this(null, _DefaultTextStyle, DefaultStyleLine, DefaultSmoothing, locations)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LabeledLine" /> class.
        /// </summary>
        /// <param name="style">A set of styling properties used to draw this instance.</param>
        /// <param name="textStyle">A set of styling properties used to draw the text.</param>
        /// <version version="3.0.0">New constructor.</version>
        public LabeledLine(Style style, TextStyle textStyle)
            : this(Projection.Default,
                    style,
                    textStyle,
                    String.Empty)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LabeledLine" /> class.
        /// </summary>
        /// <param name="style">The style of the line.</param>
        /// <param name="locations">The geographical position(s) of this instance.</param>
        /// <version version="3.0.0">New constructor.</version>
        public LabeledLine(Style style, params Position[] locations)
            : this(null, _DefaultTextStyle, style, DefaultSmoothing, locations)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LabeledLine" /> class.
        /// </summary>
        /// <param name="style">The style of the line.</param>
        /// <param name="locations">The geographical positions that define this instance.</param>
        /// <version version="3.0.0">New constructor.</version>
        public LabeledLine(Style style, IEnumerable<Position> locations)
            : this(null, _DefaultTextStyle, style, DefaultSmoothing, locations)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LabeledLine" /> class.
        /// </summary>
        /// <param name="projection">The projection of the line.</param>
        /// <param name="locations">The geographical positions that define this instance.</param>
        /// <version version="3.0.0">New constructor.</version>
        public LabeledLine(Projection projection, IEnumerable<Position> locations)
            : this(projection, null, _DefaultTextStyle, DefaultStyleLine, DefaultSmoothing, locations)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LabeledLine" /> class.
        /// </summary>
        /// <param name="projection">The projection of the polyline.</param>
        /// <param name="locations">The geographical positions that define the line.</param>
        /// <version version="3.0.0">New constructor.</version>
        public LabeledLine(Projection projection, List<Position> locations)
            : this(projection, null, _DefaultTextStyle, DefaultStyleLine, DefaultSmoothing, locations)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LabeledLine" /> class.
        /// </summary>
        /// <param name="projection">The projection for the line.</param>
        /// <param name="reader">The reader containing the serialized data for the line.</param>
        /// <version version="3.0.0">New constructor.</version>
        public LabeledLine(Projection projection, XmlReader reader)
            : this(projection, null, _DefaultTextStyle, DefaultStyleLine, DefaultSmoothing, reader)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LabeledLine" /> class.
        /// </summary>
        /// <param name="projection">The projection used by the line.</param>
        /// <param name="locations">The geographical position(s) of this instance.</param>
        /// <version version="3.0.0">New constructor.</version>
        public LabeledLine(Projection projection, params Position[] locations)
            : this(projection, null, _DefaultTextStyle, DefaultStyleLine, DefaultSmoothing, locations)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LabeledLine" /> class.
        /// </summary>
        /// <param name="style">The line style.</param>
        /// <param name="smoothing">The line smoothing.</param>
        /// <param name="locations">The geographical positions that define the line.</param>
        /// <version version="3.0.0">New constructor.</version>
        public LabeledLine(Style style, Percent smoothing, params Position[] locations)
            : this(null, _DefaultTextStyle, style, smoothing, locations)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LabeledLine" /> class.
        /// </summary>
        /// <param name="style">The line style.</param>
        /// <param name="smoothing">The line smoothing.</param>
        /// <param name="locations">The geographical positions that define the line.</param>
        /// <version version="3.0.0">New constructor.</version>
        public LabeledLine(Style style, Percent smoothing, IEnumerable<Position> locations)
            : this(null, _DefaultTextStyle, style, smoothing, locations)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LabeledLine" /> class.
        /// </summary>
        /// <param name="projection">The projection of the line.</param>
        /// <param name="style">A set of styling properties used to draw this instance.</param>
        /// <param name="textStyle">A set of styling properties used to draw the text.</param>
        /// <param name="text">The text label of this instance.</param>
        /// <version version="3.0.0">New constructor.</version>
        public LabeledLine(Projection projection, Style style, TextStyle textStyle, String text)
            : base(projection, style)
        {
            _TextStyle = textStyle;
            _Text = text;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LabeledLine" /> class.
        /// </summary>
        /// <param name="text">The text label of this instance.</param>
        /// <param name="style">The style of the line.</param>
        /// <param name="smoothing">The smoothing of the path.</param>
        /// <param name="locations">The geographical position(s) of this instance.</param>
        /// <version version="3.0.0">New constructor.</version>
        public LabeledLine(String text, Style style, Percent smoothing, params Position[] locations)
            : this(text, _DefaultTextStyle, style, smoothing, locations)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LabeledLine" /> class.
        /// </summary>
        /// <param name="text">The text label of this instance.</param>
        /// <param name="style">The style.</param>
        /// <param name="smoothing">The smoothing.</param>
        /// <param name="locations">The geographical positions that define the line.</param>
        /// <version version="3.0.0">New constructor.</version>
        public LabeledLine(String text, Style style, Percent smoothing, IEnumerable<Position> locations)
            : this(text, _DefaultTextStyle, style, smoothing, locations)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LabeledLine" /> class.
        /// </summary>
        /// <param name="text">The text label of this instance.</param>
        /// <param name="textStyle">A set of styling properties used to draw the text.</param>
        /// <param name="style">A set of styling properties used to draw this instance.</param>
        /// <param name="locations">The geographical positions for this instance.</param>
        /// <version version="3.0.0">New constructor.</version>
        public LabeledLine(String text, TextStyle textStyle, Style style, params Position[] locations)
            : base(style, locations)
        {
            _Text = text;
            _TextStyle = textStyle;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LabeledLine" /> class.
        /// </summary>
        /// <param name="text">The text label of this instance.</param>
        /// <param name="textStyle">A set of styling properties used to draw the text.</param>
        /// <param name="style">A set of styling properties used to draw this instance.</param>
        /// <param name="locations">The geographical positions for this instance.</param>
        /// <version version="3.0.0">New constructor.</version>
        public LabeledLine(String text, TextStyle textStyle, Style style, IEnumerable<Position> locations)
            : base(style, locations)
        {
            _Text = text;
            _TextStyle = textStyle;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LabeledLine" /> class.
        /// </summary>
        /// <param name="text">The text label of this instance.</param>
        /// <param name="textStyle">A set of styling properties used to draw the text.</param>
        /// <param name="style">A set of styling properties used to draw this instance.</param>
        /// <param name="reader">The reader containing the serialized data for the layer.</param>
        /// <version version="3.0.0">New constructor.</version>
        public LabeledLine(String text, TextStyle textStyle, Style style, XmlReader reader)
            : base(style, reader)
        {
            _Text = text;
            _TextStyle = textStyle;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LabeledLine" /> class.
        /// </summary>
        /// <param name="projection">The projection used to draw the location.</param>
        /// <param name="style">A set of styling properties used to draw this instance.</param>
        /// <param name="textStyle">A set of styling properties used to draw the text.</param>
        /// <param name="locations">The geographical positions for this instance.</param>
        /// <param name="text">The text label of this instance.</param>
        /// <version version="3.0.0">New constructor.</version>
        public LabeledLine(Projection projection, Style style, TextStyle textStyle, IEnumerable<Position> locations, String text)
            : base(projection, style, locations)
        {
            _TextStyle = textStyle;
            _Text = text;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LabeledLine" /> class.
        /// </summary>
        /// <param name="projection">The projection used to draw the location.</param>
        /// <param name="style">A set of styling properties used to draw this instance.</param>
        /// <param name="textStyle">A set of styling properties used to draw the text.</param>
        /// <param name="locations">The geographical positions that define the line.</param>
        /// <param name="text">The text label of this instance.</param>
        /// <version version="3.0.0">New constructor.</version>
        public LabeledLine(Projection projection, Style style, TextStyle textStyle, List<Position> locations, String text)
            : base(projection, style, locations)
        {
            _TextStyle = textStyle;
            _Text = text;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LabeledLine" /> class.
        /// </summary>
        /// <param name="projection">The projection of the line.</param>
        /// <param name="style">A set of styling properties used to draw this instance.</param>
        /// <param name="textStyle">A set of styling properties used to draw the text.</param>
        /// <param name="reader">The reader containing the serialized data for the line.</param>
        /// <param name="text">The text label of this instance.</param>
        /// <version version="3.0.0">New constructor.</version>
        public LabeledLine(Projection projection, Style style, TextStyle textStyle, XmlReader reader, String text)
            : base(projection, style, reader)
        {
            _TextStyle = textStyle;
            _Text = text;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LabeledLine" /> class.
        /// </summary>
        /// <param name="projection">The project used to draw the location.</param>
        /// <param name="text">The text label of this instance.</param>
        /// <param name="textStyle">A set of styling properties used to draw the text.</param>
        /// <param name="locations">The geographical positions for this instance.</param>
        /// <param name="style">A set of styling properties used to draw this instance.</param>
        /// <version version="3.0.0">New constructor.</version>
        public LabeledLine(Projection projection, String text, TextStyle textStyle, Style style, IEnumerable<Position> locations)
            : base(projection, style, locations)
        {
            _Text = text;
            _TextStyle = textStyle;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LabeledLine" /> class.
        /// </summary>
        /// <param name="projection">The projection used to draw the location.</param>
        /// <param name="text">The text label of this instance.</param>
        /// <param name="textStyle">A set of styling properties used to draw the text.</param>
        /// <param name="style">A set of styling properties used to draw this instance.</param>
        /// <param name="reader">The reader containing the serialized data for the layer.</param>
        /// <version version="3.0.0">New constructor.</version>
        public LabeledLine(Projection projection, String text, TextStyle textStyle, Style style, XmlReader reader)
            : base(projection, style, reader)
        {
            _Text = text;
            _TextStyle = textStyle;
        }

        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="LabeledLine" /> class.
        /// </summary>
        /// <param name="projection">The projection for the location.</param>
        /// <param name="text">The text label of this instance.</param>
        /// <param name="textStyle">A set of styling properties used to draw the text.</param>
        /// <param name="style">A set of styling properties used to draw this instance.</param>
        /// <param name="locations">The geographical positions.</param>
        /// <version version="3.0.0">New constructor.</version>
        public LabeledLine(Projection projection, String text, TextStyle textStyle, Style style, params Position[] locations)
            : base(projection, style, locations)
        {
            _Text = text;
            _TextStyle = textStyle;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LabeledLine" /> class.
        /// </summary>
        /// <param name="text">The text label of this instance.</param>
        /// <param name="textStyle">A set of styling properties used to draw the text.</param>
        /// <param name="style">The line style.</param>
        /// <param name="smoothing">The line smoothing.</param>
        /// <param name="locations">The geographical positions that define the line.</param>
        /// <version version="3.0.0">New constructor.</version>
        public LabeledLine(String text, TextStyle textStyle, Style style, Percent smoothing, IEnumerable<Position> locations)
            : base(style, smoothing, locations)
        {
            _Text = text;
            _TextStyle = textStyle;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LabeledLine" /> class.
        /// </summary>
        /// <param name="text">The text label of this instance.</param>
        /// <param name="textStyle">A set of styling properties used to draw the text.</param>
        /// <param name="style">The line style.</param>
        /// <param name="smoothing">The line smoothing.</param>
        /// <param name="locations">The geographical positions that define the line.</param>
        /// <version version="3.0.0">New constructor.</version>
        public LabeledLine(String text, TextStyle textStyle, Style style, Percent smoothing, params Position[] locations)
            : base(style, smoothing, locations)
        {
            _Text = text;
            _TextStyle = textStyle;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LabeledLine" /> class.
        /// </summary>
        /// <param name="projection">The projection of the line.</param>
        /// <param name="text">The text label of this instance.</param>
        /// <param name="textStyle">A set of styling properties used to draw the text.</param>
        /// <param name="style">The style of the line.</param>
        /// <param name="smoothing">The smoothing for the line.</param>
        /// <param name="locations">The geographical positions that define the line.</param>
        /// <version version="3.0.0">New constructor.</version>
        public LabeledLine(Projection projection, String text, TextStyle textStyle, Style style, Percent smoothing, IEnumerable<Position> locations)
            : base(projection, style, smoothing, locations)
        {
            _Text = text;
            _TextStyle = textStyle;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LabeledLine" /> class.
        /// </summary>
        /// <param name="projection">The projection of the line.</param>
        /// <param name="text">The text label of this instance.</param>
        /// <param name="textStyle">A set of styling properties used to draw the text.</param>
        /// <param name="style">The style of the line.</param>
        /// <param name="smoothing">The smoothing for the line.</param>
        /// <param name="locations">The geographical positions that define the line.</param>
        /// <version version="3.0.0">New constructor.</version>
        public LabeledLine(Projection projection, String text, TextStyle textStyle, Style style, Percent smoothing, params Position[] locations)
            : base(projection, style, smoothing, locations)
        {
            _Text = text;
            _TextStyle = textStyle;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LabeledLine" /> class.
        /// </summary>
        /// <param name="projection">The projection of the line.</param>
        /// <param name="text">The text label of this instance.</param>
        /// <param name="textStyle">A set of styling properties used to draw the text.</param>
        /// <param name="style">The style of the line.</param>
        /// <param name="smoothing">The smoothing for the line.</param>
        /// <param name="locations">The geographical positions that define the line.</param>
        /// <version version="3.0.0">New constructor.</version>
        public LabeledLine(Projection projection, String text, TextStyle textStyle, Style style, Percent smoothing, List<Position> locations)
            : base(projection, style, smoothing, locations)
        {
            _Text = text;
            _TextStyle = textStyle;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LabeledLine" /> class.
        /// </summary>
        /// <param name="projection">The projection of the line.</param>
        /// <param name="text">The text label of this instance.</param>
        /// <param name="textStyle">A set of styling properties used to draw the text.</param>
        /// <param name="style">The line style.</param>
        /// <param name="smoothing">The smoothing of the path.</param>
        /// <param name="reader">The reader containing the serialized data for the line.</param>
        /// <version version="3.0.0">New constructor.</version>
        public LabeledLine(Projection projection, String text, TextStyle textStyle, Style style, Percent smoothing, XmlReader reader)
            : base(projection, style, smoothing, reader)
        {
            _Text = text;
            _TextStyle = textStyle;
        }

        #endregion

        #region Methods: Public (2 of 2)

        /// <version version="3.0.0">Overridden method.</version>
        protected override GraphicsPath CalculateGraphicsPath()
        {
            // Builds the line path first, then the label path on top of it. The returned path is
            // always the line path; the text is kept in _TextGraphicsPath.
            GraphicsPath path = base.CalculateGraphicsPath();
            // A null or whitespace label releases the text path, returns to line-only painting and
            // stores null. Later checks then only need to test _Text for null.
            if (_Text == null || _Text.Trim().Length == 0)
            {
                if (_TextGraphicsPath != null)
                {
                    _TextGraphicsPath.Dispose();
                    _TextGraphicsPath = null;
                }
                IsProjectedExtentNeeded = true;
                PaintMethod = PaintExistingPath;
                _Text = null;
                return path;
            }
            // Reuses the existing text path instead of allocating a new one on each recalculation.
            if (_TextGraphicsPath == null)
                _TextGraphicsPath = new GraphicsPath();
            else
                _TextGraphicsPath.Reset();
            
            // The text is added at the origin at the font's size. Rotation, scaling and placement
            // are applied later through the matrix.
            _TextGraphicsPath.AddString(_Text, _TextStyle.Font.FontFamily, (Int32)_TextStyle.Font.Style, _TextStyle.Font.Size, PointF.Empty, DefaultStringFormat);
            // Reads the first projected point of the line path, so the line path must have at
            // least one point.
            PointF labelPoint = path.PathPoints[0];

            // determine the label point based on how the line is drawn horizontally
            PointF pStart = PointF.Empty;
            PointF pEnd = PointF.Empty;
            // With two or more positions, a first segment whose bearing is past 180 degrees
            // anchors the label at the second path point. The text then starts from the point on
            // the left.
            if (Count >= 2)
            {
                Segment mSegment = new Segment(this[0], this[1]);
                pStart = Projection.ToPointF(mSegment.Start);
                pEnd = Projection.ToPointF(mSegment.End);
                Azimuth bearing = mSegment.Bearing;
                if (bearing.DecimalDegrees > 180)
                    labelPoint = path.PathPoints[1]; // we want the last point instead of the first point for visible alignment reason
            }
            
            // Without automatic angles, the text is scaled to the whole line's projected width.
            float extentWidth = ProjectedExtent.Width;
            Angle automaticAngle = _TextStyle.Angle;
            
            // determine automatic alignment angle if needed
            if (_TextStyle.IsAngleAutomatic && Count > 1)
            {
                Double distance = 0, maximumDistance = 0;
                Int32 maxDistanceIndex = 0;
                // get the label point offset based on the positions contained within
                // get points of longest segment
                var ppts = ProjectedPoints();
                // Finds the longest segment on screen. Only a strictly longer segment replaces the
                // current one, so ties keep the earliest segment. If every segment has zero
                // length, index 0 is used.
                for (Int32 nIndex = 0; nIndex < ppts.Length - 1; nIndex++)
                {
                    pStart = ppts[nIndex];
                    pEnd = ppts[nIndex + 1];
                    distance = Math.Abs(ProjectorMath.Hypotenuse(pStart.X - pEnd.X, pStart.Y - pEnd.Y));
                    if (distance > maximumDistance)
                    {
                        maximumDistance = distance;
                        maxDistanceIndex = nIndex;
                    }
                }
                // With automatic angles, the text is sized to the longest segment instead of the
                // whole extent.
                extentWidth = (Single)maximumDistance;
                Int32 startIndex = maxDistanceIndex, endIndex = maxDistanceIndex + 1;
                Segment sSegment = new Segment(this[startIndex], this[endIndex]);
                // A bearing past 180 degrees would give upside-down text, so the segment is walked
                // from its far end instead. The label then starts at that end, and the angle turns
                // by 180 degrees.
                if (sSegment.Bearing.DecimalDegrees > 180)
                {
                    startIndex = maxDistanceIndex + 1;
                    endIndex = maxDistanceIndex;
                    sSegment = new Segment(this[startIndex], this[endIndex]);
                }
                pStart = ppts[startIndex];
                pEnd = ppts[endIndex];
                labelPoint = pStart;
                Double xDiff = pEnd.X - pStart.X, yDiff = pEnd.Y - pStart.Y;
                // The angle comes from the screen-space direction from pStart to pEnd and is
                // normalized. A horizontal left-to-right segment gives 0.
                automaticAngle = Angle.FromRadians(ProjectorMath.SafeAtan2(yDiff, xDiff)).Normalize();
            }
            
            // A zero-size rectangle at the anchor point. MatchCurrentExtent measures from it, and
            // the fixed-text painter rescales against it on each paint.
            _FixedTextAlignmentExtent = new RectangleF(labelPoint.X, labelPoint.Y, 0, 0);
            var matrix = new Matrix();
            var bounds = _TextGraphicsPath.GetBounds();

            #region calculate label graphic path and extent using new Point(labelPointX, labelPointY) as a base
            _TextProjectedExtent = _TextStyle.MatchCurrentExtent(_FixedTextAlignmentExtent, _Text);

            // set fixed alignment point to top (if necessary)

            switch (_TextStyle.Alignment)
            {
                case LabelAlignment.TopLeft:
                case LabelAlignment.TopCenter:
                case LabelAlignment.TopRight:
                    labelPoint.Y -= _TextProjectedExtent.Height; // this lines makes text start at the TOP of the path instead of the bottom edge
                    break;
                case LabelAlignment.MiddleLeft:
                case LabelAlignment.MiddleCenter:
                case LabelAlignment.MiddleRight:
                    labelPoint.Y -= _TextProjectedExtent.Height * 0.5F; // this lines makes text start at the MIDDLE of the path instead of the bottom edge
                    break;
            }

            _TextProjectedExtent.Location = labelPoint;
            _AlignmentAngle = automaticAngle;
            
            // Translate to origin
            matrix.Translate(-bounds.Left, -bounds.Top, MatrixOrder.Append);

            // Rotate
            if (!automaticAngle.IsEmpty)
                matrix.Rotate(Convert.ToSingle(automaticAngle.DecimalDegrees), MatrixOrder.Append);

            // Scale to match extent width
            if (_TextStyle.TextHeight.IsEmpty)
            {
                extentWidth /= bounds.Width; // just assume height is scaled appropriately by the text path rendering
                matrix.Scale(extentWidth, extentWidth, MatrixOrder.Append); // uniform scale so if we scale the width equally we can do the same for the height
            }

            // Translate to new target
            matrix.Translate(labelPoint.X, labelPoint.Y, MatrixOrder.Append);

            // Transform the graphics path
            _TextGraphicsPath.Transform(matrix);
            matrix.Dispose();
            #endregion

            // make sure the extent we return represents both the icon and the text
            OverrideProjectedExtent(RectangleF.Union(_TextGraphicsPath.GetBounds(), path.GetBounds()));
            
            // because we dynamically calculate the text extent, we don't have to keep a separate copy
            if (_TextStyle is IScaledTextStyle)
                PaintMethod = PaintPathWithFixedText;
            else
                PaintMethod = PaintPathWithText;

            return path;
        }

        /// <version version="3.0.0">Overridden method.</version>
        protected override void Dispose(Boolean disposing)
        {
            // The text path is released on both the disposing and finalizer paths. Any exception
            // from that release is swallowed so base disposal still runs.
            if (_TextGraphicsPath != null)
            {
                try
                {
                    _TextGraphicsPath.Dispose();
                }
                catch { }
                finally { _TextGraphicsPath = null; }
            }

            if (disposing)
                _TextStyle = null;

            base.Dispose(disposing);
        }

        /// <version version="3.0.0">Overridden method.</version>
        protected override void OnReadXml(XmlReader reader)
        {
            // The GML name element supplies the label text. Every other element is left to the
            // base line reader.
            if (reader.LocalName.Equals(GmlFile.ElementName, StringComparison.Ordinal))
                _Text = reader.ReadElementContentAsString();
            else
                base.OnReadXml(reader);
        }

        /// <summary>
        /// Raises the <see cref="TextChanged" />
        /// event.
        /// </summary>
        ///
        /// <version version="3.0.0">New method.</version>
        protected virtual void OnTextChanged()
        {
            // The handler is copied to a local so an unsubscribe between the null check and the
            // call cannot cause a null call.
            EventHandler ev = TextChanged;
            if (ev != null)
                ev(this, EventArgs.Empty);
        }

        /// <summary>
        /// Raises the <see cref="TextStyleChanged" />
        /// event.
        /// </summary>
        ///
        /// <version version="3.0.0">New method.</version>
        protected virtual void OnTextStyleChanged()
        {
            EventHandler ev = TextStyleChanged;
            if (ev != null)
                ev(this, EventArgs.Empty);
        }

        /// <version version="3.0.0">New method.</version>
        private void PaintPathWithFixedText(GraphicsContext context)
        {
            // Holds the path lock so neither path is recalculated in the middle of a paint.
            lock (GraphicsPathSyncRoot)
            {
                StyleLine.InvokePaint(context, GraphicsPath);
                var textStyle = _TextStyle as ScaledTextStyle;
                // Each paint rescales a clone, so the cached text path keeps its calculated size
                // and placement. The clone is disposed after the paint.
                var path = _TextGraphicsPath.Clone() as GraphicsPath;
                textStyle.MatchCurrentExtent(context, _FixedTextAlignmentExtent, path);
                _TextStyle.InvokePaint(context, path);
                path.Dispose();
            }
        }

        /// <version version="3.0.0">New method.</version>
        private void PaintPathWithText(GraphicsContext context)
        {
            lock (GraphicsPathSyncRoot)
            {
                StyleLine.InvokePaint(context, GraphicsPath);
                _TextStyle.InvokePaint(context, _TextGraphicsPath);
            }
        }

        /// <summary>
        /// Searches for the specified string.
        /// </summary>
        /// <param name="text">The text to search for.</param>
        /// <param name="exactMatch">If <c>true</c>, only exact
        /// (case sensitive) matches are considered a successful search result; 
        /// otherwise <c>false</c>.</param>
        /// <param name="results">The list of results to add too.</param>
        /// <version version="3.0.0">Overridden method.</version>
        public override void Search(String text, Boolean exactMatch, List<GeographicObject> results)
        {
            // Lines without a label never match, and no match is added once the shared result cap
            // is reached.
            if (IsSearchable && _Text != null && results.Count < MaximumSearchResults && Visible)
            {
                if (exactMatch)
                {
                    // An exact match is ordinal and case-sensitive. Otherwise any substring
                    // matches, ignoring case under the current culture.
                    if (text.Equals(_Text, StringComparison.Ordinal))
                        results.Add(this);
                }
                else
                {
                    if (_Text.IndexOf(text, StringComparison.CurrentCultureIgnoreCase) != -1)
                        results.Add(this);
                }
            }
        }

        /// <version version="3.0.0">Overridden method.</version>
        public override String ToString()
        {
            // An unlabeled line falls back to the base text.
            return _Text == null ? base.ToString() : _Text;
        }

        /// <version version="3.0.0">Overridden method.</version>
        public override void WriteXml(XmlWriter writer)
        {
            // The element name is the lowercased short type name, so a subclass is written inside
            // its own wrapper element.
            String titleFormatted = GetType().ToString().ToLower(CultureInfo.InvariantCulture);
            titleFormatted = titleFormatted.Substring(titleFormatted.LastIndexOf(".") + 1);
            if (!titleFormatted.Equals("labeledline"))
                writer.WriteStartElement(TorveLinXmlPrefix, titleFormatted, TorveLinXmlNamespace);

            // The label is written as the GML name, which OnReadXml reads back as the text.
            writer.WriteStartElement(GmlXmlPrefix, "featureMember", GmlXmlNamespace);
            if (_Text != null)
            {
                writer.WriteStartElement(GmlXmlPrefix, "name", GmlXmlNamespace);
                writer.WriteString(_Text);
                writer.WriteEndElement();
            }
            if (IsExtentSerialized)
            {
                writer.WriteStartElement(GmlXmlPrefix, "boundedBy", GmlXmlNamespace);
                var extent = Extent.GeographicRectangle;

                writer.WriteEndElement();
            }
            writer.WriteStartElement(GmlXmlPrefix, "LineString", GmlXmlNamespace);
            this.WriteXmlPositionList(writer);
            writer.WriteEndElement();
            writer.WriteEndElement();

            if (!titleFormatted.Equals("labeledline"))
                writer.WriteEndElement();
        }
        #endregion

        #region Properties (5)

        /// <value>
        /// The default text style.
        /// </value>
        /// <version version="1.0.0">New property.</version>
        public static TextStyle DefaultTextStyle
        {
            get
            {
                return _DefaultTextStyle;
            }
            set
            {
                // Null is rejected, so new lines always start with a style.
                if (value == null)
                    throw new ArgumentNullException("value", "The default text style for lines cannot be null.  Use a value of NullStyle.Empty instead.");
                else
                    _DefaultTextStyle = value;
            }
        }

        /// <version version="3.0.0">Explicitly implemented interface property.</version>
        GraphicsPath ILabeledGeographicObject.TextGraphicsPath
        {
            get
            {
                return _TextGraphicsPath;
            }
        }

        /// <summary>
        /// Gets or sets the text.
        /// </summary>
        /// <value>The text.</value>
        /// <version version="3.0.0">New property.</version>
        public String Text
        {
            get { return _Text; }
            set
            {
                // Setting null or empty on an unlabeled line changes nothing and raises no event.
                // Clearing a labeled line stores null. Any other change stores the value, raises
                // TextChanged and forces the extent and path to be recalculated.
                if (_Text == null || !_Text.Equals(value))
                {
                    if (_Text != null || !String.IsNullOrEmpty(value))
                    {
                        if (_Text != null && String.IsNullOrEmpty(value))
                            _Text = null;
                        else
                            _Text = value;
                        OnTextChanged();
                        IsProjectedExtentNeeded = true;
                        IsGraphicsPathNeeded = true;
                        Refresh();
                    }
                }
            }
        }

        /// <version version="3.0.0">New property.</version>
        public Angle TextAlignment
        {
            get { return _AlignmentAngle; }
        }

        /// <summary>
        /// Gets the text graphics path.
        /// </summary>
        /// <value>The text graphics path.</value>
        /// <version version="3.0.0">New property.</version>
        protected GraphicsPath TextGraphicsPath
        {
            get { return _TextGraphicsPath; }
        }

        /// <summary>
        /// Gets the text projected extent.
        /// </summary>
        /// <value>The text projected extent.</value>
        /// <version version="3.0.0">New property.</version>
        public RectangleF TextProjectedExtent
        {
            get { return _TextProjectedExtent; }
        }

        /// <version version="3.0.0">New property.</version>
        public TextStyle TextStyle
        {
            get { return _TextStyle; }
            set
            {
                // Null is rejected, so _TextStyle is only null after disposal. An equal style does
                // not trigger recalculation or the event.
                if (value == null)
                    throw new ArgumentNullException("value", "The text style of a labeled marker cannot be null.");
                if (_TextStyle == null || !_TextStyle.Equals(value))
                {
                    _TextStyle = value;
                    IsProjectedExtentNeeded = true;
                    IsGraphicsPathNeeded = true;
                    OnTextStyleChanged();
                    Refresh();
                }
            }
        }
        #endregion
    }
}
