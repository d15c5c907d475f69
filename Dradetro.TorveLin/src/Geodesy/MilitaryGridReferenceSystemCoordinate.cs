using System;
using Dradetro.TorveLin.Projections;

namespace Dradetro.TorveLin.Geodesy
{
  /// <summary>
  /// Represents a Military Grid Reference System coordinate.
  /// </summary>
  [Serializable]
  public struct MilitaryGridReferenceSystemCoordinate : IEquatable<MilitaryGridReferenceSystemCoordinate>, ICloneable<MilitaryGridReferenceSystemCoordinate>
  {
    ZoneLetter _zoneLetter;
    int _zoneNumber;
    ColumnLetter _gridColumn;
    RowLetter _gridRow;
    MetricGridResolution _resolution;
    ProjectedCoordinate _coordinate;
    GridOrientation _orientation;

    /// <summary>
    /// An empty Military Grid Reference System coordinate.
    /// </summary>
    public static readonly MilitaryGridReferenceSystemCoordinate Empty;
    /// <summary>
    /// An invalid Military Grid Reference System coordinate.
    /// </summary>
    public static readonly MilitaryGridReferenceSystemCoordinate Invalid;

    static MilitaryGridReferenceSystemCoordinate()
    {
      Empty = new MilitaryGridReferenceSystemCoordinate();
      Invalid = new MilitaryGridReferenceSystemCoordinate(0, ZoneLetter.Unknown, ColumnLetter.A, RowLetter.A, ProjectedCoordinate.Invalid, MetricGridResolution.OneMeter, GridOrientation.AA);
    }

    /// <summary>
    /// Converts a MilitaryGridReferenceSystemCoordinate from latitude/longitude.
    /// </summary>
    /// <param name="coordinate">The position to convert from.</param>
    /// <returns>A MGRS coordinate.</returns>
    public static MilitaryGridReferenceSystemCoordinate FromPosition(Position coordinate)
    {
      // Defaults to one-metre resolution and AA orientation. The projection is chosen from the
      // position's own zone.
      return FromPosition(UniversalTransverseMercatorCoordinate.GetProjection(coordinate), coordinate, MetricGridResolution.OneMeter, GridOrientation.AA);
    }
    /// <summary>
    /// Converts a MilitaryGridReferenceSystemCoordinate from latitude/longitude.
    /// </summary>
    /// <param name="coordinate">The position to convert from.</param>
    /// <param name="resolution">The resolution of the coordinate grid.</param>
    public static MilitaryGridReferenceSystemCoordinate FromPosition(Position coordinate, MetricGridResolution resolution)
    {
      return FromPosition(UniversalTransverseMercatorCoordinate.GetProjection(coordinate), coordinate, resolution, GridOrientation.AA);
    }
    /// <summary>
    /// Converts a MilitaryGridReferenceSystemCoordinate from latitude/longitude.
    /// </summary>
    /// <param name="coordinate">The position to convert from.</param>
    /// <param name="resolution">The resolution of the coordinate grid.</param>
    /// <param name="orientation">The orientation of the coordinate grid.</param>
    public static MilitaryGridReferenceSystemCoordinate FromPosition(TransverseMercator projection, Position coordinate, MetricGridResolution resolution, GridOrientation orientation)
    {
      ZoneLetter zoneLetter;
      int zoneNumber;

      Common.GetUTMCoordinate(coordinate, out zoneLetter, out zoneNumber);

      // Column offset for the 100 km square. Zones cycle through three sets, adding 0, 8 or 16. AL
      // uses a base of 9 instead of −1. Parse applies the inverse of this formula.
      int positivity = (orientation == GridOrientation.AL ? 9 : -1);
      // Example: zone 33 gives (32 % 3) = 2, so 16; with AA, set = 15.
      int set = (8 * ((zoneNumber - 1) % 3)) + positivity;
      ProjectedCoordinate cenc = projection.ToProjectedCoordinate(coordinate);
      // 0.00001 turns metres into 100 km units, and the column index wraps every 24. Example:
      // easting 500,000 m in zone 33 (AA) gives (5 + 15) % 24 = 20.
      double e = ((cenc.EastingValue * 0.00001) + set) % 24.0;
      // The row index wraps every 20 squares of 100 km. Example: northing 5,500,000 m gives 55 %
      // 20 = 15.
      double n = (cenc.NorthingValue * 0.00001) % 20.0;
      double f = Math.Floor(e);
      double s = Math.Floor(n);
      // The floored index is cast straight to the enum, so ColumnLetter and RowLetter values must
      // follow grid order.
      ColumnLetter columnLetter = (ColumnLetter)((int)f);

      return new MilitaryGridReferenceSystemCoordinate(zoneNumber, zoneLetter, columnLetter, (RowLetter)((int)s), cenc, resolution, orientation);
    }

