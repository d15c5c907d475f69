#region Using Directives

using System;
using System.Drawing;
using System.Xml;

using Dradetro.TorveLin.Drawing;
using Dradetro.TorveLin.Drawing.Styles;
using Dradetro.TorveLin.Projections;

#endregion

namespace Dradetro.TorveLin.Shapes
{
    /// <summary>
    /// Represents a set of geographic features that when displayed together
    /// forms a uniformly spaced grid of lines.
    /// </summary>
    public class Grid : Layer
    {
        #region Default Values

        private static Latitude _DefaultLatitudeInterval = new Latitude(10);

        private static Longitude _DefaultLongitudeInterval = new Longitude(10);

        private static Percent _DefaultSmoothing = Percent.FiftyPercent;

        private static Style _DefaultStyle = new UnscaledOutlinedStyle(
            DisposalManager.Pen(Color.FromArgb(32, Color.White), 0.1F));

        #endregion Default Values

        #region Fields

        /// <summary>
        /// The interval used for drawing parallels (lines of constant latitude).
        /// </summary>
        private Latitude _LatitudeInterval;

        /// <summary>
        /// The interval used for drawing meridians (lines of constant longitude).
        /// </summary>
        private Longitude _LongitudeInterval;

        /// <summary>
        /// The style to use when drawing the lines of the grid.
        /// </summary>
        private Style _Style;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="Grid" /> class using
        /// the default style setting for grid lines, the default latitude
        /// interval, and the default longitude interval.
        /// </summary>
        public Grid()
            : this(_DefaultStyle, _DefaultLatitudeInterval,
            _DefaultLongitudeInterval)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="Grid" /> class using the
        /// default style settings for grid lines and equal intervals for the
        /// latitude and longitude grid lines.
        /// </summary>
        /// <param name="interval">
        /// The interval to use when drawing parallels and meridians.
        /// </param>
        public Grid(Angle interval)
            : this(_DefaultStyle, interval)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="Grid" /> class using
        /// the specified style setting for grid lines and the default latitude
        /// and longitude intervals.
        /// </summary>
        /// <param name="style">
        /// The style to use when drawing the gridlines.
        /// </param>
        /// <exception cref="System.ArgumentNullException">
        /// The <b>style</b> is <b>null</b>.
        /// </exception>
        public Grid(Style style)
            : this(style, _DefaultLatitudeInterval, _DefaultLongitudeInterval)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="Grid" /> class using
        /// the specified style setting for grid lines and equal intervals for
        /// both latitude and longitude.
        /// </summary>
        /// <param name="style">
        /// The style to use when drawing the gridlines.
        /// </param>
        /// <param name="interval">
        /// The interval to use when drawing parallels and meridians.
        /// </param>
        /// <exception cref="System.ArgumentNullException">
        /// The <b>style</b> is <b>null</b>.
        /// </exception>
        public Grid(Style style, Angle interval)
            : this(style, new Longitude(interval.DecimalDegrees),
            new Latitude(interval.DecimalDegrees))
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="Grid" /> class using
        /// the default style setting of the Grid and the specified intervals
        /// for latitude and longitude.
        /// </summary>
        /// <param name="latitudeInterval">
        /// The interval to use when drawing parallels.
        /// </param>
        /// <param name="longitudeInterval">
        /// The interval to use when drawing meridians.
        /// </param>
        public Grid(Latitude latitudeInterval, Longitude longitudeInterval)
            : this(_DefaultStyle, longitudeInterval, latitudeInterval)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="Grid" /> class using
        /// the default style setting of the Grid and the specified intervals
        /// for latitude and longitude.
        /// </summary>
        /// <param name="longitudeInterval">
        /// The interval to use when drawing meridians.
        /// </param>
        /// <param name="latitudeInterval">
        /// The interval to use when drawing parallels.
        /// </param>
        public Grid(Longitude longitudeInterval, Latitude latitudeInterval)
            : this(_DefaultStyle, longitudeInterval, latitudeInterval)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="Grid" /> class using
        /// the specified style and the specified intervals for latitude and
        /// longitude.
        /// </summary>
        /// <param name="style">
        /// The style to use when drawing the gridlines.
        /// </param>
        /// <param name="latitudeInterval">
        /// The interval to use when drawing parallels.
        /// </param>
        /// <param name="longitudeInterval">
        /// The interval to use when drawing meridians.
        /// </param>
        /// <exception cref="System.ArgumentNullException">
        /// The <b>style</b> is <b>null</b>.
        /// </exception>
        public Grid(Style style, Latitude latitudeInterval,
            Longitude longitudeInterval)
            : this(style, longitudeInterval, latitudeInterval)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="Grid" /> class using
        /// the specified settings.
        /// </summary>
        /// <param name="style">
        /// The style to use when drawing the gridlines.
        /// </param>
        /// <param name="longitudeInterval">
        /// The interval to use when drawing meridians.
        /// </param>
        /// <param name="latitudeInterval">
        /// The interval to use when drawing parallels.
        /// </param>
        /// <exception cref="System.ArgumentOutOfRangeException">
        /// Either the <b>latitudeInterval</b> or <b>longitudeInterval</b>
        /// parameter is less than one degree.
        /// </exception>
        /// <exception cref="System.ArgumentNullException">
        /// The <b>style</b> is <b>null</b>.
        /// </exception>
        public Grid(Style style, Longitude longitudeInterval,
            Latitude latitudeInterval)
        {
            if (longitudeInterval.IsLessThan(1.0))
                throw new ArgumentOutOfRangeException(
                    "The horizontal spacing of a grid must be at least one.");

            if (latitudeInterval.IsLessThan(1.0))
                throw new ArgumentOutOfRangeException(
                    "The vertical spacing of a grid must be at least one.");

            if (style == null)
                throw new ArgumentNullException(
                    "The style for a grid cannot be null.");

            _LatitudeInterval = latitudeInterval;
            _LongitudeInterval = longitudeInterval;
            _Style = style;
            
            OnGridLinesChanged();
        }

