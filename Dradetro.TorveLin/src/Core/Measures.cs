// The library's distance, speed, area and percentage value types. They were not shipped with the
// library; they are written from the way its own code uses them.
using System;
using System.Globalization;
using System.Xml;

namespace Dradetro.TorveLin
{
    /// <summary>
    /// Units a <see cref="Distance"/> can be expressed in.
    /// </summary>
    public enum DistanceUnit
    {
        Meters,
        Kilometers,
        Centimeters,
        Inches,
        Feet,
        StatuteMiles,
        NauticalMiles,
        /// <summary>
        /// A size on the screen; it converts as that many meters would.
        /// </summary>
        Pixels,
        /// <summary>
        /// Pixel is an alias with the same underlying value as Pixels, so both names parse to the
        /// same member and compare equal.
        /// </summary>
        Pixel = Pixels
    }

    /// <summary>
    /// A length with its unit.
    /// </summary>
    public struct Distance : IEquatable<Distance>, IComparable<Distance>, IFormattable
    {
        /// <summary>
        /// Both fields take part in equality, so 1 km and 1000 m are not equal under Equals or ==,
        /// even though CompareTo returns 0 for them.
        /// </summary>
        private readonly double _value;
        private readonly DistanceUnit _units;

        /// <summary>
        /// IsEmpty is true for a zero in any unit, so zero kilometers is empty too, though it is
        /// not equal to this value.
        /// </summary>
        public static readonly Distance Empty = new Distance(0, DistanceUnit.Meters);

        public Distance(double value, DistanceUnit units)
        {
            _value = value;
            _units = units;
        }

        /// <summary>
        /// Reads a distance written by <see cref="WriteXml"/>: a "value" and a "units" element.
        /// </summary>
        public Distance(XmlReader reader)
        {
            // If no "value" or "units" element is found, these defaults stand, giving zero meters.
            _value = 0;
            _units = DistanceUnit.Meters;
            // Skips any leading non-element nodes, such as a declaration or whitespace, so the
            // loop below starts on the first element.
            while (!reader.EOF && reader.NodeType != XmlNodeType.Element)
            {
                reader.Read();
            }
            // Reads at most two elements, in either order. It stops early at the first node that
            // is not an element, such as the parent's end tag.
            for (int i = 0; i < 2 && !reader.EOF && reader.NodeType == XmlNodeType.Element; i++)
            {
                switch (reader.LocalName)
                {
                    case "value":
                        _value = reader.ReadElementContentAsDouble();
                        break;
                    case "units":
                        // Enum.Parse ignores case here, so "kilometers" is accepted, but a name
                        // that is not a DistanceUnit member throws rather than falling back to
                        // meters.
                        _units = (DistanceUnit)Enum.Parse(typeof(DistanceUnit), reader.ReadElementContentAsString(), true);
                        break;
                    default:
                        // Forces the loop to end on an unknown element name and leaves the reader
                        // on that element, unread, for the caller.
                        i = 2;
                        break;
                }
                // The element-content read moves past the end tag, so whitespace between the two
                // elements may come next. Without this skip, the loop condition would fail and the
                // second element would be left unread.
                while (!reader.EOF && reader.NodeType == XmlNodeType.Whitespace)
                {
                    reader.Read();
                }
            }
        }

        public double Value
        {
            get { return _value; }
        }

        public DistanceUnit Units
        {
            get { return _units; }
        }

        public bool IsEmpty
        {
            // The comparison is exact, so a tiny value left over from arithmetic does not count as
            // empty.
            get { return _value == 0; }
        }

        public static Distance FromMeters(double meters)
        {
            return new Distance(meters, DistanceUnit.Meters);
        }

        public static Distance FromKilometers(double kilometers)
        {
            return new Distance(kilometers, DistanceUnit.Kilometers);
        }

        public static Distance FromFeet(double feet)
        {
            return new Distance(feet, DistanceUnit.Feet);
        }

        public static Distance FromStatuteMiles(double miles)
        {
            return new Distance(miles, DistanceUnit.StatuteMiles);
        }

