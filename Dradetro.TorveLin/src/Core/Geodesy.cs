// The library's ellipsoid, datum and coordinate-system types. They were not shipped with the
// library; they are written from the way its own code uses them.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Dradetro.TorveLin
{
    /// <summary>
    /// GeoTIFF/EPSG codes of ellipsoids.
    /// </summary>
    public enum EllipsoidCode : ushort
    {
        /// <summary>
        /// Each value except UserDefined is one of the numbers Ellipsoid registers below, so
        /// Ellipsoid.FromEPSGNumber((int)code) finds it. UserDefined, 32767, is the number that
        /// unregistered and caller-built ellipsoids carry, and looking it up throws.
        /// </summary>
        Ellipse_Airy_1830 = 7001,
        Ellipse_Australian_National_Spheroid = 7003,
        Ellipse_Bessel_1841 = 7004,
        Ellipse_Clarke_1866 = 7008,
        Ellipse_Clarke_1880_IGN = 7011,
        Ellipse_Clarke_1880_RGS = 7012,
        Ellipse_Everest_1830_1937_Adjustment = 7015,
        Ellipse_GRS_1980 = 7019,
        Ellipse_Helmert_1906 = 7020,
        Ellipse_International_1924 = 7022,
        Ellipse_Krassowsky_1940 = 7024,
        Ellipse_WGS_84 = 7030,
        Ellipse_Sphere = 7035,
        Ellipse_WGS_72 = 7043,
        UserDefined = 32767
    }

    /// <summary>
    /// GeoTIFF/EPSG codes of geodetic datums.
    /// </summary>
    public enum DatumCode : ushort
    {
        /// <summary>
        /// Each value except UserDefined is registered by Datum, so Datum.FromEPSGNumber((int)code)
        /// finds it. Datum also registers numbers that have no member here, such as 6201 and 6258.
        /// </summary>
        Datum_Australian_Geodetic_Datum_1966 = 6202,
        Datum_Australian_Geodetic_Datum_1984 = 6203,
        Datum_European_Datum_1950 = 6230,
        Datum_North_American_Datum_1927 = 6267,
        Datum_North_American_Datum_1983 = 6269,
        Datum_OSGB_1936 = 6277,
        Datum_WGS72 = 6322,
        Datum_WGS84 = 6326,
        UserDefined = 32767
    }

    /// <summary>
    /// The reference ellipsoid of a datum.
    /// </summary>
    public sealed class Ellipsoid : IEquatable<Ellipsoid>
    {
        /// <summary>
        /// Every ellipsoid built outside Register gets this number, including the three
        /// unregistered presets and anything made through the public constructors, so EPSGNumber
        /// alone cannot tell such ellipsoids apart.
        /// </summary>
        private const int UserDefinedNumber = 32767;

        /// <summary>
        /// Static field initializers run in textual order, so this dictionary must stay above the
        /// preset fields. If it were moved below them, Register would write into a null dictionary
        /// while the type initializes.
        /// </summary>
        private static readonly Dictionary<int, Ellipsoid> _byEpsgNumber = new Dictionary<int, Ellipsoid>();

        /// <summary>
        /// Each Register call derives b from a and 1/f and records the result under its EPSG
        /// number. For Airy 1830, b = 6377563.396 × (1 − 1/299.3249646).
        /// </summary>
        public static readonly Ellipsoid Airy1830 = Register(7001, "Airy 1830", 6377563.396, 299.3249646);
        public static readonly Ellipsoid AustralianNational = Register(7003, "Australian National Spheroid", 6378160.0, 298.25);
        public static readonly Ellipsoid Bessel1841 = Register(7004, "Bessel 1841", 6377397.155, 299.1528128);
        public static readonly Ellipsoid Clarke1866 = Register(7008, "Clarke 1866", 6378206.4, 294.9786982138982);
        public static readonly Ellipsoid Clarke1880IGN = Register(7011, "Clarke 1880 (IGN)", 6378249.2, 293.4660212936269);
        public static readonly Ellipsoid Clarke1880Rgs = Register(7012, "Clarke 1880 (RGS)", 6378249.145, 293.465);
        public static readonly Ellipsoid Everest1830 = Register(7015, "Everest 1830 (1937 Adjustment)", 6377276.345, 300.8017);
        public static readonly Ellipsoid Grs1980 = Register(7019, "GRS 1980", 6378137.0, 298.257222101);
        public static readonly Ellipsoid Helmert1906 = Register(7020, "Helmert 1906", 6378200.0, 298.3);
        public static readonly Ellipsoid International1924 = Register(7022, "International 1924", 6378388.0, 297.0);
        public static readonly Ellipsoid Krassowsky1940 = Register(7024, "Krassowsky 1940", 6378245.0, 298.3);
        public static readonly Ellipsoid Wgs1984 = Register(7030, "WGS 84", 6378137.0, 298.257223563);
        /// <summary>
        /// An inverse flattening of 0 means a sphere. The constructor then uses a as b, so
        /// flattening and eccentricity come out 0 and IsSpherical is true.
        /// </summary>
        public static readonly Ellipsoid NormalSphere = Register(7035, "Sphere", 6371000.0, 0.0);
        public static readonly Ellipsoid Wgs1972 = Register(7043, "WGS 72", 6378135.0, 298.26);
        /// <summary>
        /// These three are built directly rather than through Register, so they carry the
        /// user-defined number and FromEPSGNumber cannot return them.
        /// </summary>
        public static readonly Ellipsoid Wgs1960 = new Ellipsoid(UserDefinedNumber, "WGS 60", Distance.FromMeters(6378165.0), 298.3);
        public static readonly Ellipsoid Wgs1966 = new Ellipsoid(UserDefinedNumber, "WGS 66", Distance.FromMeters(6378145.0), 298.25);
        public static readonly Ellipsoid ModifiedFischer1960 = new Ellipsoid(UserDefinedNumber, "Modified Fischer 1960", Distance.FromMeters(6378155.0), 298.3);

        private readonly int _epsgNumber;
        private readonly string _name;
        private readonly Distance _semiMajorAxis;
        private readonly Distance _semiMinorAxis;
        private readonly double _flattening;
        private readonly double _eccentricitySquared;
        private readonly double _eccentricity;

        /// <summary>
        /// Here the flattening is derived from the two given axes rather than supplied, and the
        /// result is not registered.
        /// </summary>
        public Ellipsoid(string name, Distance semiMajorAxis, Distance semiMinorAxis)
            : this(UserDefinedNumber, name, semiMajorAxis, semiMinorAxis)
        {
        }

        public Ellipsoid(string name, Distance semiMajorAxis, double inverseFlattening)
            : this(UserDefinedNumber, name, semiMajorAxis, inverseFlattening)
        {
        }

        /// <summary>
        /// Turns 1/f into b = a(1 − f), with 0 standing for a sphere so that nothing is divided by
        /// zero. Example: a = 6378160 and 1/f = 298.25 give b ≈ 6378160 − 21385.28 = 6356774.72 m.
        /// </summary>
        private Ellipsoid(int epsgNumber, string name, Distance semiMajorAxis, double inverseFlattening)
            : this(epsgNumber, name, semiMajorAxis,
                   inverseFlattening == 0 ? semiMajorAxis : semiMajorAxis.Multiply(1 - 1 / inverseFlattening))
        {
        }

        /// <summary>
        /// Both axes are stored in meters, so later code can read SemiMajorAxis.Value as meters
        /// without converting. f, e² and e are computed once here. For WGS 84, f = (a − b)/a gives
        /// back 1/298.257223563, and e² = 1 − b²/a² ≈ 0.0066944.
        /// </summary>
        private Ellipsoid(int epsgNumber, string name, Distance semiMajorAxis, Distance semiMinorAxis)
        {
            _epsgNumber = epsgNumber;
            _name = name;
            _semiMajorAxis = semiMajorAxis.ToMeters();
            _semiMinorAxis = semiMinorAxis.ToMeters();
            double a = _semiMajorAxis.Value;
            double b = _semiMinorAxis.Value;
            _flattening = (a - b) / a;
            _eccentricitySquared = (a * a - b * b) / (a * a);
            _eccentricity = Math.Sqrt(_eccentricitySquared);
        }

        /// <summary>
        /// The indexer assigns, so a later registration with the same number would replace an
        /// earlier one; each preset number here occurs once.
        /// </summary>
        private static Ellipsoid Register(int epsgNumber, string name, double semiMajorMeters, double inverseFlattening)
        {
            var ellipsoid = new Ellipsoid(epsgNumber, name, Distance.FromMeters(semiMajorMeters), inverseFlattening);
            _byEpsgNumber[epsgNumber] = ellipsoid;
            return ellipsoid;
        }

        public static Ellipsoid Default
        {
            // This is the same instance as Wgs1984. Position.DistanceTo and Position.TranslateTo
            // fall back to it.
            get { return Wgs1984; }
        }

        /// <summary>
        /// The ellipsoid with the given EPSG number; numbers not known to the library throw.
        /// </summary>
        public static Ellipsoid FromEPSGNumber(int number)
        {
            Ellipsoid ellipsoid;
            // Only numbers stored by Register are found. 32767 throws even though the three
            // unregistered presets and all caller-built ellipsoids carry it.
            if (_byEpsgNumber.TryGetValue(number, out ellipsoid))
            {
                return ellipsoid;
            }
            throw new ArgumentOutOfRangeException("number", number, "No ellipsoid is known with this EPSG number.");
        }

        public int EPSGNumber
        {
            get { return _epsgNumber; }
        }

        public string Name
        {
            get { return _name; }
        }

        public Distance SemiMajorAxis
        {
            get { return _semiMajorAxis; }
        }

        public Distance SemiMinorAxis
        {
            get { return _semiMinorAxis; }
        }

        public double Flattening
        {
            get { return _flattening; }
        }

        public double InverseFlattening
        {
            // Returns 0 for a sphere, the same convention the constructor uses, so the value can
            // be passed back in. Otherwise it is recomputed from the axes, so it may differ from
            // the registered 1/f in the last digits.
            get { return _flattening == 0 ? 0 : 1 / _flattening; }
        }

        public double Eccentricity
        {
            get { return _eccentricity; }
        }

        public double EccentricitySquared
        {
            get { return _eccentricitySquared; }
        }

        public bool IsSpherical
        {
            // Exact comparison, true only when both axes are equal, as for the Sphere preset.
            get { return _eccentricitySquared == 0; }
        }

        public bool Equals(Ellipsoid other)
        {
            // Only the two axes are compared, not the name or EPSG number, so the Wgs1984 preset
            // equals a caller-built ellipsoid with the same axes. GRS 1980 and WGS 84 share a but
            // differ in b by about 0.1 mm, so they are not equal.
            // CoordinateSystemTransformation.TransformEquals relies on this comparison.
            return !ReferenceEquals(other, null) && _semiMajorAxis.Value == other._semiMajorAxis.Value && _semiMinorAxis.Value == other._semiMinorAxis.Value;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as Ellipsoid);
        }

        public override int GetHashCode()
        {
            // Built from the same two axes that Equals compares, so equal ellipsoids hash alike.
            return _semiMajorAxis.GetHashCode() ^ _semiMinorAxis.GetHashCode();
        }

        public override string ToString()
        {
            return _name;
        }
    }

    /// <summary>
    /// A geodetic datum: a named ellipsoid.
    /// </summary>
    public sealed class Datum
    {
        /// <summary>
        /// Same user-defined number as in Ellipsoid; it marks datums built outside Register.
        /// </summary>
        private const int UserDefinedNumber = 32767;

        /// <summary>
        /// Must stay above the static fields for the same reason as in Ellipsoid: field
        /// initializers run in textual order, and the first two call Register.
        /// </summary>
        private static readonly Dictionary<int, Datum> _byEpsgNumber = new Dictionary<int, Datum>();

        public static readonly Datum WorldGeodeticSystem1984 = Register(6326, "World Geodetic System 1984", Ellipsoid.Wgs1984);
        public static readonly Datum WorldGeodeticSystem1972 = Register(6322, "World Geodetic System 1972", Ellipsoid.Wgs1972);
        public static readonly Datum WorldGeodeticSystem1960 = new Datum(UserDefinedNumber, "World Geodetic System 1960", Ellipsoid.Wgs1960);
        public static readonly Datum WorldGeodeticSystem1966 = new Datum(UserDefinedNumber, "World Geodetic System 1966", Ellipsoid.Wgs1966);
        public static readonly Datum SouthAsia = new Datum(UserDefinedNumber, "South Asia", Ellipsoid.ModifiedFischer1960);

        /// <summary>
        /// The static constructor body runs after all static field initializers, so the dictionary
        /// and the WGS presets already exist here. Datums registered only in this body have no
        /// field and can be reached only through FromEPSGNumber.
        /// </summary>
        static Datum()
        {
            Register(6201, "Adindan", Ellipsoid.Clarke1880Rgs);
            Register(6202, "Australian Geodetic Datum 1966", Ellipsoid.AustralianNational);
            Register(6203, "Australian Geodetic Datum 1984", Ellipsoid.AustralianNational);
            Register(6204, "Ain el Abd 1970", Ellipsoid.International1924);
            Register(6210, "Arc 1960", Ellipsoid.Clarke1880Rgs);
            Register(6221, "Campo Inchauspe", Ellipsoid.International1924);
            Register(6223, "Carthage", Ellipsoid.Clarke1880IGN);
            Register(6225, "Corrego Alegre", Ellipsoid.International1924);
            Register(6230, "European Datum 1950", Ellipsoid.International1924);
            Register(6258, "European Terrestrial Reference System 1989", Ellipsoid.Grs1980);
            Register(6267, "North American Datum 1927", Ellipsoid.Clarke1866);
            Register(6269, "North American Datum 1983", Ellipsoid.Grs1980);
            Register(6272, "New Zealand Geodetic Datum 1949", Ellipsoid.International1924);
            Register(6275, "Nouvelle Triangulation Francaise", Ellipsoid.Clarke1880IGN);
            Register(6277, "OSGB 1936", Ellipsoid.Airy1830);
            Register(6283, "Geocentric Datum of Australia 1994", Ellipsoid.Grs1980);
            Register(6284, "Pulkovo 1942", Ellipsoid.Krassowsky1940);
            Register(6301, "Tokyo", Ellipsoid.Bessel1841);
            Register(6314, "Deutsches Hauptdreiecksnetz", Ellipsoid.Bessel1841);
            Register(6674, "Sistema de Referencia Geocentrico para las AmericaS 2000", Ellipsoid.Grs1980);
        }

        private readonly int _epsgNumber;
        private readonly string _name;
        private readonly Ellipsoid _ellipsoid;

        /// <summary>
        /// Caller-built datums get the user-defined number and are not registered. Datum does not
        /// override Equals, so two datums compare by reference.
        /// </summary>
        public Datum(string name, Ellipsoid ellipsoid)
            : this(UserDefinedNumber, name, ellipsoid)
        {
        }

        private Datum(int epsgNumber, string name, Ellipsoid ellipsoid)
        {
            _epsgNumber = epsgNumber;
            _name = name;
            _ellipsoid = ellipsoid;
        }

        private static Datum Register(int epsgNumber, string name, Ellipsoid ellipsoid)
        {
            var datum = new Datum(epsgNumber, name, ellipsoid);
            _byEpsgNumber[epsgNumber] = datum;
            return datum;
        }

        public static Datum Default
        {
            get { return WorldGeodeticSystem1984; }
        }

        /// <summary>
        /// The datum with the given EPSG number; numbers not known to the library throw.
        /// </summary>
        public static Datum FromEPSGNumber(int number)
        {
            Datum datum;
            if (_byEpsgNumber.TryGetValue(number, out datum))
            {
                return datum;
            }
            throw new ArgumentOutOfRangeException("number", number, "No datum is known with this EPSG number.");
        }

        public int EPSGNumber
        {
            get { return _epsgNumber; }
        }

        public string Name
        {
            get { return _name; }
        }

        /// <summary>
        /// CoordinateSystemTransformation reaches this ellipsoid through
        /// GeographicCoordinateSystem.Datum and uses it for every geocentric conversion and for
        /// TransformEquals.
        /// </summary>
        public Ellipsoid Ellipsoid
        {
            get { return _ellipsoid; }
        }

        public override string ToString()
        {
            return _name;
        }
    }

    /// <summary>
    /// A geographic (latitude/longitude) coordinate system on a datum.
    /// </summary>
    public sealed class GeographicCoordinateSystem
    {
        /// <summary>
        /// Shares the WGS 84 datum instance, so its ellipsoid is the Wgs1984 preset; NullTransform
        /// below is built on it.
        /// </summary>
        public static readonly GeographicCoordinateSystem Wgs1984 = new GeographicCoordinateSystem("WGS 84", Datum.WorldGeodeticSystem1984);

        private readonly string _name;
        private readonly Datum _datum;

        public GeographicCoordinateSystem(string name, Datum datum)
        {
            _name = name;
            _datum = datum;
        }

        public string Name
        {
            get { return _name; }
        }

        public Datum Datum
        {
            get { return _datum; }
        }

        public override string ToString()
        {
            return _name;
        }
    }
}