        #endregion Constructors

        #region Events

        /// <summary>
        /// Occurs when the style of the grid has changed.
        /// </summary>
        public event EventHandler StyleChanged;

        #endregion Events

        #region Methods

        /// <summary>
        /// Determines the current projected extent.
        /// </summary>
        /// <returns>
        /// The extent that is needed to display all of the geographic features
        /// that comprise the geographic object.
        /// </returns>
        protected override RectangleF CalculateProjectedExtent()
        {
            base.CalculateProjectedExtent();

            return RectangleF.Empty;
        }

        /// <summary>
        /// Determines whether the geographic object can be painted inside of
        /// the specified graphic context.
        /// </summary>
        /// <param name="context">The current graphics context.</param>
        /// <returns>
        /// A value of <c>true</c> if the geographic object is visible;
        /// otherwise, a value of <c>false</c>.
        /// </returns>
        public override Boolean CanPaint(GraphicsContext context)
        {
            return Visible;
        }

        /// <summary>
        /// Executes actions associated with a change of the gridlines.
        /// </summary>
        protected virtual void OnGridLinesChanged()
        {
            Line line;
            Position center = Projection.ProjectionCenter;
            Clear();
            Double remainder;

            Latitude maximumLatitude = Latitude.Minimum.Add(center.Latitude);
            remainder = Math.IEEERemainder(maximumLatitude.DecimalDegrees,
                _LatitudeInterval.DecimalDegrees);
            Latitude latitudeBegin = Projection.GridExtent.Bottom.Add(Math.Abs(remainder)).Round(0);
            Latitude latitudeEnd = Projection.GridExtent.Top.Subtract(Math.Abs(remainder)).Round(0);

            Longitude minimumLongitude = Longitude.Minimum.Add(center.Longitude);
            remainder = Math.IEEERemainder(minimumLongitude.DecimalDegrees,
                _LongitudeInterval.DecimalDegrees);
            Longitude longitudeBegin = Projection.GridExtent.Left.Add(Math.Abs(remainder)).Round(0);
            Longitude longitudeEnd = Projection.GridExtent.Right.Subtract(Math.Abs(remainder)).Round(0);

            //Latitudes
            for (Latitude latitude = latitudeBegin; latitude.IsLessThan(latitudeEnd.Add(_LatitudeInterval).DecimalDegrees); latitude = latitude.Add(_LatitudeInterval))
            {
                line = new Line(_Style, _DefaultSmoothing);

                for (Longitude longitude = longitudeBegin; longitude.IsLessThan(longitudeEnd.Add(_LongitudeInterval).DecimalDegrees); longitude = longitude.Add(_LongitudeInterval))
                    line.Add(new Position(longitude, latitude));

                Add(line);
            }

            //Longitudes
            for (Longitude longitude = longitudeBegin; longitude.IsLessThan(longitudeEnd.Add(_LongitudeInterval).DecimalDegrees);
                longitude = longitude.Add(_LongitudeInterval))
            {
                line = new Line(_Style, _DefaultSmoothing);

                for (Latitude latitude = latitudeBegin; latitude.IsLessThan(latitudeEnd.Add(_LatitudeInterval).DecimalDegrees);
                    latitude = latitude.Add(_LatitudeInterval))
                    line.Add(new Position(longitude, latitude));

                Add(line);
            }
        }