        public static Distance FromNauticalMiles(double miles)
        {
            return new Distance(miles, DistanceUnit.NauticalMiles);
        }

        /// <summary>
        /// Meters in one of the given unit.
        /// </summary>
        private static double MetersPer(DistanceUnit unit)
        {
            // All conversions go through meters, using this factor. For example, 3 mi is 3 ×
            // 1609.344 = 4828.032 m.
            switch (unit)
            {
                case DistanceUnit.Meters:
                // A pixel converts as one meter, so converting to or from Pixels only relabels the
                // number.
                case DistanceUnit.Pixels:
                    return 1.0;
                case DistanceUnit.Kilometers:
                    return 1000.0;
                case DistanceUnit.Centimeters:
                    return 0.01;
                case DistanceUnit.Inches:
                    return 0.0254;
                case DistanceUnit.Feet:
                    return 0.3048;
                case DistanceUnit.StatuteMiles:
                    return 1609.344;
                case DistanceUnit.NauticalMiles:
                    return 1852.0;
                default:
                    // A value outside the enum gives NaN, so its conversions yield NaN instead of
                    // throwing.
                    return double.NaN;
            }
        }

        public Distance ToUnitType(DistanceUnit unit)
        {
            // The same unit returns this unchanged, which avoids any round-off from the multiply
            // and divide below.
            if (unit == _units)
            {
                return this;
            }
            // Multiplies into meters, then divides into the target unit. For example, 2 km to feet
            // is 2 × 1000 / 0.3048 ≈ 6561.68 ft.
            return new Distance(_value * MetersPer(_units) / MetersPer(unit), unit);
        }

        public Distance ToMeters()
        {
            return ToUnitType(DistanceUnit.Meters);
        }

        public Distance ToKilometers()
        {
            return ToUnitType(DistanceUnit.Kilometers);
        }

        public Distance ToFeet()
        {
            return ToUnitType(DistanceUnit.Feet);
        }

        public Distance ToInches()
        {
            return ToUnitType(DistanceUnit.Inches);
        }

        public Distance ToStatuteMiles()
        {
            return ToUnitType(DistanceUnit.StatuteMiles);
        }

        /// <summary>
        /// Expresses the distance in the units of the current region: metric regions get meters
        /// (kilometers from one kilometer on), others feet (statute miles from one mile on).
        /// </summary>
        public Distance ToLocalUnitType()
        {
            // Screen sizes have no regional unit, so they are returned as they are.
            if (_units == DistanceUnit.Pixels)
            {
                return this;
            }
            if (RegionInfo.CurrentRegion.IsMetric)
            {
                Distance meters = ToMeters();
                // Math.Abs makes a negative distance choose its unit by magnitude. For example,
                // 1500 m becomes 1.5 km, while 999 m stays in meters.
                return Math.Abs(meters.Value) >= 1000.0 ? meters.ToKilometers() : meters;
            }
            Distance miles = ToStatuteMiles();
            // The feet value is converted from the original distance rather than from the miles
            // value. For example, 0.5 mi gives 2640 ft.
            return Math.Abs(miles.Value) >= 1.0 ? miles : ToFeet();
        }

        public Distance Add(Distance value)
        {
            // The result keeps this value's unit, and the argument is converted into it first. For
            // example, 1 km + 500 m gives 1.5 km.
            return new Distance(_value + value.ToUnitType(_units).Value, _units);
        }

        public Distance Subtract(Distance value)
        {
            return new Distance(_value - value.ToUnitType(_units).Value, _units);
        }

        public Distance Multiply(double value)
        {
            return new Distance(_value * value, _units);
        }

        public Distance Divide(double value)
        {
            // Dividing by zero follows double rules and gives infinity or NaN, not an exception.
            return new Distance(_value / value, _units);
        }

        public bool IsLessThanOrEqualTo(Distance value)
        {
            // Goes through CompareTo, so distances in different units are compared by their length
            // in meters.
            return CompareTo(value) <= 0;
        }