namespace Dradetro.TorveLin.Geodesy
{
    /// <summary>
    /// Moves positions between a geographic coordinate system and WGS 84 by a seven-parameter
    /// (Helmert, position vector) transformation of earth-centred coordinates.
    /// </summary>
    public sealed class CoordinateSystemTransformation
    {
        /// <summary>
        /// π / 648000 is one arc second in radians, about 4.848e-6.
        /// </summary>
        private const double ArcSecondsToRadians = Math.PI / (180.0 * 3600.0);

        /// <summary>
        /// All seven parameters are zero, so Helmert leaves coordinates unchanged. TransformEquals
        /// is true against any other zero-parameter transformation whose ellipsoid has the WGS 84
        /// axes.
        /// </summary>
        public static readonly CoordinateSystemTransformation NullTransform =
            new CoordinateSystemTransformation(GeographicCoordinateSystem.Wgs1984, 0, 0, 0, 0, 0, 0, 0);

        private readonly GeographicCoordinateSystem _geographicCoordinateSystem;
        /// <summary>
        /// Shifts are held in meters, rotations in arc seconds and scale in parts per million, as
        /// passed to the constructor. Helmert converts the units on each call.
        /// </summary>
        private readonly double _dx, _dy, _dz, _rx, _ry, _rz, _scalePpm;