    /// <summary>
    /// Parses a string representation of a MGRS coordinate.
    /// </summary>
    /// <param name="mgrsRepresentation">A MGRS string representation.</param>
    /// <returns>A MGRS coordinate.</returns>
    public static MilitaryGridReferenceSystemCoordinate Parse(string mgrsRepresentation)
    {
      return Parse(mgrsRepresentation, MetricGridResolution.OneMeter, GridOrientation.AA);
    }
    /// <summary>
    /// Parses a string representation of a MGRS coordinate.
    /// </summary>
    /// <param name="mgrsRepresentation">A MGRS string representation.</param>
    /// <returns>A MGRS coordinate.</returns>
    public static MilitaryGridReferenceSystemCoordinate Parse(string mgrsRepresentation, MetricGridResolution resolution, GridOrientation orientation)
    {
      int zone;
      MilitaryGridReferenceSystemCoordinate ret = new MilitaryGridReferenceSystemCoordinate();
      // Upper-casing lets the later Enum.Parse calls match case-sensitively. All spaces are
      // removed, so "33U VP 12 34" and "33UVP1234" parse the same way.
      string input = mgrsRepresentation.Trim().ToUpper();

      while (input.IndexOf(" ") != -1)
        input = input.Replace(" ", string.Empty);

      int len = input.Length;

      // min of 4 = "9[0]ZAZ"
      // max of 15 = "[0]9ZAZ[0]5[0]53534[0]4"
      if (len < 4 || len > 15)
        throw new FormatException(string.Format("Value \"{0}\" is not a valid MGRS coordinate. The length is too long or too short.", mgrsRepresentation));

      // The letter block is 3 characters and the digits must come in pairs, so an odd total means
      // a two-digit zone. "33UVP1234" has length 9, giving offset 2; "4QFJ12" has length 6, giving
      // offset 1.
      int offset = (len % 2) + 1;

      try
      {
        zone = int.Parse(input.Substring(0, offset));
      }
      catch
      {
        throw new FormatException(string.Format("Value \"{0}\" is not a valid MGRS coordinate. Expected a UZD length of 5", mgrsRepresentation));
      }

      // Letters are read at offset (zone letter), offset + 1 (column) and offset + 2 (row). Column
      // and row are checked before the zone letter, which decides which error is reported first.
      ret._gridColumn = GetColumnLetter(input, offset);
      ret._gridRow = GetRowLetter(input, offset);
      ret._zoneLetter = GetZoneLetter(input, offset);
      ret._zoneNumber = GetZoneNumber(zone, offset);
      ret._orientation = orientation;

      // Everything after the three letters is split into equal halves: easting digits, then
      // northing digits.
      string letters = input.Substring(offset + 3);
      int split = letters.Length;

      if (split % 2 == 1)
        throw new FormatException(string.Format("Value \"{0}\" is not a valid MGRS coordinate. Numeric portion has an invalid length. ", mgrsRepresentation));

      // Digits per axis become the resolution value. Example: "1234" gives 2 digits, so p = 0.01
      // and easting "12" becomes 0.12 × 100 km = 12,000 m within the square.
      int metricGridResolution = (int)(split * 0.5);

      ret._resolution = (MetricGridResolution)metricGridResolution;

      double p = (1.0 / Math.Pow(10.0, metricGridResolution));
      double e = 0.0;
      double n = 0.0;

      try
      {

        // With no digits, easting and northing stay at the corner of the square.
        if (metricGridResolution > 0)
          e = double.Parse(letters.Substring(0, metricGridResolution));
      }
      catch
      {
        throw new FormatException(string.Format("Value \"{0}\" is not a valid MGRS coordinate. Easting portion could not be parsed. ", mgrsRepresentation));
      }

      e *= p;
      // Undoes the column offset applied in FromPosition, subtracting 8·((zone − 1) % 3) and the
      // base (−1 or 9). Example: zone 33, AA, column value 20 gives 20 − 16 + 1 = 5, so 500,000 m
      // before the digits are added.
      e += ((((int)ret._gridColumn - (8 * ((ret._zoneNumber - 1) % 3)) + (ret._orientation == GridOrientation.AL ? -9 : 1)) % 24) + 24) % 24;
      e *= 100000.0;

      RowLetter row = ret._gridRow;
      int adj = 0;
      // adj counts the full 20-row cycles (2,000 km each) below this square for the latitude band.
      // In bands that straddle a wrap, the row threshold picks between two cycles. Letters not
      // listed keep adj = 0.
      switch (ret._zoneLetter)
      {
        case ZoneLetter.C:
          adj = ((int)row < 1 ? 1 : 0);
          break;
        case ZoneLetter.D:
          adj = (1);
          break;
        case ZoneLetter.E:
          adj = (1);
          break;
        case ZoneLetter.F:
          adj = ((int)row < 7 ? 2 : 1);
          break;
        case ZoneLetter.G:
          adj = (2);
          break;
        case ZoneLetter.H:
          adj = ((int)row < 5 ? 3 : 2);
          break;
        case ZoneLetter.J:
          adj = (3);
          break;
        case ZoneLetter.K:
          adj = ((int)row < 3 ? 4 : 3);
          break;
        case ZoneLetter.L:
          adj = (4);
          break;
        case ZoneLetter.M:
          adj = ((int)row < 1 ? 5 : 4);
          break;
        case ZoneLetter.N:
        case ZoneLetter.P:
          adj = (0);
          break;
        case ZoneLetter.Q:
          adj = ((int)row < 7 ? 1 : 0);
          break;
        case ZoneLetter.R:
          adj = (1);
          break;
        case ZoneLetter.S:
          adj = ((int)row < 5 ? 2 : 1);
          break;
        case ZoneLetter.T:
          adj = (2);
          break;
        case ZoneLetter.U:
          adj = ((int)row < 3 ? 3 : 2);
          break;
        case ZoneLetter.V:
          adj = (3);
          break;
        case ZoneLetter.W:
          adj = (3);
          break;
        case ZoneLetter.X:
          adj = ((int)row < 14 ? 4 : 3);
          break;
      }

      double n2 = 0.0;
      try
      {
        if (metricGridResolution > 0)
          n2 = double.Parse(letters.Substring(metricGridResolution));
      }
      catch
      {
        throw new FormatException(string.Format("Value \"{0}\" is not a valid MGRS coordinate. Northing portion could not be parsed. ", mgrsRepresentation));
      }

      n2 *= p;
      // Example: letter U with row value 15 is not below 3, so adj = 2. That gives 15 + 40 = 55
      // squares, or 5,500,000 m plus the digits.
      n2 += (int)row + (20 * adj);
      n2 *= 100000.0;
      ret._coordinate = new ProjectedCoordinate(e, n2, DistanceUnit.Meters);

      // The requested resolution replaces the one implied by the digit count. The parsed
      // coordinate itself is kept.
      return ret.ToResolution(resolution);
    }

