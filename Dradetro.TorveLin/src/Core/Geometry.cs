// The library's position, point and rectangle value types. They were not shipped with the
// library; they are written from the way its own code uses them.
using System;
using System.Drawing;
using System.Globalization;
using System.Xml;

namespace Dradetro.TorveLin
{
    /// <summary>
    /// A point on the earth's surface.
    /// </summary>
    public struct Position : IEquatable<Position>, IFormattable
    {
        /// <summary>
        /// Both parts are stored as given; no constructor in this type checks ranges.
        /// </summary>
        private readonly Latitude _latitude;
        private readonly Longitude _longitude;

        public static readonly Position Empty = new Position(Latitude.Empty, Longitude.Empty);
        /// <summary>
        /// Both parts are NaN, which IsInvalid detects; IsEmpty instead asks each part whether it
        /// is empty.
        /// </summary>
        public static readonly Position Invalid = new Position(new Latitude(double.NaN), new Longitude(double.NaN));
        public static readonly Position NorthPole = new Position(Latitude.NorthPole, Longitude.Empty);
        public static readonly Position SouthPole = new Position(Latitude.SouthPole, Longitude.Empty);

        public Position(Latitude latitude, Longitude longitude)
        {
            _latitude = latitude;
            _longitude = longitude;
        }

        /// <summary>
        /// Overload resolution picks the constructor by argument type, so both argument orders fill
        /// the same fields.
        /// </summary>
        public Position(Longitude longitude, Latitude latitude)
        {
            _latitude = latitude;
            _longitude = longitude;
        }

        /// <summary>
        /// Builds a position from latitude and longitude written in decimal degrees.
        /// </summary>
        public Position(string latitude, string longitude)
        {
            _latitude = new Latitude(latitude);
            _longitude = new Longitude(longitude);
        }

        /// <summary>
        /// Builds a position from latitude and longitude text in the given culture.
        /// </summary>
        public Position(string latitude, string longitude, IFormatProvider culture)
        {
            // NumberStyles.Float accepts a sign, a decimal point, an exponent and surrounding
            // white space, but no thousands separator. The decimal separator is the culture's, so
            // "52,5" parses as 52.5 under a comma-decimal culture and throws FormatException under
            // the invariant culture.
            _latitude = new Latitude(double.Parse(latitude, NumberStyles.Float, culture));
            _longitude = new Longitude(double.Parse(longitude, NumberStyles.Float, culture));
        }

