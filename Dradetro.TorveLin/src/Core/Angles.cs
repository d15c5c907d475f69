/*
 * Wraps plain doubles as small immutable angle structs for radians, general angles, latitudes,
 * longitudes and compass bearings; each holds one double, and every arithmetic call returns a new
 * instance. Conversion between degrees, radians and gradians is written out inline, while all XML
 * reading and writing and the string constructors go through the static AngleConversions helpers.
 * This gives every struct the same XML shape, a "decimalDegrees" element, and the same parsing
 * rule. Equality, hashing and comparison use the stored double exactly, with no tolerance. No
 * constructor clamps or wraps its input; only Normalize on Angle and Azimuth brings a value into
 * range.
 */
using System;
using System.Globalization;
using System.Xml;

namespace Dradetro.TorveLin
{
    /// <summary>
    /// An angle measured in radians.
    /// </summary>
    public struct Radian
    {
        private readonly double _value;

        public Radian(double value)
        {
            _value = value;
        }

        public double Value
        {
            get { return _value; }
        }

        /// <summary>
        /// Worked example: 180 degrees gives 180 · π / 180 = π ≈ 3.14159.
        /// </summary>
        public static Radian FromDegrees(double decimalDegrees)
        {
            return new Radian(decimalDegrees * Math.PI / 180.0);
        }

        public double ToDegrees()
        {
            return _value * 180.0 / Math.PI;
        }

        /// <summary>
        /// Formats with the current culture, so the text may use a comma as decimal separator, and
        /// unlike Angle no degree sign is added.
        /// </summary>
        public override string ToString()
        {
            return _value.ToString(CultureInfo.CurrentCulture);
        }
    }

    /// <summary>
    /// Conversions between degrees and radians on plain numbers.
    /// </summary>
    public static class AngleConversions
    {
        /// <summary>
        /// Extension on double; 3.14159… ToDegrees gives about 180.
        /// </summary>
        public static double ToDegrees(this double radians)
        {
            return radians * 180.0 / Math.PI;
        }

        /// <summary>
        /// Extension on double; 90.0.ToRadians() gives π / 2.
        /// </summary>
        public static double ToRadians(this double decimalDegrees)
        {
            return decimalDegrees * Math.PI / 180.0;
        }

        /// <summary>
        /// Reads an angle written as decimal degrees; an element holding a
        /// "decimalDegrees" child or plain text content are both accepted.
        /// </summary>
        internal static double ReadDecimalDegrees(XmlReader reader)
        {
            // Skips nodes that are neither elements nor text, such as whitespace, comments or
            // declarations, so the reader may be handed in positioned before the value; the loop
            // also stops at end of input.
            while (!reader.EOF && reader.NodeType != XmlNodeType.Element && reader.NodeType != XmlNodeType.Text)
            {
                reader.Read();
            }
            // The reader already sits on an element's text content: it is parsed with the
            // invariant culture and the reader moves past it so the caller continues after the
            // value.
            if (reader.NodeType == XmlNodeType.Text)
            {
                double value = double.Parse(reader.Value, CultureInfo.InvariantCulture);
                reader.Read();
                return value;
            }
            if (reader.LocalName == "decimalDegrees")
            {
                // Reads the content as an XML double and moves the reader past the element's end
                // tag, matching the element WriteDecimalDegrees writes.
                return reader.ReadElementContentAsDouble();
            }
            // An empty element such as <latitude/> has no content; the reader steps past it and
            // the value is 0, which the structs also report as IsEmpty.
            if (reader.IsEmptyElement)
            {
                reader.Read();
                return 0;
            }
            // Any other element has its text parsed with the invariant culture, e.g.
            // <lat>51.5</lat> gives 51.5; text that is not a number makes double.Parse throw
            // FormatException.
            string text = reader.ReadElementContentAsString();
            return double.Parse(text, CultureInfo.InvariantCulture);
        }

        internal static void WriteDecimalDegrees(XmlWriter writer, double decimalDegrees)
        {
            // "G17" writes enough digits that reading the text back yields the same double, and
            // the invariant culture keeps "." as the separator, which the invariant parsing in
            // ReadDecimalDegrees expects.
            writer.WriteElementString("decimalDegrees", decimalDegrees.ToString("G17", CultureInfo.InvariantCulture));
        }

