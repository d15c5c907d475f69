using System;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Globalization;

namespace Dradetro.TorveLin
{
    /// <summary>
    /// Represents a location relative to an origin <see cref="ProjectedCoordinate.Origin"/> on a two-dimensional Cartesian coordinate plane.
    /// </summary>
    /// <remarks>
    /// A projected coordinate is a distance-based location, usually where the northing 
    /// refers to the distance north of the origin and easting refers 
    /// to the distance east of the origin.
    /// </remarks>
    public struct ProjectedCoordinate : IFormattable, IEquatable<ProjectedCoordinate>, IXmlSerializable
    {
        #region ProjectedCoordinate Constants

        /// <summary>
        /// Represents an invalid <see cref="ProjectedCoordinate"/>.
        /// </summary>
        public static readonly ProjectedCoordinate Invalid = new ProjectedCoordinate(Double.NaN, Double.NaN, DistanceUnit.Meters);

        /// <summary>
        /// Represents an empty <see cref="ProjectedCoordinate"/> with zero northing and easting.
        /// </summary>
        public static readonly ProjectedCoordinate Empty = new ProjectedCoordinate(0, 0, DistanceUnit.Meters);

        /// <summary>
        /// Represents the origin <see cref="ProjectedCoordinate"/> with zero northing and easting.
        /// </summary>
        public static readonly ProjectedCoordinate Origin = new ProjectedCoordinate(0, 0, DistanceUnit.Meters);

        #endregion

        #region Private ProjectedCoordinate Fields

        PointD _coordinateValue;
        DistanceUnit _linearUnit;
        
        #endregion

        #region ProjectedCoordinate Constructors

        /// <summary>
        /// Constructs a new instance of the <see cref="ProjectedCoordinate"/> class.
        /// </summary>
        /// <param name="easting">Easting distance from origin.</param>
        /// <param name="northing">Northing distance from origin.</param>
        /// <remarks>Distances with different sizes between coordinates will be dominated to METERS.</remarks>
        public ProjectedCoordinate(Distance easting, Distance northing)
            : this(((easting.Units == northing.Units) ? easting.Value : easting.ToMeters().Value), 
                   ((northing.Units == easting.Units) ? northing.Value : northing.ToMeters().Value), 
                   ((easting.Units == northing.Units) ? easting.Units : DistanceUnit.Meters))
        {
        }

        /// <summary>
        /// Constructs a new instance of the <see cref="ProjectedCoordinate"/> class.
        /// </summary>
        /// <param name="easting">Easting distance from origin.</param>
        /// <param name="northing">Northing distance from origin.</param>
        /// <param name="unit">Distance linear unit of easting and northing.</param>
        /// <remarks>Distances with different sizes between coordinates will be dominated to the specified unit.</remarks>
        public ProjectedCoordinate(Distance easting, Distance northing, DistanceUnit unit)
            : this(((easting.Units == unit) ? easting.Value : easting.ToUnitType(unit).Value), 
                   ((northing.Units == unit) ? northing.Value : northing.ToUnitType(unit).Value), 
                   unit)
        {
        }

        /// <summary>
        /// Constructs a new instance of the <see cref="ProjectedCoordinate"/> class.
        /// </summary>
        /// <param name="xy">A <see cref="PointD"/> containing values for easting and northing.</param>
        public ProjectedCoordinate(PointD xy)
            : this(xy.X, xy.Y, DistanceUnit.Meters)
        {
        }

        /// <summary>
        /// Constructs a new instance of the <see cref="ProjectedCoordinate"/> class.
        /// </summary>
        /// <param name="xy">A <see cref="PointD"/> containing values for easting and northing.</param>
        /// <param name="unit">Distance linear unit of easting and northing.</param>
        public ProjectedCoordinate(PointD xy, DistanceUnit unit)
        {
            // The X and Y values are taken as already being in the given unit; nothing is
            // converted.
            this._coordinateValue = xy;
            this._linearUnit = unit; 
        }

        /// <summary>
        /// Constructs a new instance of the <see cref="ProjectedCoordinate"/> class.
        /// </summary>
        /// <param name="easting">Easting distance from origin stored as meters.</param>
        /// <param name="northing">Northing distance from origin stored as meters.</param>
        public ProjectedCoordinate(double easting, double northing)
            : this(easting, northing, DistanceUnit.Meters)
        {
        }

        /// <summary>
        /// Constructs a new instance of the <see cref="ProjectedCoordinate"/> class.
        /// </summary>
        /// <param name="easting">Easting distance from origin.</param>
        /// <param name="northing">Northing distance from origin.</param>
        /// <param name="unit">Distance unit of easting and northing.</param>
        public ProjectedCoordinate(double easting, double northing, DistanceUnit unit)
        {
            this._coordinateValue = new PointD(easting, northing);
            this._linearUnit = unit;
        }


