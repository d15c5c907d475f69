using System;
using Dradetro.TorveLin.Projections;

namespace Dradetro.TorveLin.Geodesy
{
  /// <summary>
  /// Represents a Universal Transverse Mercator (grid) coordinate.
  /// </summary>
  [Serializable]
  public struct UniversalTransverseMercatorCoordinate : IEquatable<UniversalTransverseMercatorCoordinate>, ICloneable<UniversalTransverseMercatorCoordinate>
  {
    ZoneLetter _zoneLetter;
    int _zoneNumber;
    ProjectedCoordinate _coordinate;

    /// <summary>
    /// An empty universal transverse mercator coordinate.
    /// </summary>
    public static readonly UniversalTransverseMercatorCoordinate Empty;
    /// <summary>
    /// An invalid universal transverse mercator coordinate.
    /// </summary>
    public static readonly UniversalTransverseMercatorCoordinate Invalid;

    /// <summary>
    /// Empty is the all-default value: zone 0, zone letter with enum value 0, default coordinate.
    /// Zone 0 lies outside 1–60, so Empty also reports IsInvalid.
    /// </summary>
    static UniversalTransverseMercatorCoordinate()
    {
      Empty = new UniversalTransverseMercatorCoordinate();
      Invalid = new UniversalTransverseMercatorCoordinate(0, ZoneLetter.Unknown, ProjectedCoordinate.Invalid);
    }

    /// <summary>
    /// Gets allocated Transverse Mercator projection for the given grid coordinate.
    /// </summary>
    /// <param name="coordinate">The coordinate to get the projection for.</param>
    /// <returns>A Transverse Mercator projection.</returns>
    public static TransverseMercator GetProjection(Position coordinate)
    {
      return GetProjection(coordinate, Ellipsoid.Wgs1984);
    }
    /// <summary>
    /// Gets allocated Transverse Mercator projection for the given grid coordinate.
    /// </summary>
    /// <param name="coordinate">The coordinate to get the projection for.</param>
    /// <param name="ellipsoid">The ellipsoid to use for the projection.</param>
    /// <returns>A Transverse Mercator projection.</returns>
    public static TransverseMercator GetProjection(Position coordinate, Ellipsoid ellipsoid)
    {
      ZoneLetter zoneLetter;
      int zoneNumber;

      // Zone number and letter are derived from the position alone.
      Common.GetUTMCoordinate(coordinate, out zoneLetter, out zoneNumber);

      // The flag passed to UTM is true for zone letters whose enum value is below 11, the lower
      // half of the valid range 1–20 checked in IsInvalid.
      return Common.UTM((int)zoneLetter < 11, zoneNumber, ellipsoid);
    }

    /// <summary>
    /// Creates a UTM coordinate from latitude/longitude.
    /// </summary>
    /// <param name="coordinate">The coordinate to convert.</param>
    /// <returns>A UTM Coordinate.</returns>
    public static UniversalTransverseMercatorCoordinate FromPosition(Position coordinate)
    {
      // The projection is picked from the position's own zone, so the stored zone and the
      // projected values agree.
      return FromPosition(GetProjection(coordinate), coordinate);
    }
    /// <summary>
    /// Creates a UTM coordinate from latitude/longitude.
    /// </summary>
    /// <param name="projection">A Transverse Mercator projection to use to project to UTM coordinate.</param>
    /// <param name="coordinate">The coordinate to convert.</param>
    /// <returns>A UTM Coordinate.</returns>
    public static UniversalTransverseMercatorCoordinate FromPosition(TransverseMercator projection, Position coordinate)
    {
      ZoneLetter letter;
      int zone;

      // Zone and letter come from the position, not from the projection. If the caller passes a
      // projection for another zone, the stored zone does not describe the easting and northing.
      Common.GetUTMCoordinate(coordinate, out letter, out zone);

      return new UniversalTransverseMercatorCoordinate(zone, letter, projection.ToProjectedCoordinate(coordinate));
    }

    /// <summary>
    /// Initializes a new instance of UTMCoordinate.
    /// </summary>
    /// <param name="zoneNumber">UTM Zone Number</param>
    /// <param name="zoneLetter">UTM Zone Letter</param>
    /// <param name="easting">Easting component</param>
    /// <param name="northing">Northing component</param>
    public UniversalTransverseMercatorCoordinate(int zoneNumber, ZoneLetter zoneLetter, Distance easting, Distance northing)
      : this(zoneNumber, zoneLetter, new ProjectedCoordinate(easting, northing))
    {
    }
    /// <summary>
    /// Initializes a new instance of UTMCoordinate.
    /// </summary>
    /// <param name="zoneNumber">UTM Zone Number</param>
    /// <param name="zoneLetter">UTM Zone Letter</param>
    /// <param name="coordinate">The coordinate</param>
    public UniversalTransverseMercatorCoordinate(int zoneNumber, ZoneLetter zoneLetter, ProjectedCoordinate coordinate)
    {
      _coordinate = coordinate;
      _zoneLetter = zoneLetter;
      _zoneNumber = zoneNumber;
    }