    static int GetZoneNumber(int zone, int offset)
    {
      if (zone < 1 || zone > 60)
        throw new FormatException(string.Format("Value \"{0}\" is not a valid UTM Zone Number. Zone Number must be between 1 and 60.", zone.ToString()));
      return zone;
    }
    static ZoneLetter GetZoneLetter(string mgrs, int offset)
    {
      try
      {
        // ignoreCase is false, so this relies on the upper-casing done in Parse.
        return (ZoneLetter)Enum.Parse(typeof(ZoneLetter), mgrs.Substring(offset, 1), false);
      }
      catch
      {
        throw new FormatException(string.Format("Value \"{0}\" is not a valid UTM Zone Letter.", mgrs.Substring(offset, 1)));
      }
    }
    static ColumnLetter GetColumnLetter(string mgrs, int offset)
    {
      try
      {
        return (ColumnLetter)Enum.Parse(typeof(ColumnLetter), mgrs.Substring(offset + 1, 1), false);
      }
      catch
      {
        throw new FormatException(string.Format("Value \"{0}\" is not a valid MGRS Column Letter.", mgrs.Substring(offset + 1, 1)));
      }
    }
    static RowLetter GetRowLetter(string mgrs, int offset)
    {
      try
      {
        return (RowLetter)Enum.Parse(typeof(RowLetter), mgrs.Substring(offset + 2, 1), false);
      }
      catch
      {
        throw new FormatException(string.Format("Value \"{0}\" is not a valid MGRS Row Letter.", mgrs.Substring(offset + 2, 1)));
      }
    }