        internal static double Parse(string value)
        {
            double result;
            // Tries the current culture first, then the invariant one. Under a culture with comma
            // decimals, "12,5" parses on the first try as 12.5, while "12.5" fails there (Float
            // allows no group separators) and falls back to the invariant parse, also giving 12.5.
            if (double.TryParse(value, NumberStyles.Float, CultureInfo.CurrentCulture, out result))
            {
                return result;
            }
            // If neither culture accepts the text, double.Parse throws FormatException; a null
            // string throws ArgumentNullException.
            return double.Parse(value, NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Unpacks a sexagesimal value written as DDD.MMSSsss.
        /// </summary>
        internal static double FromSexagesimal(double value)
        {
            // The sign is taken off first so Floor works on the magnitude; -12.3045 is handled as
            // 12.3045 and negated at the end.
            double sign = value < 0 ? -1 : 1;
            value = Math.Abs(value);
            double degrees = Math.Floor(value);
            // Worked example for 12.3045: degrees = 12, rest = 30.45, minutes = 30, seconds = 0.45
            // · 100 = 45, result 12 + 30/60 + 45/3600 = 12.5125.
            double rest = (value - degrees) * 100.0;
            // The 1e-9 keeps Floor from dropping a whole minute when binary rounding leaves rest a
            // hair below an integer; seconds then come out as a tiny negative number instead of
            // nearly 100.
            double minutes = Math.Floor(rest + 1e-9);
            double seconds = (rest - minutes) * 100.0;
            return sign * (degrees + minutes / 60.0 + seconds / 3600.0);
        }
    }

    /// <summary>
    /// A general angle in decimal degrees.
    /// </summary>
    public struct Angle : IEquatable<Angle>, IFormattable
    {
        private readonly double _decimalDegrees;

        /// <summary>
        /// Empty is the same value as a real 0° angle, so IsEmpty cannot tell an unset angle from
        /// one of exactly zero.
        /// </summary>
        public static readonly Angle Empty = new Angle(0.0);

        public Angle(double decimalDegrees)
        {
            _decimalDegrees = decimalDegrees;
        }

        /// <summary>
        /// Parses with the current culture and falls back to the invariant one; unparseable text
        /// throws.
        /// </summary>
        public Angle(string value)
        {
            _decimalDegrees = AngleConversions.Parse(value);
        }

        /// <summary>
        /// Consumes the nodes holding the value, leaving the reader after them.
        /// </summary>
        public Angle(XmlReader reader)
        {
            _decimalDegrees = AngleConversions.ReadDecimalDegrees(reader);
        }

        public double DecimalDegrees
        {
            get { return _decimalDegrees; }
        }

        public bool IsEmpty
        {
            // Exact comparison; -0.0 also counts as empty, since it equals 0.0.
            get { return _decimalDegrees == 0.0; }
        }

        public static Angle FromRadians(double radians)
        {
            return new Angle(radians * 180.0 / Math.PI);
        }

        public static Angle FromRadians(Radian radians)
        {
            return FromRadians(radians.Value);
        }

        /// <summary>
        /// Example: 12.3045 (12° 30' 45") gives an angle of 12.5125°.
        /// </summary>
        public static Angle FromSexagesimal(double value)
        {
            return new Angle(AngleConversions.FromSexagesimal(value));
        }

        public Radian ToRadians()
        {
            return Radian.FromDegrees(_decimalDegrees);
        }

        /// <summary>
        /// Brings the angle into 0 up to (not including) 360 degrees.
        /// </summary>
        public Angle Normalize()
        {
            // The C# % operator keeps the dividend's sign: 725 gives 5, while -90 gives -90, which
            // the next step turns into 270. An infinite value gives NaN.
            double value = _decimalDegrees % 360.0;
            if (value < 0)
            {
                value += 360.0;
            }
            return new Angle(value);
        }

        /// <summary>
        /// Adds without normalizing: 350° plus 20 gives 370°.
        /// </summary>
        public Angle Add(double decimalDegrees)
        {
            return new Angle(_decimalDegrees + decimalDegrees);
        }

        public Angle Multiply(double value)
        {
            return new Angle(_decimalDegrees * value);
        }

        public void WriteXml(XmlWriter writer)
        {
            AngleConversions.WriteDecimalDegrees(writer, _decimalDegrees);
        }

        public bool Equals(Angle other)
        {
            // double.Equals treats NaN as equal to NaN, unlike the double == operator, so the ==
            // operator below, which calls Equals, also reports two NaN angles as equal, and this
            // stays consistent with GetHashCode.
            return _decimalDegrees.Equals(other._decimalDegrees);
        }

        public override bool Equals(object obj)
        {
            return obj is Angle && Equals((Angle)obj);
        }

        public override int GetHashCode()
        {
            return _decimalDegrees.GetHashCode();
        }

        public static bool operator ==(Angle left, Angle right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(Angle left, Angle right)
        {
            return !left.Equals(right);
        }

        public override string ToString()
        {
            return ToString("G", CultureInfo.CurrentCulture);
        }

        public string ToString(string format, IFormatProvider formatProvider)
        {
            // Appends a degree sign: with the invariant culture, 12.5 becomes "12.5°".
            return _decimalDegrees.ToString(format, formatProvider) + "°";
        }
    }

    /// <summary>
    /// A line of latitude in decimal degrees, positive to the north.
    /// </summary>
    public struct Latitude : IEquatable<Latitude>, IComparable<Latitude>, IFormattable
    {
        private readonly double _decimalDegrees;

        /// <summary>
        /// Empty and Equator hold the same value, as do Minimum and SouthPole, and Maximum and
        /// NorthPole. Nothing keeps a latitude within ±90, so larger values are stored as given.
        /// </summary>
        public static readonly Latitude Empty = new Latitude(0.0);
        public static readonly Latitude Equator = new Latitude(0.0);
        public static readonly Latitude NorthPole = new Latitude(90.0);
        public static readonly Latitude SouthPole = new Latitude(-90.0);
        public static readonly Latitude Minimum = new Latitude(-90.0);
        public static readonly Latitude Maximum = new Latitude(90.0);

        public Latitude(double decimalDegrees)
        {
            _decimalDegrees = decimalDegrees;
        }

        public Latitude(string value)
        {
            _decimalDegrees = AngleConversions.Parse(value);
        }

        public Latitude(XmlReader reader)
        {
            _decimalDegrees = AngleConversions.ReadDecimalDegrees(reader);
        }

        public double DecimalDegrees
        {
            get { return _decimalDegrees; }
        }

        public bool IsEmpty
        {
            get { return _decimalDegrees == 0.0; }
        }

        public static Latitude FromRadians(double radians)
        {
            return new Latitude(radians * 180.0 / Math.PI);
        }

        public static Latitude FromRadians(Radian radians)
        {
            return FromRadians(radians.Value);
        }

        public static Latitude FromGradians(double gradians)
        {
            // 100 gradians are 90 degrees, hence the factor 0.9: 100 gives 90.
            return new Latitude(gradians * 0.9);
        }

        public Radian ToRadians()
        {
            return Radian.FromDegrees(_decimalDegrees);
        }

        public double ToGradians()
        {
            // The inverse of FromGradians: 45° gives 50 gradians.
            return _decimalDegrees / 0.9;
        }

        public Latitude Add(double decimalDegrees)
        {
            return new Latitude(_decimalDegrees + decimalDegrees);
        }

        public Latitude Add(Latitude value)
        {
            return new Latitude(_decimalDegrees + value._decimalDegrees);
        }

        public Latitude Subtract(double decimalDegrees)
        {
            return new Latitude(_decimalDegrees - decimalDegrees);
        }

        public Latitude Multiply(double value)
        {
            return new Latitude(_decimalDegrees * value);
        }

        public Latitude Round(int decimals)
        {
            // Math.Round rounds midpoints to even by default: 1.125 rounded to 2 decimals gives
            // 1.12. A decimals value outside 0–15 throws ArgumentOutOfRangeException.
            return new Latitude(Math.Round(_decimalDegrees, decimals));
        }

        /// <summary>
        /// Lets a plain double be used wherever a Latitude is expected, e.g. Latitude lat = 51.5;.
        /// </summary>
        public static implicit operator Latitude(double decimalDegrees)
        {
            return new Latitude(decimalDegrees);
        }

        public bool IsGreaterThan(Latitude value)
        {
            return _decimalDegrees > value._decimalDegrees;
        }

        public bool IsLessThan(Latitude value)
        {
            return _decimalDegrees < value._decimalDegrees;
        }

        public bool IsNorthOf(Latitude value)
        {
            // The same comparison as IsGreaterThan, because north is positive.
            return _decimalDegrees > value._decimalDegrees;
        }

        public bool IsSouthOf(Latitude value)
        {
            return _decimalDegrees < value._decimalDegrees;
        }

        public void WriteXml(XmlWriter writer)
        {
            AngleConversions.WriteDecimalDegrees(writer, _decimalDegrees);
        }

        public int CompareTo(Latitude other)
        {
            // double.CompareTo sorts NaN below every other value, while the < and > operators
            // below return false whenever NaN is involved.
            return _decimalDegrees.CompareTo(other._decimalDegrees);
        }

        public bool Equals(Latitude other)
        {
            return _decimalDegrees.Equals(other._decimalDegrees);
        }

        public override bool Equals(object obj)
        {
            return obj is Latitude && Equals((Latitude)obj);
        }

        public override int GetHashCode()
        {
            return _decimalDegrees.GetHashCode();
        }

        public static bool operator ==(Latitude left, Latitude right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(Latitude left, Latitude right)
        {
            return !left.Equals(right);
        }

        public static bool operator <(Latitude left, Latitude right)
        {
            return left._decimalDegrees < right._decimalDegrees;
        }

        public static bool operator >(Latitude left, Latitude right)
        {
            return left._decimalDegrees > right._decimalDegrees;
        }

        public override string ToString()
        {
            return ToString("G", CultureInfo.CurrentCulture);
        }

        public string ToString(string format, IFormatProvider formatProvider)
        {
            // Unlike Angle and Azimuth, no degree sign is appended.
            return _decimalDegrees.ToString(format, formatProvider);
        }
    }

    /// <summary>
    /// A line of longitude in decimal degrees, positive to the east.
    /// </summary>
    public struct Longitude : IEquatable<Longitude>, IComparable<Longitude>, IFormattable
    {
        private readonly double _decimalDegrees;

        /// <summary>
        /// Minimum and Maximum are plain values; no constructor wraps a longitude into ±180.
        /// </summary>
        public static readonly Longitude Empty = new Longitude(0.0);
        public static readonly Longitude Minimum = new Longitude(-180.0);
        public static readonly Longitude Maximum = new Longitude(180.0);

        public Longitude(double decimalDegrees)
        {
            _decimalDegrees = decimalDegrees;
        }

        public Longitude(string value)
        {
            _decimalDegrees = AngleConversions.Parse(value);
        }

        public Longitude(XmlReader reader)
        {
            _decimalDegrees = AngleConversions.ReadDecimalDegrees(reader);
        }

        public double DecimalDegrees
        {
            get { return _decimalDegrees; }
        }

        public bool IsEmpty
        {
            get { return _decimalDegrees == 0.0; }
        }

        public static Longitude FromRadians(double radians)
        {
            return new Longitude(radians * 180.0 / Math.PI);
        }

        public static Longitude FromRadians(Radian radians)
        {
            return FromRadians(radians.Value);
        }

        public static Longitude FromGradians(double gradians)
        {
            // Same factor as Latitude: 200 gradians give 180°.
            return new Longitude(gradians * 0.9);
        }

        public Radian ToRadians()
        {
            return Radian.FromDegrees(_decimalDegrees);
        }

        public double ToGradians()
        {
            return _decimalDegrees / 0.9;
        }

        public Longitude Add(double decimalDegrees)
        {
            return new Longitude(_decimalDegrees + decimalDegrees);
        }

        public Longitude Add(Longitude value)
        {
            return new Longitude(_decimalDegrees + value._decimalDegrees);
        }

        public Longitude Subtract(double decimalDegrees)
        {
            return new Longitude(_decimalDegrees - decimalDegrees);
        }

        public Longitude Multiply(double value)
        {
            return new Longitude(_decimalDegrees * value);
        }

        public Longitude Round(int decimals)
        {
            return new Longitude(Math.Round(_decimalDegrees, decimals));
        }

        public static implicit operator Longitude(double decimalDegrees)
        {
            return new Longitude(decimalDegrees);
        }

        public bool IsGreaterThan(Longitude value)
        {
            return _decimalDegrees > value._decimalDegrees;
        }

        public bool IsLessThan(Longitude value)
        {
            return _decimalDegrees < value._decimalDegrees;
        }

        public bool IsEastOf(Longitude value)
        {
            return _decimalDegrees > value._decimalDegrees;
        }

        public bool IsWestOf(Longitude value)
        {
            return _decimalDegrees < value._decimalDegrees;
        }

        public void WriteXml(XmlWriter writer)
        {
            AngleConversions.WriteDecimalDegrees(writer, _decimalDegrees);
        }

        public int CompareTo(Longitude other)
        {
            return _decimalDegrees.CompareTo(other._decimalDegrees);
        }

        public bool Equals(Longitude other)
        {
            return _decimalDegrees.Equals(other._decimalDegrees);
        }

        public override bool Equals(object obj)
        {
            return obj is Longitude && Equals((Longitude)obj);
        }

        public override int GetHashCode()
        {
            return _decimalDegrees.GetHashCode();
        }

        public static bool operator ==(Longitude left, Longitude right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(Longitude left, Longitude right)
        {
            return !left.Equals(right);
        }

        public static bool operator <(Longitude left, Longitude right)
        {
            return left._decimalDegrees < right._decimalDegrees;
        }

        public static bool operator >(Longitude left, Longitude right)
        {
            return left._decimalDegrees > right._decimalDegrees;
        }

        public override string ToString()
        {
            return ToString("G", CultureInfo.CurrentCulture);
        }

        public string ToString(string format, IFormatProvider formatProvider)
        {
            // Plain number without a degree sign, as with Latitude.
            return _decimalDegrees.ToString(format, formatProvider);
        }
    }

    /// <summary>
    /// A compass bearing in decimal degrees, clockwise from north.
    /// </summary>
    public struct Azimuth : IEquatable<Azimuth>, IFormattable
    {
        private readonly double _decimalDegrees;

        /// <summary>
        /// Empty and North share the value 0; the others step clockwise in 90° steps.
        /// </summary>
        public static readonly Azimuth Empty = new Azimuth(0.0);
        public static readonly Azimuth North = new Azimuth(0.0);
        public static readonly Azimuth East = new Azimuth(90.0);
        public static readonly Azimuth South = new Azimuth(180.0);
        public static readonly Azimuth West = new Azimuth(270.0);

        public Azimuth(double decimalDegrees)
        {
            _decimalDegrees = decimalDegrees;
        }

        /// <summary>
        /// The only parsing constructor; Azimuth has no string constructor.
        /// </summary>
        public Azimuth(XmlReader reader)
        {
            _decimalDegrees = AngleConversions.ReadDecimalDegrees(reader);
        }

        public double DecimalDegrees
        {
            get { return _decimalDegrees; }
        }

        public static Azimuth FromRadians(double radians)
        {
            return new Azimuth(radians * 180.0 / Math.PI);
        }

        public Radian ToRadians()
        {
            return Radian.FromDegrees(_decimalDegrees);
        }

        /// <summary>
        /// Brings the bearing into 0 up to (not including) 360 degrees.
        /// </summary>
        public Azimuth Normalize()
        {
            // Same wrap as Angle.Normalize: -90 gives 270, and 450 gives 90.
            double value = _decimalDegrees % 360.0;
            if (value < 0)
            {
                value += 360.0;
            }
            return new Azimuth(value);
        }

        public Azimuth Add(double decimalDegrees)
        {
            return new Azimuth(_decimalDegrees + decimalDegrees);
        }

        public Azimuth Mirror()
        {
            // Adds 180 and normalizes: 90 gives 270, and 270 gives 450, which wraps to 90.
            return new Azimuth(_decimalDegrees + 180.0).Normalize();
        }

        public void WriteXml(XmlWriter writer)
        {
            AngleConversions.WriteDecimalDegrees(writer, _decimalDegrees);
        }

        public bool Equals(Azimuth other)
        {
            return _decimalDegrees.Equals(other._decimalDegrees);
        }

        public override bool Equals(object obj)
        {
            return obj is Azimuth && Equals((Azimuth)obj);
        }

        public override int GetHashCode()
        {
            return _decimalDegrees.GetHashCode();
        }

        public static bool operator ==(Azimuth left, Azimuth right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(Azimuth left, Azimuth right)
        {
            return !left.Equals(right);
        }

        public override string ToString()
        {
            return ToString("G", CultureInfo.CurrentCulture);
        }

        public string ToString(string format, IFormatProvider formatProvider)
        {
            // Appends a degree sign like Angle, using whichever culture the caller passes.
            return _decimalDegrees.ToString(format, formatProvider) + "°";
        }
    }
}