    /// <summary>
    /// Gets the Zone Letter that represents the value
    /// of latitude.
    /// </summary>
    public ZoneLetter ZoneLetter
    {
      get { return _zoneLetter; }
    }
    /// <summary>
    /// Gets the Zone Number that represents the value
    /// of longitude.
    /// </summary>
    public int ZoneNumber
    {
      get { return _zoneNumber; }
    }
    /// <summary>
    /// Gets the numeric coordinate that represents the
    /// coordinate component for the UTM grid.
    /// </summary>
    public ProjectedCoordinate NumericCoordinate
    {
      get { return _coordinate; }
    }
    /// <summary>
    /// Gets a value that indicates whether this structure is empty.
    /// </summary>
    public bool IsEmpty
    {
      // Compares every field with Empty, including the coordinate. A zero zone with a nonzero
      // coordinate is therefore not empty.
      get { return Equals(Empty); }
    }
    /// <summary>
    /// Gets a value that indicates whether this structure is invalid.
    /// </summary>
    public bool IsInvalid
    {
      // Valid only for zone 1–60, letter values 1–20 and a valid coordinate. Both Empty and
      // Invalid fail this test.
      get { return _zoneNumber < 1 || _zoneNumber > 60 || (int)_zoneLetter < 1 || (int)_zoneLetter > 20 || _coordinate.IsInvalid; }
    }

    /// <summary>
    /// Gets the allocated Transverse Mercator projection for this grid coordinate.
    /// </summary>
    /// <returns>A Transverse Mercator projection.</returns>
    public TransverseMercator GetProjection()
    {
      return GetProjection(Ellipsoid.Wgs1984);
    }
    /// <summary>
    /// Gets the allocated Transverse Mercator projection for this grid coordinate.
    /// </summary>
    /// <param name="ellipsoid">The datum to use for the projection.</param>
    /// <returns>A Transverse Mercator projection.</returns>
    public TransverseMercator GetProjection(Ellipsoid ellipsoid)
    {
      // Depends only on the zone fields; easting and northing play no part.
      return Common.UTM((int)_zoneLetter < 11, _zoneNumber, ellipsoid);
    }

    /// <summary>
    /// Converts a Universal Transverse Mercator grid coordinate to
    /// a <see cref="Position"/>.
    /// </summary>
    /// <returns>A position representing the coordinate.</returns>
    public Position ToPosition()
    {
      // Defaults to WGS 1984; the overload that takes an ellipsoid covers other datums.
      return ToPosition(GetProjection());
    }
    /// <summary>
    /// Converts a Universal Transverse Mercator grid coordinate to
    /// a <see cref="Position"/>.
    /// </summary>
    /// <param name="projection">A Transverse Mercator projection to use.</param>
    /// <returns>A position representing the coordinate.</returns>
    public Position ToPosition(TransverseMercator projection)
    {
      return projection.ToPosition(_coordinate);
    }

    /// <summary>
    /// Gets a String that represents this UTMCoordinate structure.
    /// </summary>
    /// <returns>A String.</returns>
    public override string ToString()
    {
      // Zone number and letter are written with no separator. For example, zone 33 with letter U
      // gives "33U, " followed by the coordinate text.
      return string.Format("{0}{1}, {2}", _zoneNumber.ToString(), _zoneLetter.ToString(), _coordinate.ToString());
    }

    /// <summary>
    /// Returns a value that indicates whether two UTM Coordinates are the same.
    /// </summary>
    /// <param name="obj">The other coordinate.</param>
    /// <returns>true if the coordinates are the same; otherwise, false.</returns>
    public override bool Equals(object obj)
    {
      return obj is UniversalTransverseMercatorCoordinate && Equals((UniversalTransverseMercatorCoordinate)obj);
    }

    /// <summary>
    /// Gets a hash-code for fast identification.
    /// </summary>
    /// <returns>A hash-code.</returns>
    public override int GetHashCode()
    {
      // XOR of the field hashes, so values that are equal under Equals get equal hashes.
      return _coordinate.GetHashCode() ^
        _zoneLetter.GetHashCode() ^
        _zoneNumber.GetHashCode();
    }

    /// <summary>
    /// Gets a value that indicates whether the other coordinate is equal to the
    /// current coordinate.
    /// </summary>
    /// <param name="other">A UTMCoordinate.</param>
    /// <returns>true if both coordinates are equal; otherwise, false.</returns>
    public bool Equals(UniversalTransverseMercatorCoordinate other)
    {
      return _coordinate == other._coordinate &&
        _zoneLetter == other._zoneLetter &&
        _zoneNumber == other._zoneNumber;
    }

    /// <summary>
    /// Performs a memberwise copy of this instance.
    /// </summary>
    /// <returns>A shallow-copy of this instance.</returns>
    public UniversalTransverseMercatorCoordinate Clone()
    {
      // Builds a new value from the same three fields.
      return new UniversalTransverseMercatorCoordinate(_zoneNumber, _zoneLetter, _coordinate);
    }
  }
}