        /// <param name="dx">Shift to WGS 84 along X, in meters (and dy, dz).</param>
        /// <param name="rx">Rotation to WGS 84 about X, in arc seconds (and ry, rz).</param>
        /// <param name="scalePpm">Scale change to WGS 84, in parts per million.</param>
        public CoordinateSystemTransformation(GeographicCoordinateSystem geographicCoordinateSystem, double dx, double dy, double dz, double rx, double ry, double rz, double scalePpm)
        {
            _geographicCoordinateSystem = geographicCoordinateSystem;
            _dx = dx;
            _dy = dy;
            _dz = dz;
            _rx = rx;
            _ry = ry;
            _rz = rz;
            _scalePpm = scalePpm;
        }

        /// <summary>
        /// With all parameters zero, the datum is treated as lying in the same place as WGS 84, so
        /// only the change of ellipsoid moves positions.
        /// </summary>
        public CoordinateSystemTransformation(GeographicCoordinateSystem geographicCoordinateSystem)
            : this(geographicCoordinateSystem, 0, 0, 0, 0, 0, 0, 0)
        {
        }

        public GeographicCoordinateSystem GeographicCoordinateSystem
        {
            get { return _geographicCoordinateSystem; }
        }

        private Ellipsoid Ellipsoid
        {
            get { return _geographicCoordinateSystem.Datum.Ellipsoid; }
        }