        /// <summary>
        /// Formats with "v" standing for the value (as many "v" after a point as decimals) and
        /// "u" for the unit symbol, e.g. "v.v uuu" gives "12.5 km".
        /// </summary>
        public string ToString(string format)
        {
            // Without a 'v', the format is treated as a standard numeric format for the number,
            // followed by the unit symbol; null becomes "G".
            if (format == null || format.IndexOf('v') < 0)
            {
                return ToString(format ?? "G", CultureInfo.CurrentCulture);
            }
            int first = format.IndexOf('v');
            int last = format.LastIndexOf('v');
            // Everything from the first 'v' to the last is taken as the value placeholder,
            // including any other characters between them.
            string valuePart = format.Substring(first, last - first + 1);
            int point = valuePart.IndexOf('.');
            // The decimal count is the number of characters after the point inside the
            // placeholder. For example, "v.v" gives 1 and "vvv" gives 0.
            int decimals = point < 0 ? 0 : valuePart.Length - point - 1;
            // The "N" format adds the current culture's group separators. With 12.5 km and "v.v
            // uuu", this step gives "12.5 uuu".
            string result = format.Substring(0, first) + _value.ToString("N" + decimals, CultureInfo.CurrentCulture) + format.Substring(last + 1);
            // The search runs over the whole string, so any literal 'u' in the surrounding text
            // also widens the span that the symbol replaces. For the example above, "uuu" becomes
            // "km".
            int unitStart = result.IndexOf('u');
            if (unitStart >= 0)
            {
                int unitEnd = result.LastIndexOf('u');
                result = result.Substring(0, unitStart) + UnitSymbol(_units) + result.Substring(unitEnd + 1);
            }
            return result;
        }

        public void WriteXml(XmlWriter writer)
        {
            // G17 with the invariant culture writes the double so it reads back exactly, using a
            // '.' in every culture, as ReadElementContentAsDouble in the XML constructor expects.
            writer.WriteElementString("value", _value.ToString("G17", CultureInfo.InvariantCulture));
            // Writes the member name, which the XML constructor parses back. For the Pixels value,
            // either alias parses to the same member.
            writer.WriteElementString("units", _units.ToString());
        }

        public int CompareTo(Distance other)
        {
            if (other._units == _units)
            {
                // With matching units, the raw numbers are compared directly, with no conversion
                // round-off.
                return _value.CompareTo(other._value);
            }
            // With mixed units, both sides are converted to meters first. So 1 km and 1000 m
            // compare as 0 here, yet are unequal under Equals.
            return ToMeters().Value.CompareTo(other.ToMeters().Value);
        }

        public bool Equals(Distance other)
        {
            // Both number and unit must match exactly. double.Equals treats NaN as equal to NaN,
            // unlike ==.
            return _value.Equals(other._value) && _units == other._units;
        }

        public override bool Equals(object obj)
        {
            return obj is Distance && Equals((Distance)obj);
        }

        public override int GetHashCode()
        {
            // Uses the same two fields as Equals, so equal values always get equal hash codes.
            return _value.GetHashCode() ^ (int)_units;
        }

        public static bool operator ==(Distance left, Distance right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(Distance left, Distance right)
        {
            return !left.Equals(right);
        }

        public static bool operator <(Distance left, Distance right)
        {
            // The < and > operators use CompareTo, but == uses Equals. For 1 km and 1000 m, all of
            // <, > and == return false.
            return left.CompareTo(right) < 0;
        }

        public static bool operator >(Distance left, Distance right)
        {
            return left.CompareTo(right) > 0;
        }

        public static Distance operator +(Distance left, Distance right)
        {
            return left.Add(right);
        }

        public static Distance operator -(Distance left, Distance right)
        {
            return left.Subtract(right);
        }

        public override string ToString()
        {
            return ToString("G", CultureInfo.CurrentCulture);
        }

        public string ToString(string format, IFormatProvider formatProvider)
        {
            // The format applies only to the number; the unit symbol follows after a space.
            return _value.ToString(format, formatProvider) + " " + UnitSymbol(_units);
        }

        private static string UnitSymbol(DistanceUnit unit)
        {
            switch (unit)
            {
                case DistanceUnit.Meters:
                    return "m";
                case DistanceUnit.Kilometers:
                    return "km";
                case DistanceUnit.Centimeters:
                    return "cm";
                case DistanceUnit.Inches:
                    return "in";
                case DistanceUnit.Feet:
                    return "ft";
                case DistanceUnit.StatuteMiles:
                    return "mi";
                case DistanceUnit.NauticalMiles:
                    return "nm";
                default:
                    // Pixels falls here, and so does any value outside the enum.
                    return "px";
            }
        }
    }