        /// <summary>
        /// Reads the coordinates of a GML point: a pos ("longitude latitude") or coordinates
        /// ("longitude,latitude") element.
        /// </summary>
        public Position(XmlReader reader)
        {
            // Skips the XML declaration, white space and comments until an element is current. At
            // end of input the read below throws.
            while (!reader.EOF && reader.NodeType != XmlNodeType.Element)
            {
                reader.Read();
            }
            // ReadElementContentAsString needs the element to hold only text, and it moves the
            // reader past the element's end tag.
            string text = reader.ReadElementContentAsString();
            // Splitting on spaces and commas alike handles both pos and coordinates: "13.4 52.5"
            // and "13.4,52.5" both give longitude 13.4 and latitude 52.5. Any values after the
            // second, such as a height, are ignored; fewer than two throw
            // IndexOutOfRangeException.
            string[] parts = text.Split(new[] { ' ', ',', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            _longitude = new Longitude(double.Parse(parts[0], CultureInfo.InvariantCulture));
            _latitude = new Latitude(double.Parse(parts[1], CultureInfo.InvariantCulture));
        }

        public Latitude Latitude
        {
            get { return _latitude; }
        }

        public Longitude Longitude
        {
            get { return _longitude; }
        }

        public bool IsEmpty
        {
            get { return _latitude.IsEmpty && _longitude.IsEmpty; }
        }

        public bool IsInvalid
        {
            // NaN in either part is enough, so the Invalid constant and a half-filled position
            // both report true.
            get { return double.IsNaN(_latitude.DecimalDegrees) || double.IsNaN(_longitude.DecimalDegrees); }
        }

        /// <summary>
        /// A position drawn at random inside the given rectangle.
        /// </summary>
        public static Position Random(System.Random generator, GeographicRectangle bounds)
        {
            // NextDouble returns values in [0, 1), so the top and right edges are never reached.
            // Draws are uniform in degrees, not in area. Example: bottom 10, top 20 and a draw of
            // 0.5 give latitude 15.
            double latitude = bounds.Bottom.DecimalDegrees + generator.NextDouble() * (bounds.Top.DecimalDegrees - bounds.Bottom.DecimalDegrees);
            double longitude = bounds.Left.DecimalDegrees + generator.NextDouble() * (bounds.Right.DecimalDegrees - bounds.Left.DecimalDegrees);
            return new Position(new Latitude(latitude), new Longitude(longitude));
        }

        /// <summary>
        /// The distance along the surface of the default ellipsoid (Vincenty's inverse formula).
        /// </summary>
        public Distance DistanceTo(Position destination)
        {
            return DistanceTo(destination, Ellipsoid.Default, false);
        }

        public Distance DistanceTo(Position destination, Ellipsoid ellipsoid)
        {
            return DistanceTo(destination, ellipsoid, false);
        }

        /// <summary>
        /// The distance along the surface of the given ellipsoid. Approximated, it is the
        /// great-circle (haversine) distance on a sphere of the ellipsoid's mean radius;
        /// otherwise Vincenty's inverse formula on the ellipsoid.
        /// </summary>
        public Distance DistanceTo(Position destination, Ellipsoid ellipsoid, bool isApproximated)
        {
            // A null ellipsoid falls back to WGS 84.
            if (ellipsoid == null)
            {
                ellipsoid = Ellipsoid.Default;
            }
            double a = ellipsoid.SemiMajorAxis.ToMeters().Value;
            double b = ellipsoid.SemiMinorAxis.ToMeters().Value;
            if (!isApproximated)
            {
                double meters;
                double initialBearing;
                // VincentyInverse returns false when it does not converge, as for nearly antipodal
                // points. The code then falls through to the haversine branch instead of failing.
                if (Geodesic.VincentyInverse(this, destination, a, b, out meters, out initialBearing))
                {
                    return Distance.FromMeters(meters).ToLocalUnitType();
                }
            }
            // Mean radius (2a + b)/3: for WGS 84, (2 × 6378137 + 6356752.314)/3 ≈ 6371008.8 m. The
            // haversine central angle in radians times this radius gives meters.
            double radius = (2 * a + b) / 3.0;
            return Distance.FromMeters(Geodesic.Haversine(this, destination) * radius).ToLocalUnitType();
        }

        /// <summary>
        /// The initial bearing of the great circle leading from this position to the destination.
        /// </summary>
        public Azimuth BearingTo(Position destination)
        {
            // This uses the spherical formula whatever the ellipsoid. Example: from (0°, 0°) to
            // (0°, 90°E), Δλ = π/2, y = 1 and x = 0, so atan2 gives π/2, a bearing of 90°, due
            // east.
            double phi1 = _latitude.ToRadians().Value;
            double phi2 = destination._latitude.ToRadians().Value;
            double deltaLambda = destination._longitude.ToRadians().Value - _longitude.ToRadians().Value;
            double y = Math.Sin(deltaLambda) * Math.Cos(phi2);
            double x = Math.Cos(phi1) * Math.Sin(phi2) - Math.Sin(phi1) * Math.Cos(phi2) * Math.Cos(deltaLambda);
            return Azimuth.FromRadians(Math.Atan2(y, x)).Normalize();
        }

        /// <summary>
        /// Adds the latitude and longitude of the other position, degree for degree.
        /// </summary>
        public Position Add(Position other)
        {
            // Nothing is wrapped or clamped here: 80° plus 20° of latitude is passed to Latitude
            // as 100°.
            return new Position(new Latitude(_latitude.DecimalDegrees + other._latitude.DecimalDegrees),
                                new Longitude(_longitude.DecimalDegrees + other._longitude.DecimalDegrees));
        }

        /// <summary>
        /// Subtracts the latitude and longitude of the other position, degree for degree.
        /// </summary>
        public Position Subtract(Position other)
        {
            return new Position(new Latitude(_latitude.DecimalDegrees - other._latitude.DecimalDegrees),
                                new Longitude(_longitude.DecimalDegrees - other._longitude.DecimalDegrees));
        }

        public Position TranslateTo(Azimuth bearing, Distance distance)
        {
            // Both Azimuth and Angle overloads forward to the double overload with the bearing in
            // decimal degrees.
            return TranslateTo(bearing.DecimalDegrees, distance);
        }

        public Position TranslateTo(Angle bearing, Distance distance)
        {
            return TranslateTo(bearing.DecimalDegrees, distance);
        }

        /// <summary>
        /// The position reached by going the distance along the great circle that leaves this
        /// position on the given bearing (degrees clockwise from north), on a sphere of the
        /// default ellipsoid's mean radius.
        /// </summary>
        public Position TranslateTo(double bearing, Distance distance)
        {
            Ellipsoid ellipsoid = Ellipsoid.Default;
            // The Ellipsoid constructor stores its axes in meters, so Value is already meters
            // here. For the WGS 84 default this radius is about 6371008.8 m.
            double radius = (2 * ellipsoid.SemiMajorAxis.Value + ellipsoid.SemiMinorAxis.Value) / 3.0;
            // delta is the angular distance in radians: 6371008.8 m gives exactly 1 rad on this
            // sphere.
            double delta = distance.ToMeters().Value / radius;
            double theta = bearing * Math.PI / 180.0;
            double phi1 = _latitude.ToRadians().Value;
            double lambda1 = _longitude.ToRadians().Value;
            // Asin keeps the new latitude within ±π/2.
            double phi2 = Math.Asin(Math.Sin(phi1) * Math.Cos(delta) + Math.Cos(phi1) * Math.Sin(delta) * Math.Cos(theta));
            double lambda2 = lambda1 + Math.Atan2(Math.Sin(theta) * Math.Sin(delta) * Math.Cos(phi1),
                                                  Math.Cos(delta) - Math.Sin(phi1) * Math.Sin(phi2));
            double longitude = lambda2 * 180.0 / Math.PI;
            // Adding 540 keeps the operand positive for any longitude above −540°, because C# %
            // keeps the sign of a negative dividend. Examples: 190 → 730 % 360 = 10 → −170, and
            // −190 → 350 → 170. The result lies in [−180, 180).
            longitude = (longitude + 540.0) % 360.0 - 180.0;
            return new Position(Latitude.FromRadians(phi2), new Longitude(longitude));
        }

        /// <summary>
        /// The time it takes to reach the destination at the given speed.
        /// </summary>
        public TimeSpan TimeTo(Position destination, Speed speed)
        {
            // The distance is the default-ellipsoid distance from DistanceTo, converted back to
            // meters. A zero speed gives an infinite or NaN number of seconds, which
            // TimeSpan.FromSeconds rejects with an exception.
            double metersPerSecond = speed.ToMetersPerSecond().Value;
            return TimeSpan.FromSeconds(DistanceTo(destination).ToMeters().Value / metersPerSecond);
        }

        /// <summary>
        /// Writes the position as a GML pos element, longitude first.
        /// </summary>
        public void WriteXml(XmlWriter writer)
        {
            // G17 prints enough digits to read each double back exactly, and the invariant culture
            // keeps '.' as the decimal separator. The XmlReader constructor reads this form back,
            // longitude first.
            writer.WriteElementString("gml", "pos", "http://www.opengis.net/gml",
                _longitude.DecimalDegrees.ToString("G17", CultureInfo.InvariantCulture) + " " + _latitude.DecimalDegrees.ToString("G17", CultureInfo.InvariantCulture));
        }

        public bool Equals(Position other)
        {
            return _latitude.Equals(other._latitude) && _longitude.Equals(other._longitude);
        }

        public override bool Equals(object obj)
        {
            return obj is Position && Equals((Position)obj);
        }

        public override int GetHashCode()
        {
            // The factor 397 means that swapping values between latitude and longitude changes the
            // hash, which a plain XOR would not.
            return _latitude.GetHashCode() ^ (_longitude.GetHashCode() * 397);
        }

        public static bool operator ==(Position left, Position right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(Position left, Position right)
        {
            return !left.Equals(right);
        }

        public override string ToString()
        {
            return ToString("G", CultureInfo.CurrentCulture);
        }

        public string ToString(string format, IFormatProvider formatProvider)
        {
            // Latitude comes first here, unlike the longitude-first GML output.
            return _latitude.ToString(format, formatProvider) + ", " + _longitude.ToString(format, formatProvider);
        }
    }

    /// <summary>
    /// Distances and bearings between positions on a sphere and on an ellipsoid.
    /// </summary>
    internal static class Geodesic
    {
        /// <summary>
        /// The central angle (radians) between two positions by the haversine formula.
        /// </summary>
        public static double Haversine(Position from, Position to)
        {
            // Example: from (0°, 0°) to (0°, 90°), h = 0 + 1·1·sin²(π/4) = 0.5, giving
            // 2·atan2(√0.5, √0.5) = π/2. The atan2 form gives a result in [0, π] and keeps
            // precision for very small and nearly antipodal separations.
            double phi1 = from.Latitude.ToRadians().Value;
            double phi2 = to.Latitude.ToRadians().Value;
            double deltaPhi = phi2 - phi1;
            double deltaLambda = to.Longitude.ToRadians().Value - from.Longitude.ToRadians().Value;
            double h = Math.Sin(deltaPhi / 2) * Math.Sin(deltaPhi / 2) +
                       Math.Cos(phi1) * Math.Cos(phi2) * Math.Sin(deltaLambda / 2) * Math.Sin(deltaLambda / 2);
            return 2 * Math.Atan2(Math.Sqrt(h), Math.Sqrt(1 - h));
        }

        /// <summary>
        /// Vincenty's inverse formula on the ellipsoid with semi-axes a and b. Returns false when
        /// the iteration does not converge (nearly antipodal positions).
        /// </summary>
        public static bool VincentyInverse(Position from, Position to, double a, double b, out double meters, out double initialBearingRadians)
        {
            // f is derived again from the axes. U1 and U2 are the reduced latitudes, found from
            // tan U = (1 − f)·tan φ.
            double f = (a - b) / a;
            double L = to.Longitude.ToRadians().Value - from.Longitude.ToRadians().Value;
            double U1 = Math.Atan((1 - f) * Math.Tan(from.Latitude.ToRadians().Value));
            double U2 = Math.Atan((1 - f) * Math.Tan(to.Latitude.ToRadians().Value));
            double sinU1 = Math.Sin(U1), cosU1 = Math.Cos(U1);
            double sinU2 = Math.Sin(U2), cosU2 = Math.Cos(U2);

            // λ starts as the longitude difference and is refined until it changes by less than
            // 1e-12 rad, for at most 200 passes. On a sphere (a = b), f = 0 and C = 0, so the
            // first pass already returns L and converges; then uSq = 0, A = 1, B = 0 and meters =
            // b·σ.
            double lambda = L;
            double sinSigma = 0, cosSigma = 0, sigma = 0, cosSqAlpha = 0, cos2SigmaM = 0;
            double sinLambda = 0, cosLambda = 0;
            // The out values are set before the loop, so the coincident-points return gives 0 m
            // and a bearing of 0.
            meters = 0;
            initialBearingRadians = 0;
            for (int iteration = 0; iteration < 200; iteration++)
            {
                sinLambda = Math.Sin(lambda);
                cosLambda = Math.Cos(lambda);
                double t1 = cosU2 * sinLambda;
                double t2 = cosU1 * sinU2 - sinU1 * cosU2 * cosLambda;
                sinSigma = Math.Sqrt(t1 * t1 + t2 * t2);
                if (sinSigma == 0)
                {
                    // Coincident positions.
                    return true;
                }
                cosSigma = sinU1 * sinU2 + cosU1 * cosU2 * cosLambda;
                sigma = Math.Atan2(sinSigma, cosSigma);
                double sinAlpha = cosU1 * cosU2 * sinLambda / sinSigma;
                cosSqAlpha = 1 - sinAlpha * sinAlpha;
                // cos²α is 0 only for lines along the equator; cos 2σm is then taken as 0 so that
                // nothing is divided by zero.
                cos2SigmaM = cosSqAlpha != 0 ? cosSigma - 2 * sinU1 * sinU2 / cosSqAlpha : 0;
                double C = f / 16 * cosSqAlpha * (4 + f * (4 - 3 * cosSqAlpha));
                double previous = lambda;
                lambda = L + (1 - C) * f * sinAlpha *
                         (sigma + C * sinSigma * (cos2SigmaM + C * cosSigma * (-1 + 2 * cos2SigmaM * cos2SigmaM)));
                if (Math.Abs(lambda - previous) < 1e-12)
                {
                    // uSq, A and B come from series in u² = cos²α·(a² − b²)/b². Δσ corrects the
                    // angle σ so that b·A·(σ − Δσ) is the arc length on the ellipsoid.
                    double uSq = cosSqAlpha * (a * a - b * b) / (b * b);
                    double A = 1 + uSq / 16384 * (4096 + uSq * (-768 + uSq * (320 - 175 * uSq)));
                    double B = uSq / 1024 * (256 + uSq * (-128 + uSq * (74 - 47 * uSq)));
                    double deltaSigma = B * sinSigma * (cos2SigmaM + B / 4 * (cosSigma * (-1 + 2 * cos2SigmaM * cos2SigmaM) -
                                        B / 6 * cos2SigmaM * (-3 + 4 * sinSigma * sinSigma) * (-3 + 4 * cos2SigmaM * cos2SigmaM)));
                    meters = b * A * (sigma - deltaSigma);
                    // Initial bearing in radians clockwise from north, in (−π, π].
                    // Position.DistanceTo discards it.
                    initialBearingRadians = Math.Atan2(cosU2 * sinLambda, cosU1 * sinU2 - sinU1 * cosU2 * cosLambda);
                    return true;
                }
            }
            // Reached only after 200 passes without the change falling below 1e-12.
            return false;
        }
    }

    /// <summary>
    /// A point with double precision. For projections X is the longitude (Lam) and Y the
    /// latitude (Phi), in radians.
    /// </summary>
    public struct PointD : IEquatable<PointD>
    {
        /// <summary>
        /// These are public mutable fields, so code can set them in place; Lam and Phi are aliases
        /// for the same two fields.
        /// </summary>
        public double X;
        public double Y;

        /// <summary>
        /// Empty is the origin, so a genuine (0, 0) point also reports IsEmpty.
        /// </summary>
        public static readonly PointD Empty = new PointD(0, 0);
        public static readonly PointD Invalid = new PointD(double.NaN, double.NaN);

        public PointD(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double Lam
        {
            get { return X; }
            set { X = value; }
        }

        public double Phi
        {
            get { return Y; }
            set { Y = value; }
        }

        public bool IsEmpty
        {
            get { return X == 0 && Y == 0; }
        }

        public bool IsInvalid
        {
            get { return double.IsNaN(X) || double.IsNaN(Y); }
        }

        public PointD Add(PointD offset)
        {
            return new PointD(X + offset.X, Y + offset.Y);
        }

        public PointD Subtract(PointD offset)
        {
            return new PointD(X - offset.X, Y - offset.Y);
        }

        public PointD Add(double offsetX, double offsetY)
        {
            return new PointD(X + offsetX, Y + offsetY);
        }

        public PointD Subtract(double offsetX, double offsetY)
        {
            return new PointD(X - offsetX, Y - offsetY);
        }

        public PointD Multiply(double factorX, double factorY)
        {
            // Scales each axis separately: (2, 3).Multiply(10, 0.5) gives (20, 1.5).
            return new PointD(X * factorX, Y * factorY);
        }

        /// <summary>
        /// Reads X and Y from the attributes of the current element.
        /// </summary>
        public void ReadXml(XmlReader reader)
        {
            // A missing attribute makes GetAttribute return null, and double.Parse(null) throws
            // ArgumentNullException. Because this struct method assigns its own fields, calling it
            // on a copy, such as a value returned by a property, leaves the original unchanged.
            X = double.Parse(reader.GetAttribute("X"), CultureInfo.InvariantCulture);
            Y = double.Parse(reader.GetAttribute("Y"), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Writes X and Y as attributes of the current element.
        /// </summary>
        public void WriteXml(XmlWriter writer)
        {
            // G17 in the invariant culture lets ReadXml recover both doubles exactly.
            writer.WriteAttributeString("X", X.ToString("G17", CultureInfo.InvariantCulture));
            writer.WriteAttributeString("Y", Y.ToString("G17", CultureInfo.InvariantCulture));
        }

        public PointF ToPointF()
        {
            // A float keeps about 7 significant digits. At a magnitude of 6.4 million its step is
            // 0.5, so projected meter values lose their fractions.
            return new PointF((float)X, (float)Y);
        }

        public bool Equals(PointD other)
        {
            // double.Equals treats NaN as equal to NaN, so Invalid equals Invalid here, even
            // though Invalid.X == Invalid.X is false.
            return X.Equals(other.X) && Y.Equals(other.Y);
        }

        public override bool Equals(object obj)
        {
            return obj is PointD && Equals((PointD)obj);
        }

        public override int GetHashCode()
        {
            return X.GetHashCode() ^ (Y.GetHashCode() * 397);
        }

        public static bool operator ==(PointD left, PointD right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(PointD left, PointD right)
        {
            return !left.Equals(right);
        }

        public override string ToString()
        {
            // Uses the current culture, so with a comma decimal separator the output is not in the
            // form ReadXml parses.
            return X.ToString(CultureInfo.CurrentCulture) + ", " + Y.ToString(CultureInfo.CurrentCulture);
        }
    }

    /// <summary>
    /// A rectangle with double precision, given by its left, top, right and bottom edges.
    /// </summary>
    public struct RectangleD : IEquatable<RectangleD>
    {
        private readonly double _left;
        private readonly double _top;
        private readonly double _right;
        private readonly double _bottom;

        public static readonly RectangleD Empty = new RectangleD(0, 0, 0, 0);

        /// <summary>
        /// The edges are stored as given, without reordering; FromLTRB is the same constructor
        /// under another name.
        /// </summary>
        public RectangleD(double left, double top, double right, double bottom)
        {
            _left = left;
            _top = top;
            _right = right;
            _bottom = bottom;
        }

        public static RectangleD FromLTRB(double left, double top, double right, double bottom)
        {
            return new RectangleD(left, top, right, bottom);
        }

        public double Left
        {
            get { return _left; }
        }

        public double Top
        {
            get { return _top; }
        }

        public double Right
        {
            get { return _right; }
        }

        public double Bottom
        {
            get { return _bottom; }
        }

        public double Width
        {
            get { return _right - _left; }
        }

        public double Height
        {
            // Height is bottom − top, positive when Y grows downward as on screen. With Y growing
            // upward it comes out negative, just as Width is negative when left exceeds right.
            get { return _bottom - _top; }
        }

        public bool IsEmpty
        {
            // Tests for exactly zero; a negative width or height does not count as empty.
            get { return Width == 0 || Height == 0; }
        }

        public RectangleF ToRectangleF()
        {
            // Each edge is narrowed to float, with the same loss of precision as PointD.ToPointF.
            return RectangleF.FromLTRB((float)_left, (float)_top, (float)_right, (float)_bottom);
        }

        public bool Equals(RectangleD other)
        {
            return _left.Equals(other._left) && _top.Equals(other._top) && _right.Equals(other._right) && _bottom.Equals(other._bottom);
        }

        public override bool Equals(object obj)
        {
            return obj is RectangleD && Equals((RectangleD)obj);
        }

        public override int GetHashCode()
        {
            // XOR of the four edge hashes ignores their order, so rectangles holding the same four
            // numbers in other positions hash alike; Equals still tells them apart.
            return _left.GetHashCode() ^ _top.GetHashCode() ^ _right.GetHashCode() ^ _bottom.GetHashCode();
        }
    }

    /// <summary>
    /// A rectangle on the earth's surface, bounded by two latitudes and two longitudes.
    /// </summary>
    public struct GeographicRectangle : IEquatable<GeographicRectangle>
    {
        /// <summary>
        /// Only the writer uses this namespace. The reading constructor matches local names, so it
        /// accepts these elements under any namespace.
        /// </summary>
        private const string GmlNamespace = "http://www.opengis.net/gml";

        private readonly Latitude _top;
        private readonly Longitude _left;
        private readonly Latitude _bottom;
        private readonly Longitude _right;

        public static readonly GeographicRectangle Empty = new GeographicRectangle(Latitude.Empty, Longitude.Empty, Latitude.Empty, Longitude.Empty);

        public GeographicRectangle(Latitude top, Longitude left, Latitude bottom, Longitude right)
        {
            _top = top;
            _left = left;
            _bottom = bottom;
            _right = right;
        }

        public GeographicRectangle(Longitude left, Latitude top, Longitude right, Latitude bottom)
            : this(top, left, bottom, right)
        {
        }

        /// <summary>
        /// Takes the edges as left, top, right, bottom in decimal degrees and reorders them for the
        /// main constructor.
        /// </summary>
        public GeographicRectangle(double left, double top, double right, double bottom)
            : this(new Latitude(top), new Longitude(left), new Latitude(bottom), new Longitude(right))
        {
        }

        /// <summary>
        /// Reads a GML bounding element (boundedBy, Envelope or Box) with lowerCorner/upperCorner,
        /// pos or coordinates children, longitude first.
        /// </summary>
        public GeographicRectangle(XmlReader reader)
        {
            // Skips the XML declaration, white space and comments until an element is current.
            while (!reader.EOF && reader.NodeType != XmlNodeType.Element)
            {
                reader.Read();
            }
            XmlDocument document = new XmlDocument();
            // ReadOuterXml moves the reader past the element's end. Copying the element into an
            // XmlDocument lets its descendants be searched by local name.
            document.LoadXml(reader.ReadOuterXml());
            var values = new System.Collections.Generic.List<double>();
            // Numbers are collected in document order from every matching element at any depth.
            // The first four are read as longitude, latitude of one corner, then longitude,
            // latitude of the other, so each corner must carry exactly two numbers. Example:
            // coordinates "10,50 12,48" give 10, 50, 12, 48.
            foreach (XmlNode node in document.DocumentElement.SelectNodes("descendant::*"))
            {
                if (node.LocalName == "lowerCorner" || node.LocalName == "upperCorner" || node.LocalName == "pos" || node.LocalName == "coordinates")
                {
                    foreach (string part in node.InnerText.Split(new[] { ' ', ',', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        values.Add(double.Parse(part, CultureInfo.InvariantCulture));
                    }
                }
            }
            // Fewer than four numbers gives Empty. Assigning to this in a struct constructor sets
            // every readonly field, which the early return needs.
            if (values.Count < 4)
            {
                this = Empty;
                return;
            }
            // Min and Max make the corner order irrelevant: 10,50 12,48 gives west 10, east 12,
            // south 48, north 50. A box written with its west edge greater than its east edge,
            // such as one across 180°, is swapped into the other longitude span.
            double west = Math.Min(values[0], values[2]);
            double east = Math.Max(values[0], values[2]);
            double south = Math.Min(values[1], values[3]);
            double north = Math.Max(values[1], values[3]);
            _top = new Latitude(north);
            _left = new Longitude(west);
            _bottom = new Latitude(south);
            _right = new Longitude(east);
        }

        public Latitude Top
        {
            get { return _top; }
        }

        public Longitude Left
        {
            get { return _left; }
        }

        public Latitude Bottom
        {
            get { return _bottom; }
        }

        public Longitude Right
        {
            get { return _right; }
        }

        public Position TopLeft
        {
            get { return new Position(_top, _left); }
        }

        public Position BottomRight
        {
            get { return new Position(_bottom, _right); }
        }

        public Position Center
        {
            get
            {
                // A plain average of the edges in degrees.
                return new Position(new Latitude((_top.DecimalDegrees + _bottom.DecimalDegrees) / 2),
                                    new Longitude((_left.DecimalDegrees + _right.DecimalDegrees) / 2));
            }
        }

        public bool IsEmpty
        {
            // Zero height or zero width is enough; a single point or a line counts as empty.
            get { return _top == _bottom || _left == _right; }
        }

        public RectangleF ToProjectedRectangle(Dradetro.TorveLin.Projections.Projection projection)
        {
            return projection.ToRectangleF(this);
        }

        /// <summary>
        /// The four corners, clockwise from the top left.
        /// </summary>
        public Position[] ToArray()
        {
            // Listed as top-left, top-right, bottom-right, bottom-left, which is clockwise when
            // north is up.
            return new[]
                       {
                           new Position(_top, _left),
                           new Position(_top, _right),
                           new Position(_bottom, _right),
                           new Position(_bottom, _left)
                       };
        }

        /// <summary>
        /// Writes the rectangle as a GML Envelope, longitude first.
        /// </summary>
        public void WriteXml(XmlWriter writer)
        {
            // lowerCorner holds left and bottom and upperCorner holds right and top, longitude
            // first, which is the form the XmlReader constructor reads back.
            writer.WriteStartElement("gml", "Envelope", GmlNamespace);
            writer.WriteElementString("gml", "lowerCorner", GmlNamespace,
                _left.DecimalDegrees.ToString("G17", CultureInfo.InvariantCulture) + " " + _bottom.DecimalDegrees.ToString("G17", CultureInfo.InvariantCulture));
            writer.WriteElementString("gml", "upperCorner", GmlNamespace,
                _right.DecimalDegrees.ToString("G17", CultureInfo.InvariantCulture) + " " + _top.DecimalDegrees.ToString("G17", CultureInfo.InvariantCulture));
            writer.WriteEndElement();
        }

        public bool Equals(GeographicRectangle other)
        {
            return _top == other._top && _left == other._left && _bottom == other._bottom && _right == other._right;
        }

        public override bool Equals(object obj)
        {
            return obj is GeographicRectangle && Equals((GeographicRectangle)obj);
        }

        public override int GetHashCode()
        {
            // XOR ignores order, so edges holding the same values in other places hash alike;
            // Equals still tells them apart.
            return _top.GetHashCode() ^ _left.GetHashCode() ^ _bottom.GetHashCode() ^ _right.GetHashCode();
        }

        public static bool operator ==(GeographicRectangle left, GeographicRectangle right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(GeographicRectangle left, GeographicRectangle right)
        {
            return !left.Equals(right);
        }
    }
}