        /// <summary>
        /// True when both transformations move positions the same way.
        /// </summary>
        public bool TransformEquals(CoordinateSystemTransformation other)
        {
            if (ReferenceEquals(other, null))
            {
                return false;
            }
            // Compares ellipsoids by their axes rather than comparing the coordinate systems or
            // datums. Two systems with different names but the same ellipsoid and parameters
            // therefore count as equal.
            return Ellipsoid.Equals(other.Ellipsoid) && _dx == other._dx && _dy == other._dy && _dz == other._dz &&
                   _rx == other._rx && _ry == other._ry && _rz == other._rz && _scalePpm == other._scalePpm;
        }

        /// <summary>
        /// Moves positions from the source system to the target system through WGS 84.
        /// </summary>
        public static Position[] TransformPositions(CoordinateSystemTransformation source, CoordinateSystemTransformation target, Position[] positions)
        {
            // A null side or equal transformations return the very same array object, not a copy,
            // so changing the result changes the input. Otherwise positions go source → WGS 84 →
            // target, and each step is its own geocentric round trip.
            if (source == null || target == null || source.TransformEquals(target))
            {
                return positions;
            }
            return target.FromWGS84(source.ToWGS84(positions));
        }

        public Position ToWGS84(Position position)
        {
            return ToWGS84(new[] { position })[0];
        }