        /// <summary>
        /// Executes actions associated with the specified graphics context
        /// when the projection of the grid has changed.
        /// </summary>
        /// <param name="previous">
        /// The previously assigned projection.
        /// </param>
        /// <param name="current">
        /// The projection that is currently in use.
        /// </param>
        protected override void OnProjectionChanged(Projection previous, Projection current)
        {
            base.OnProjectionChanged(previous, current);
            OnGridLinesChanged();
        }

        /// <summary>
        /// Executes actions assoicated with a change of the style applied to the
        /// gridlines.
        /// </summary>
        protected void OnStyleChanged()
        {
            if (StyleChanged != null)
                StyleChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Generates a string of Xml that represents the current object.
        /// </summary>
        /// <param name="writer">
        /// An <see cref="XmlWriter" /> object to write the Xml to.
        /// </param>
        public override void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement(TorveLinXmlPrefix, "grid",
                TorveLinXmlNamespace);
            writer.WriteEndElement();
        }

        #endregion Methods

        #region Properties

        /// <summary>
        /// Gets or sets the default latitude interval
        /// </summary>
        /// <value>
        /// The default amount of space the Grid Lines occupies in the latitude direction.
        /// </value>
        public static Latitude DefaultLatitudeInterval
        {
            get { return _DefaultLatitudeInterval; }
            set { _DefaultLatitudeInterval = value; }
        }

        /// <summary>
        /// Gets or sets the default longitude interval
        /// </summary>
        /// <value>
        /// The default amount of space the Grid Lines occupies in the longitude direction.
        /// </value>
        public static Longitude DefaultLongitudeInterval
        {
            get { return _DefaultLongitudeInterval; }
            set { _DefaultLongitudeInterval = value; }
        }

        /// <summary>
        /// Gets or sets the default smoothing factor used for the Grid Lines.
        /// </summary>
        /// <value>
        /// The default smoothness that lines are rendered.
        /// </value>
        public static Percent DefaultSmoothing
        {
            get { return _DefaultSmoothing; }
            set
            {
                if (value.Value < 0.0F || value.Value > 1.0F)
                    throw new ArgumentOutOfRangeException("value",
                        "The default smoothing factor must be between zero and one.");

                _DefaultSmoothing = value;
            }

        }

        /// <summary>
        /// Gets or sets the default style of the Grid lines.
        /// </summary>
        /// <value>
        /// The default stroke width, color, opacity of the Grid Lines
        /// </value>
        public static Style DefaultStyle
        {
            get
            {
                return _DefaultStyle;
            }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value",
                        "The default style for a grid cannot be null.  Use a value of NullStyle.Empty instead.");

                _DefaultStyle = value;
            }
        }

        /// <summary>
        /// Gets or sets the default amount of space the Grid Lines occupies in the latitude direction.
        /// </summary>
        /// <value>
        /// The current amount of space the Grid Lines occupies in the latitude direction..
        /// </value>
        public Latitude LatitudeInterval
        {
            get { return _LatitudeInterval; }

            set
            {
                if (value.IsLessThan(1.0))
                    throw new ArgumentOutOfRangeException(
                        "The interval of a grid must be at least one degree.");

                if (!_LatitudeInterval.Equals(value))
                {
                    _LatitudeInterval = value;
                    OnGridLinesChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the default amount of space the Grid Lines occupies in the longitude direction.
        /// </summary>
        /// <value>
        /// The current amount of space the Grid Lines occupies in the longitude direction.
        /// </value>
        public Longitude LongitudeInterval
        {
            get { return _LongitudeInterval; }

            set
            {
                if (value.IsLessThan(1.0))
                    throw new ArgumentOutOfRangeException(
                        "The interval of a grid must be at least one degree.");

                if (!_LongitudeInterval.Equals(value))
                {
                    _LongitudeInterval = value;
                    OnGridLinesChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the default style of the Grid lines.
        /// </summary>
        /// <value>
        /// The current stroke width, color, opacity of the Grid Lines
        /// </value>
        public Style Style
        {
            get { return _Style; }

            set
            {
                if (value == null)
                    throw new ArgumentNullException("value",
                        "The style of grid lines cannot be a null value.  Use NullStyle.Empty instead.");

                _Style = value;
                OnGridLinesChanged();
                OnStyleChanged();
            }

        }

        /// <summary>
        /// Gets the order in which geographic objects are painted.
        /// </summary>
        /// <value>
        /// The order in which geographic objects are painted.
        /// </value>
        public override Int32 ZOrder
        {
            get { return 500; }
        }

        #endregion Properties
    }
}