        /// <summary>
        /// Constructs a new instance of the <see cref="ProjectedCoordinate"/> class.
        /// </summary>
        /// <param name="reader">XmlReader positioned at a ProjectedCoordinate element.</param>
        public ProjectedCoordinate(XmlReader reader)
        {
            // A struct constructor must assign a field before calling an instance method on it, so
            // the zero point comes first and ReadXml then fills it.
            _coordinateValue = new PointD(0d, 0d);
            _coordinateValue.ReadXml(reader);
            // The parse ignores case and throws if the LinearUnit attribute is missing or is not a
            // DistanceUnit name or number. It reads the name that WriteXml writes.
            _linearUnit = (DistanceUnit)Enum.Parse(typeof(DistanceUnit), reader.GetAttribute("LinearUnit"), true);
        }

        #endregion

        #region ProjectedCoordinate Public Properties

        /// <summary>
        /// Gets or sets the unit of distance for the <see cref="Easting"/> and <see cref="Northing"/> values
        /// </summary>
        public DistanceUnit LinearUnit
        {
            // Changing the unit relabels the stored numbers without converting them, so 1500 m
            // becomes 1500 km.
            get { return _linearUnit; }
            set { _linearUnit = value; }
        }

        /// <summary>
        /// Gets or sets the easting distance from the origin.
        /// </summary>
        public Distance Easting
        {
            get { return new Distance(_coordinateValue.X, _linearUnit); }
            // The incoming distance is converted to this coordinate's current unit before storing;
            // setting 2 km on a meter coordinate stores 2000.
            set { _coordinateValue.X = value.ToUnitType(_linearUnit).Value; }
        }

        /// <summary>
        /// Gets or sets the northing distance from the origin.
        /// </summary>
        public Distance Northing
        {
            get { return new Distance(_coordinateValue.Y, _linearUnit); }
            // The value is converted to the current unit like Easting, so the two values always
            // share LinearUnit.
            set { _coordinateValue.Y = value.ToUnitType(_linearUnit).Value; }
        }

        /// <summary>
        /// Gets or sets the easting distance of the current <see cref="ProjectedCoordinate"/> as a value in its <see cref="LinearUnit"/>.
        /// </summary>
        public double EastingValue
        {
            get { return _coordinateValue.X; }
            // The raw number is stored as is and is read in the current LinearUnit, with no
            // conversion.
            set { _coordinateValue.X = value; }
        }

        /// <summary>
        /// Gets or sets the northing distance of the current <see cref="ProjectedCoordinate"/> as a value in its <see cref="LinearUnit"/>.
        /// </summary>
        public double NorthingValue
        {
            get { return _coordinateValue.Y; }
            set { _coordinateValue.Y = value; }
        }

        /// <summary>
        /// Gets or sets the northing and easting distance of the current <see cref="ProjectedCoordinate"/> as a <see cref="PointD"/>.
        /// </summary>
        public PointD CoordinateValue
        {
            get { return _coordinateValue; }
            set { _coordinateValue = value; }
        }

        /// <summary>
        /// Gets a value indicating whether the current <see cref="ProjectedCoordinate"/> is empty.
        /// </summary>
        public bool IsEmpty { get { return this == ProjectedCoordinate.Empty; } }

        /// <summary>
        /// Gets a value indicating whether the current <see cref="ProjectedCoordinate"/> is invalid.
        /// </summary>
        public bool IsInvalid { get { return _coordinateValue.IsInvalid; } }

        #endregion

        #region ProjectedCoordinate Overloaded Methods

        /// <summary>
        /// Returns the hash code for this <see cref="ProjectedCoordinate"/> object.
        /// </summary>
        public override int GetHashCode()
        {
            // Equals compares these same two fields, so equal coordinates always give equal hash
            // codes.
            return _coordinateValue.GetHashCode() ^ _linearUnit.GetHashCode();
        }

        /// <summary>
        /// Returns a value indicating whether two instances of <see cref="ProjectedCoordinate"/> are equal.
        /// </summary>
        /// <param name="obj">An object to compare with this <see cref="ProjectedCoordinate"/></param>
        public override bool Equals(object obj)
        {
            // A null or a value of any other type returns false.
            return obj is ProjectedCoordinate && Equals((ProjectedCoordinate)obj);
        }

        /// <summary>
        /// Converts the value of the current ProjectedCoordinate object to its equivalent string representation.
        /// </summary>
        public override string ToString()
        {
            // The output depends on the current culture's number format and list separator.
            return this.ToString("G", CultureInfo.CurrentCulture);
        }

        #endregion

        #region ProjectedCoordinate Operator Overloads

        /// <summary>
        /// Adds two <see cref="ProjectedCoordinate"/> structures and gets their sum as a <see cref="ProjectedCoordinate"/>.
        /// </summary>
        /// <returns>A value representing the addition.</returns>
        public static ProjectedCoordinate operator +(ProjectedCoordinate left, ProjectedCoordinate right)
        {
            return left.Add(right);
        }

        /// <summary>
        /// Subtracts one <see cref="ProjectedCoordinate"/> structure from another and gets the difference as a <see cref="ProjectedCoordinate"/>.
        /// </summary>
        /// <returns>A value representing the substraction.</returns>
        public static ProjectedCoordinate operator -(ProjectedCoordinate left, ProjectedCoordinate right)
        {
            return left.Subtract(right);
        }