    /// <summary>
    /// Initializes a new instance of MGRSCoordinate from the string representation.
    /// </summary>
    /// <param name="mgrsRepresenation">A string representation.</param>
    public MilitaryGridReferenceSystemCoordinate(string mgrsRepresenation)
      : this(mgrsRepresenation, MetricGridResolution.OneMeter, GridOrientation.AA)
    {
    }
    /// <summary>
    /// Initializes a new instance of MGRSCoordinate from the string representation.
    /// </summary>
    /// <param name="mgrsRepresenation">A string representation.</param>
    /// <param name="resolution">Metric Grid Resolution</param>
    public MilitaryGridReferenceSystemCoordinate(string mgrsRepresenation, MetricGridResolution resolution, GridOrientation orientation)
    {
      // A struct constructor must assign every field, so the parsed value is copied field by
      // field.
      MilitaryGridReferenceSystemCoordinate r = Parse(mgrsRepresenation, resolution, orientation);
      _coordinate = r._coordinate;
      _gridColumn = r._gridColumn;
      _gridRow = r._gridRow;
      _resolution = r._resolution;
      _zoneLetter = r._zoneLetter;
      _zoneNumber = r._zoneNumber;
      _orientation = r._orientation;
    }
    /// <summary>
    /// Initializes a new instance of MGRSCoordinate.
    /// </summary>
    /// <param name="zoneNumber">UTM Zone</param>
    /// <param name="zoneLetter">UTM Zone Letter</param>
    /// <param name="column">Column</param>
    /// <param name="row">Row</param>
    /// <param name="coordinate">Projected Coordinate</param>
    /// <param name="resolution">Metric Grid Resolution</param>
    public MilitaryGridReferenceSystemCoordinate(int zoneNumber, ZoneLetter zoneLetter, ColumnLetter column, RowLetter row, ProjectedCoordinate coordinate, MetricGridResolution resolution, GridOrientation orientation)
    {
      _coordinate = coordinate;
      _gridColumn = column;
      _gridRow = row;
      _resolution = resolution;
      _zoneLetter = zoneLetter;
      _zoneNumber = zoneNumber;
      _orientation = orientation;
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
    /// Gets the Row Letter that represents the coordinate
    /// for the grid.
    /// </summary>
    public RowLetter GridRow
    {
      get { return _gridRow; }
    }
    /// <summary>
    /// Gets the Column Letter that represents the coordinate
    /// for the grid.
    /// </summary>
    public ColumnLetter GridColumn
    {
      get { return _gridColumn; }
    }
    /// <summary>
    /// Gets the metric representation for the grid resolution.
    /// </summary>
    public MetricGridResolution Resolution
    {
      get { return _resolution; }
    }
    /// <summary>
    /// Gets the easting projected coordinate portion of the MGRS coordinate.
    /// </summary>
    public int Easting
    {
      get
      {
        // Keeps only the position within the 100 km square, as a fraction.
        double e = (_coordinate.EastingValue * 0.00001);
        double fe = Math.Floor(e);
        e -= fe;
        // Rounding to 15 places before the floor keeps values such as 0.11999… (meant to be 0.12)
        // from losing a unit.
        e = Math.Round(e, 15);

        int res = (int)_resolution;
        double mp = Math.Pow(10, res);
        // Truncates rather than rounds. Example: easting 512,345 m at resolution 2 gives 0.12345 ×
        // 100 = 12.345, returned as 12.
        return (int)Math.Floor(e * mp);
      }
    }
    /// <summary>
    /// Gets the northing projected coordinate portion of the MGRS coordinate.
    /// </summary>
    public int Northing
    {
      get
      {
        double n = (_coordinate.NorthingValue * 0.00001);
        double fn = Math.Floor(n);
        n -= fn;
        n = Math.Round(n, 15);

        int res = (int)_resolution;
        double mp = Math.Pow(10, res);
        return (int)Math.Floor(n * mp);
      }
    }
    /// <summary>
    /// Gets the original orientation of the grid.
    /// </summary>
    public GridOrientation Orientation
    {
      get { return _orientation; }
    }
    /// <summary>
    /// Gets a value that indicates whether this structure is empty.
    /// </summary>
    public bool IsEmpty
    {
      get { return Equals(Empty); }
    }
    /// <summary>
    /// Gets a value that indicates whether this structure is invalid.
    /// </summary>
    public bool IsInvalid
    {
      get { return _zoneNumber < 1 || _zoneNumber > 60 || (int)_zoneLetter < 1 || (int)_zoneLetter > 20 || _coordinate.IsInvalid; }
    }

    /// <summary>
    /// Converts the MGRS coordinate to another resolution.
    /// </summary>
    /// <param name="resolution">The resolution to convert to.</param>
    /// <returns>A coordinate with the new resolution.</returns>
    public MilitaryGridReferenceSystemCoordinate ToResolution(MetricGridResolution resolution)
    {
      // Only the resolution changes; the full coordinate is kept, so moving back to a finer
      // resolution gives the digits again.
      return new MilitaryGridReferenceSystemCoordinate(_zoneNumber, _zoneLetter, _gridColumn, _gridRow, _coordinate, resolution, _orientation);
    }

    /// <summary>
    /// Gets the allocated Transverse Mercator projection for this grid coordinate.
    /// </summary>
    /// <returns>A Transverse Mercator projection.</returns>
    public TransverseMercator GetProjection()
    {
      return Common.UTM((int)_zoneLetter < 11, _zoneNumber, Ellipsoid.Wgs1984);
    }
    /// <summary>
    /// Gets the allocated Transverse Mercator projection for this grid coordinate.
    /// </summary>
    /// <param name="ellipsoid">The datum to use for the projection.</param>
    /// <returns>A Transverse Mercator projection.</returns>
    public TransverseMercator GetProjection(Ellipsoid ellipsoid)
    {
      return Common.UTM((int)_zoneLetter < 11, _zoneNumber, ellipsoid);
    }

    /// <summary>
    /// Converts a Military Grid Reference System coordinate to
    /// a <see cref="Position"/>.
    /// </summary>
    /// <returns>A position representing the coordinate.</returns>
    public Position ToPosition()
    {
      return ToPosition(GetProjection());
    }
    /// <summary>
    /// Converts a Military Grid Reference System coordinate to
    /// a <see cref="Position"/>.
    /// </summary>
    /// <param name="projection">A Transverse Mercator projection to use.</param>
    /// <returns>A position representing the coordinate.</returns>
    public Position ToPosition(TransverseMercator projection)
    {
      return projection.ToPosition(_coordinate);
    }

    /// <summary>
    /// Gets a String that represents this MGRSCoordinate structure.
    /// </summary>
    /// <returns>A String.</returns>
    public override string ToString()
    {
      if (_resolution == MetricGridResolution.GridZoneDesignator)
        return string.Format("{0}{1} {2}{3}", _zoneNumber.ToString(), _zoneLetter.ToString(), _gridColumn.ToString(), _gridRow.ToString());

      // "D" pads with leading zeros to the resolution's digit count. For example, easting 5 at
      // resolution 2 prints as "05".
      string fmt = "D" + (int)_resolution;
      return string.Format("{0}{1} {2}{3} {4} {5}", _zoneNumber.ToString(), _zoneLetter.ToString(), _gridColumn.ToString(), _gridRow.ToString(), Easting.ToString(fmt), Northing.ToString(fmt));
    }

    /// <summary>
    /// Returns a value that indicates whether two MGRS Coordinates are the same.
    /// </summary>
    /// <param name="obj">The other coordinate.</param>
    /// <returns>true if the coordinates are the same; otherwise, false.</returns>
    public override bool Equals(object obj)
    {
      return obj is MilitaryGridReferenceSystemCoordinate && Equals((MilitaryGridReferenceSystemCoordinate)obj);
    }

    /// <summary>
    /// Gets a hash-code for fast identification.
    /// </summary>
    /// <returns>A hash-code.</returns>
    public override int GetHashCode()
    {
      // Values that are equal under Equals print the same text, so their hashes match.
      return ToString().GetHashCode();
    }

    /// <summary>
    /// Gets a value that indicates whether the other coordinate is equal to the
    /// current coordinate.
    /// </summary>
    /// <param name="other">A MGRSCoordinate.</param>
    /// <returns>true if both coordinates are equal; otherwise, false.</returns>
    public bool Equals(MilitaryGridReferenceSystemCoordinate other)
    {
      // Compares the full coordinate, not the truncated digits. Two values that print the same can
      // therefore be unequal.
      return _coordinate == other._coordinate && 
        _gridColumn == other._gridColumn && 
        _gridRow == other._gridRow && 
        _orientation == other._orientation && 
        _resolution == other._resolution && 
        _zoneLetter == other._zoneLetter && 
        _zoneNumber == other._zoneNumber;
    }

    /// <summary>
    /// Performs a memberwise copy of this instance.
    /// </summary>
    /// <returns>A shallow-copy of this instance.</returns>
    public MilitaryGridReferenceSystemCoordinate Clone()
    {
      return new MilitaryGridReferenceSystemCoordinate(_zoneNumber, _zoneLetter, _gridColumn, _gridRow, _coordinate, _resolution, _orientation);
    }
  }
}