    /// <summary>
    /// Units a <see cref="Speed"/> can be expressed in.
    /// </summary>
    public enum SpeedUnit
    {
        MetersPerSecond,
        KilometersPerHour,
        StatuteMilesPerHour,
        Knots
    }

    /// <summary>
    /// A rate of travel with its unit.
    /// </summary>
    public struct Speed : IEquatable<Speed>, IFormattable
    {
        private readonly double _value;
        private readonly SpeedUnit _units;

        public static readonly Speed Empty = new Speed(0, SpeedUnit.MetersPerSecond);

        public Speed(double value, SpeedUnit units)
        {
            _value = value;
            _units = units;
        }

        public double Value
        {
            get { return _value; }
        }

        public SpeedUnit Units
        {
            get { return _units; }
        }

        /// <summary>
        /// Gives meters per second in one of the given unit. For example, 36 km/h × 1000 / 3600 =
        /// 10 m/s.
        /// </summary>
        private static double MetersPerSecondPer(SpeedUnit unit)
        {
            switch (unit)
            {
                case SpeedUnit.KilometersPerHour:
                    return 1000.0 / 3600.0;
                case SpeedUnit.StatuteMilesPerHour:
                    return 1609.344 / 3600.0;
                case SpeedUnit.Knots:
                    return 1852.0 / 3600.0;
                default:
                    // Covers MetersPerSecond, and also any value outside the enum, as 1.
                    return 1.0;
            }
        }

        public Speed ToMetersPerSecond()
        {
            // Only conversion to meters per second is provided; the result always carries that
            // unit.
            return new Speed(_value * MetersPerSecondPer(_units), SpeedUnit.MetersPerSecond);
        }

        public bool Equals(Speed other)
        {
            return _value.Equals(other._value) && _units == other._units;
        }

        public override bool Equals(object obj)
        {
            return obj is Speed && Equals((Speed)obj);
        }

        public override int GetHashCode()
        {
            return _value.GetHashCode() ^ (int)_units;
        }

        public override string ToString()
        {
            return ToString("G", CultureInfo.CurrentCulture);
        }

        public string ToString(string format, IFormatProvider formatProvider)
        {
            // The unit is shown by its enum name, not a symbol, for example "10
            // KilometersPerHour".
            return _value.ToString(format, formatProvider) + " " + _units;
        }
    }

    /// <summary>
    /// Units an <see cref="Area"/> can be expressed in.
    /// </summary>
    public enum AreaUnit
    {
        SquareMeters,
        SquareKilometers,
        SquareFeet,
        SquareStatuteMiles
    }

    /// <summary>
    /// A surface with its unit.
    /// </summary>
    public struct Area : IEquatable<Area>, IFormattable
    {
        private readonly double _value;
        private readonly AreaUnit _units;

        public static readonly Area Empty = new Area(0, AreaUnit.SquareMeters);

        public Area(double value, AreaUnit units)
        {
            _value = value;
            _units = units;
        }

        public double Value
        {
            get { return _value; }
        }

        public AreaUnit Units
        {
            get { return _units; }
        }

        private static double SquareMetersPer(AreaUnit unit)
        {
            switch (unit)
            {
                case AreaUnit.SquareKilometers:
                    return 1000000.0;
                case AreaUnit.SquareFeet:
                    // Area factors are the squares of the linear factors used by Distance.
                    return 0.3048 * 0.3048;
                case AreaUnit.SquareStatuteMiles:
                    return 1609.344 * 1609.344;
                default:
                    return 1.0;
            }
        }

        public Area Subtract(Area value)
        {
            // The result keeps this value's unit, and the argument is converted into it first.
            return new Area(_value - value.ToUnitType(_units).Value, _units);
        }