        /// <summary>
        /// Compares two <see cref="ProjectedCoordinate"/> values for equality.
        /// </summary>
        public static bool operator ==(ProjectedCoordinate left, ProjectedCoordinate right)
        {
            // This goes through Equals, so coordinates in different units are never equal here.
            return left.Equals(right);
        }

        /// <summary>
        /// Compares two <see cref="ProjectedCoordinate"/> values for inequality.
        /// </summary>
        public static bool operator !=(ProjectedCoordinate left, ProjectedCoordinate right)
        {
            return !left.Equals(right);
        }

        #endregion

        #region ProjectedCoordinate Public Methods

        /// <summary>
        /// Returns the result of adding the specified <see cref="ProjectedCoordinate"/>. Does not alter the current instance.
        /// </summary>
        public ProjectedCoordinate Add(ProjectedCoordinate offset)
        {
            // The result keeps this instance's LinearUnit. For example, (100, 200) m plus an
            // offset of (5, 5) gives (105, 205) m.
            return Add(offset.Easting.ToUnitType(_linearUnit).Value, offset.Northing.ToUnitType(_linearUnit).Value);
        }

        /// <summary>
        /// Returns the result of adding the specified <see cref="PointD"/>. Does not alter the current instance.
        /// </summary>
        public ProjectedCoordinate Add(PointD offset)
        {
            return Add(offset.X, offset.Y);
        }

        /// <summary>
        /// Returns the result of adding the specified values. Does not alter the current instance.
        /// </summary>
        public ProjectedCoordinate Add(double offsetX, double offsetY)
        {
            // The result is built from PointD.Add's return value. This instance's fields are not
            // assigned.
            return new ProjectedCoordinate(this._coordinateValue.Add(offsetX, offsetY), this._linearUnit);
        }

        /// <summary>
        /// Returns the result of subtracting the specified <see cref="ProjectedCoordinate"/>. Does not alter the current instance.
        /// </summary>
        public ProjectedCoordinate Subtract(ProjectedCoordinate offset)
        {
            // The result keeps this instance's LinearUnit. For example, (100, 200) m minus (5, 5)
            // gives (95, 195) m.
            return Subtract(offset.Easting.ToUnitType(_linearUnit).Value, offset.Northing.ToUnitType(_linearUnit).Value);
        }

        /// <summary>
        /// Returns the result of subtracting the specified <see cref="PointD"/>. Does not alter the current instance.
        /// </summary>
        public ProjectedCoordinate Subtract(PointD offset)
        {
            return Subtract(offset.X, offset.Y);
        }

        /// <summary>
        /// Returns the result of subtracting the specified values. Does not alter the current instance.
        /// </summary>
        public ProjectedCoordinate Subtract(double offsetX, double offsetY)
        {
            return new ProjectedCoordinate(this._coordinateValue.Subtract(offsetX, offsetY), this._linearUnit);
        }
        
        #endregion

        #region ProjectedCoordinate Interface Implementations

        XmlSchema IXmlSerializable.GetSchema()
        {
            return null;
        }

        void IXmlSerializable.ReadXml(XmlReader reader)
        {
            // XmlSerializer cannot fill this type through IXmlSerializable, because that call
            // always throws. Instances read from XML come only from the XmlReader constructor.
            throw new InvalidOperationException("Use the ProjectedCoordinate(XmlReader) constructor to create a new instance instead of calling ReadXml.");
        }

        /// <summary>
        /// Writes the XML representation of the object.
        /// </summary>
        /// <param name="writer"></param>
        public void WriteXml(XmlWriter writer)
        {
            // The attribute name must stay "LinearUnit" to match the XmlReader constructor. The
            // unit is written as its enum name, which that constructor parses back.
            _coordinateValue.WriteXml(writer);
            writer.WriteAttributeString("LinearUnit", this._linearUnit.ToString());
        }

        /// <summary>
        /// Converts the value of the current ProjectedCoordinate object to its equivalent string representation using the specified format and culture.
        /// </summary>
        public string ToString(string format, IFormatProvider formatProvider)
        {
            // When formatProvider is not a CultureInfo, the current culture supplies the list
            // separator.
            CultureInfo culture = formatProvider as CultureInfo ?? CultureInfo.CurrentCulture;
            // The culture's list separator goes between the two parts, giving "<easting> East,
            // <northing> North" where the separator is a comma.
            return String.Format("{0} East" + culture.TextInfo.ListSeparator + " {1} North", Easting.ToString(format, formatProvider), Northing.ToString(format, formatProvider));
        }

        /// <summary>
        /// Returns a value indicating whether the specified <see cref="ProjectedCoordinate"/> equals the current instance.
        /// </summary>
        public bool Equals(ProjectedCoordinate other)
        {
            // The units must match as well, so 1000 m and 1 km are not equal even though they are
            // the same length.
            return this._coordinateValue.Equals(other.CoordinateValue) && this._linearUnit.Equals(other.LinearUnit);
        }

        #endregion
    }
}
