using System;
using System.ComponentModel;
using System.Globalization;

namespace Dradetro.TorveLin
{
    /// <summary>
    /// Provides an object that represents a line segment.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public struct Segment : IFormattable
    {
        #region Private Fields (3) 

        // represents an empty segment
        public static readonly Segment Empty = new Segment(Position.Empty, Position.Empty);

        // line segment starting position
        private readonly Position _Start;

        // line segment ending position
        private readonly Position _End;

        #endregion Private Fields

        #region Constructors (1) 

        /// <summary>
        /// Initializes an instance of the Segment class.
        /// </summary>
        /// <param name="start">This segment's starting position.</param>
        /// <param name="end">This segment's ending position.</param>
        public Segment(Position start, Position end)
        {
            _Start = start;
            _End = end;
        }

        #endregion Constructors

        #region Public Properties (5) 

        /// <summary>
        /// Gets the distance between the starting and ending positions.
        /// </summary>
        /// <value>The distance between the two <see cref="Position">positions</see>.</value>
        public Distance Distance
        {
            get
            {
                // The length is measured by Position.DistanceTo between the two ends, independent
                // of the flat-degree math in DistanceTo(Position).
                return _Start.DistanceTo(_End);
            }
        }

        /// <summary>
        /// Gets the bearing from the start position to the end position.
        /// </summary>
        /// <value>The <see cref="Azimuth">bearing</see>.</value>
        public Azimuth Bearing
        {
            get
            {
                return _Start.BearingTo(_End);
            }
        }

        /// <summary>
        /// Gets the starting <see cref="Position">position</see> of this segment.
        /// </summary>
        /// <value>The <see cref="Position">position</see> of this segment's start.</value>
        public Position Start
        {
            get
            {
                return _Start;
            }
        }

        /// <summary>
        /// Gets the ending <see cref="Position">position</see> of this segment.
        /// </summary>
        /// <value>The <see cref="Position">position</see> of this segment's end.</value>
        public Position End
        {
            get
            {
                return _End;
            }
        }

        /// <summary>
        /// Gets the <see cref="Position">position</see> for the middle of this segment.
        /// </summary>
        /// <value>The <see cref="Position">midpoint</see> of this segment.</value>
        public Position Midpoint
        {
            get
            {
                // This averages latitudes and longitudes in decimal degrees instead of following
                // the curve between the positions, so (10°, 20°) and (30°, 40°) give (20°, 30°).
                return new Position((_Start.Latitude.Add(_End.Latitude.DecimalDegrees)).Multiply(0.5), 
                    (_Start.Longitude.Add(_End.Longitude.DecimalDegrees)).Multiply(0.5));
            }
        }

        #endregion Public Properties

        #region Public Methods (3) 

        /// <summary>
        /// Calculates the perpendicular distance from the specified <see cref="Position">position</see> to this segment.
        /// </summary>
        /// <param name="position">A <see cref="Position">position</see>.</param>
        /// <returns>The perpendicular <see cref="Distance">distance</see> from the specified position to the 
        /// closest point on this segment.</returns>
        public Distance DistanceTo(Position position)
        {
            // This check must come first, because the alpha calculation below divides by the
            // squared segment length, which is zero when start equals end.
            if (_Start.Equals(_End))
            {
                // handle degenerate case, where line segment has zero length.
                return position.DistanceTo(_Start);
            }

            // line segment vector
            Position u = _End.Subtract(_Start);

            // closest point on the segment
            double alpha = (((position.Longitude.DecimalDegrees - _Start.Longitude.DecimalDegrees) * u.Longitude.DecimalDegrees
                + (position.Latitude.DecimalDegrees - _Start.Latitude.DecimalDegrees) * u.Latitude.DecimalDegrees) /
                (u.Longitude.DecimalDegrees * u.Longitude.DecimalDegrees + u.Latitude.DecimalDegrees * u.Latitude.DecimalDegrees));

            // degenerate case at the start point
            if (alpha < 0)
            {
                // Alpha is the position's projection onto the segment measured in plain degrees,
                // treating longitude and latitude as flat axes; below 0 the foot lies before the
                // start. For start (0°, 0°), end (0°, 10°) as latitude, longitude and position
                // (0°, -5°), alpha = -50 / 100 = -0.5.
                return position.DistanceTo(_Start);
            }

            // degenerate case at the end point
            if (alpha > 1)
            {
                // Above 1 the foot lies past the end. With the same segment and the position at
                // longitude 15°, alpha = 150 / 100 = 1.5.
                return position.DistanceTo(_End);
            }

            // find closest point on the segment
            Position closest = new Position(new Latitude((1 - alpha) * _Start.Latitude.DecimalDegrees + alpha * _End.Latitude.DecimalDegrees),
                new Longitude((1 - alpha) * _Start.Longitude.DecimalDegrees + alpha * _End.Longitude.DecimalDegrees));

            // return distance
            return position.DistanceTo(closest);
        }

        /// <summary>
        /// Returns a string representation of a <see cref="Segment">segment</see>.
        /// </summary>
        /// <returns>String representation of the segment.</returns>
        public override string ToString()
        {
            return ToString("G", CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Returns a string representation of a <see cref="Segment">segment</see>.
        /// </summary>
        /// <param name="format">The format to use for number-to-string conversions, using "G" (general) as the 
        /// default.  For more information, see the <see cref="IFormattable">IFormattable</see> interface and look 
        /// for the topics "Formatting Overview", "Formatting in the .NET Framework", and "Numeric Formatting 
        /// Types".</param>
        /// <param name="formatProvider">The format provider to use for conversions when the value has more than one 
        /// culture-specific representation; specify null to use the current formatting provider.  If a format provider 
        /// is not specified, the <see cref="CultureInfo.CurrentCulture">current culture</see>, as defined in the 
        /// system settings, will be used.</param>
        /// <returns>String representation of the segment.</returns>
        public string ToString(string format, IFormatProvider formatProvider)
        {
            // A provider that is not a CultureInfo falls back to the current culture for the
            // separator only; both positions still receive the original provider.
            CultureInfo ci = formatProvider as CultureInfo ?? CultureInfo.CurrentCulture;

            // The culture's list separator joins the two positions, so the text changes with
            // culture, for example a comma in en-US.
            return _Start.ToString(format, formatProvider) + ci.TextInfo.ListSeparator + " " +
                _End.ToString(format, formatProvider);
        }

        #endregion Public Methods
    }
}