        public Position FromWGS84(Position position)
        {
            return FromWGS84(new[] { position })[0];
        }

        public Position[] ToWGS84(Position[] positions)
        {
            // Each position goes from latitude/longitude on this system's ellipsoid to geocentric
            // X, Y, Z, through the forward Helmert step, then back to latitude/longitude on WGS
            // 84. Height is taken as 0 on the way in and is not returned, so any height change
            // caused by the shift is dropped.
            var result = new Position[positions.Length];
            for (int i = 0; i < positions.Length; i++)
            {
                double x, y, z;
                ToGeocentric(positions[i], Ellipsoid, out x, out y, out z);
                Helmert(ref x, ref y, ref z, 1);
                result[i] = FromGeocentric(x, y, z, Ellipsoid.Wgs1984);
            }
            return result;
        }

        public Position[] FromWGS84(Position[] positions)
        {
            // Mirror of ToWGS84: geocentric on the WGS 84 ellipsoid, the backward Helmert step,
            // then back onto this system's ellipsoid.
            var result = new Position[positions.Length];
            for (int i = 0; i < positions.Length; i++)
            {
                double x, y, z;
                ToGeocentric(positions[i], Ellipsoid.Wgs1984, out x, out y, out z);
                Helmert(ref x, ref y, ref z, -1);
                result[i] = FromGeocentric(x, y, z, Ellipsoid);
            }
            return result;
        }