        public Area ToUnitType(AreaUnit unit)
        {
            // There is no same-unit shortcut, so even a matching unit goes through the multiply
            // and the divide.
            return new Area(_value * SquareMetersPer(_units) / SquareMetersPer(unit), unit);
        }

        /// <summary>
        /// Expresses the area in the units of the current region: metric regions get square
        /// meters (square kilometers from one on), others square feet (square miles from one on).
        /// </summary>
        public Area ToLocalUnitType()
        {
            if (RegionInfo.CurrentRegion.IsMetric)
            {
                Area squareKilometers = ToUnitType(AreaUnit.SquareKilometers);
                // For example, 2,500,000 m² gives 2.5 km², while 0.5 km² falls back to 500,000 m².
                return Math.Abs(squareKilometers.Value) >= 1.0 ? squareKilometers : ToUnitType(AreaUnit.SquareMeters);
            }
            Area squareMiles = ToUnitType(AreaUnit.SquareStatuteMiles);
            // For example, 0.5 square miles is below one, so it becomes 13,939,200 ft² (a square
            // mile is 27,878,400 ft²).
            return Math.Abs(squareMiles.Value) >= 1.0 ? squareMiles : ToUnitType(AreaUnit.SquareFeet);
        }

        public bool Equals(Area other)
        {
            return _value.Equals(other._value) && _units == other._units;
        }

        public override bool Equals(object obj)
        {
            return obj is Area && Equals((Area)obj);
        }

        public override int GetHashCode()
        {
            return _value.GetHashCode() ^ (int)_units;
        }

        public override string ToString()
        {
            return ToString("G", CultureInfo.CurrentCulture);
        }

        public string ToString(string format, IFormatProvider formatProvider)
        {
            // Like Speed, this shows the enum name rather than a symbol.
            return _value.ToString(format, formatProvider) + " " + _units;
        }
    }

    /// <summary>
    /// A fraction, where 1 is one hundred percent.
    /// </summary>
    public struct Percent : IEquatable<Percent>, IFormattable
    {
        /// <summary>
        /// Stored as a float, so values keep only about seven significant digits.
        /// </summary>
        private readonly float _value;

        public static readonly Percent Zero = new Percent(0f);
        public static readonly Percent TwentyPercent = new Percent(0.2f);
        public static readonly Percent FiftyPercent = new Percent(0.5f);
        public static readonly Percent SixtyPercent = new Percent(0.6f);
        public static readonly Percent SeventyPercent = new Percent(0.7f);
        public static readonly Percent OneHundredPercent = new Percent(1f);

        public Percent(float value)
        {
            _value = value;
        }

        public Percent(double value)
        {
            // Narrows the double to float, so precision beyond float's range of digits is lost.
            _value = (float)value;
        }

        public bool IsEmpty
        {
            get { return _value == 0f; }
        }

        public float Value
        {
            get { return _value; }
        }

        public Percent Multiply(float value)
        {
            // Scales the fraction. For example, 50% × 0.5 gives 0.25, which is 25%.
            return new Percent(_value * value);
        }

        public bool Equals(Percent other)
        {
            // An exact float comparison, so 0.2f and the float conversion of the double 0.2 are
            // equal, since both narrow to the same float.
            return _value.Equals(other._value);
        }

        public override bool Equals(object obj)
        {
            return obj is Percent && Equals((Percent)obj);
        }

        public override int GetHashCode()
        {
            return _value.GetHashCode();
        }

        public static bool operator ==(Percent left, Percent right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(Percent left, Percent right)
        {
            return !left.Equals(right);
        }

        public override string ToString()
        {
            // "P0" multiplies by 100 and rounds to whole percents, so 0.2 shows as 20 with the
            // culture's percent sign.
            return ToString("P0", CultureInfo.CurrentCulture);
        }

        public string ToString(string format, IFormatProvider formatProvider)
        {
            // The format is applied to the raw fraction, so "G" shows 0.2 rather than 20; the
            // caller must pass a percent format to get a percentage.
            return _value.ToString(format, formatProvider);
        }
    }
}