        /// <summary>
        /// Applies the small-angle Helmert transformation forward (sign 1) or backward (sign -1).
        /// </summary>
        private void Helmert(ref double x, ref double y, ref double z, int sign)
        {
            // The backward step negates the shifts, rotations and scale change. That undoes the
            // forward step only to first order in these small values, so a round trip can leave a
            // tiny residual. Example: with dx = 100 and everything else 0, forward adds 100 m to X
            // and backward subtracts 100 m.
            double s = 1 + sign * _scalePpm * 1e-6;
            double rx = sign * _rx * ArcSecondsToRadians;
            double ry = sign * _ry * ArcSecondsToRadians;
            double rz = sign * _rz * ArcSecondsToRadians;
            // Small-angle position-vector rotation: the matrix [1 −rz ry; rz 1 −rx; −ry rx 1]
            // times (x, y, z), scaled by s, plus the shift.
            double nx = sign * _dx + s * (x - rz * y + ry * z);
            double ny = sign * _dy + s * (rz * x + y - rx * z);
            double nz = sign * _dz + s * (-ry * x + rx * y + z);
            // The results go through temporaries because each output formula reads all three old
            // coordinates.
            x = nx;
            y = ny;
            z = nz;
        }

        private static void ToGeocentric(Position position, Ellipsoid ellipsoid, out double x, out double y, out double z)
        {
            // n is the prime-vertical radius of curvature. At the equator n = a and z = 0. At the
            // pole on WGS 84, n = a/√(1 − e²), so z = n(1 − e²) = a√(1 − e²) = b ≈ 6356752.3 m,
            // with x and y essentially 0.
            double a = ellipsoid.SemiMajorAxis.ToMeters().Value;
            double es = ellipsoid.EccentricitySquared;
            double phi = position.Latitude.ToRadians().Value;
            double lambda = position.Longitude.ToRadians().Value;
            double sinPhi = Math.Sin(phi);
            double n = a / Math.Sqrt(1 - es * sinPhi * sinPhi);
            x = n * Math.Cos(phi) * Math.Cos(lambda);
            y = n * Math.Cos(phi) * Math.Sin(lambda);
            z = n * (1 - es) * sinPhi;
        }

        private static Position FromGeocentric(double x, double y, double z, Ellipsoid ellipsoid)
        {
            // Longitude comes straight from atan2, in (−π, π]. The latitude guess atan2(z, p(1 −
            // e²)) is exact for a point at height 0, since there z/p = (1 − e²)·tan φ. The loop
            // refines it for points that the Helmert step has moved off the surface.
            double a = ellipsoid.SemiMajorAxis.ToMeters().Value;
            double es = ellipsoid.EccentricitySquared;
            double p = Math.Sqrt(x * x + y * y);
            double lambda = Math.Atan2(y, x);
            double phi = Math.Atan2(z, p * (1 - es));
            // The loop runs at most 10 passes and stops once the change falls below 1e-14 rad;
            // otherwise the tenth value is kept. On a sphere e² = 0, so the first pass changes
            // nothing.
            for (int i = 0; i < 10; i++)
            {
                double sinPhi = Math.Sin(phi);
                double n = a / Math.Sqrt(1 - es * sinPhi * sinPhi);
                double next = Math.Atan2(z + es * n * sinPhi, p);
                if (Math.Abs(next - phi) < 1e-14)
                {
                    phi = next;
                    break;
                }
                phi = next;
            }
            return new Position(Latitude.FromRadians(phi), Longitude.FromRadians(lambda));
        }

        public override string ToString()
        {
            // Only the name and the three shifts are printed, formatted in the current culture.
            // Rotations and scale are left out, so transformations that differ only in those print
            // alike.
            return string.Format(CultureInfo.CurrentCulture, "{0} (+{1},{2},{3} m)", _geographicCoordinateSystem, _dx, _dy, _dz);
        }
    }
}
