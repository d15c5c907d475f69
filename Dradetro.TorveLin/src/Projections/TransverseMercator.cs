// The Transverse Mercator and Mollweide projections and the projection helpers (UTM zones,
// reading a projection from XML) of the library, which were not shipped with it. The formulas
// are the standard ones (Snyder's series for the ellipsoidal Transverse Mercator, the
// parametric-latitude Mollweide), written on the library's own Projection base.
using System;
using System.Reflection;
using System.Xml;

namespace Dradetro.TorveLin.Projections
{
    /// <summary>
    /// The Transverse Mercator projection (conformal, cylindrical, tangent along a meridian).
    /// </summary>
    public class TransverseMercator : Projection
    {
        /// <summary>
        /// Series coefficients of the ellipsoidal formulas, 1, 1/2, 1/6, 1/12, 1/20, 1/30, 1/42 and
        /// 1/56, multiplied into the nested powers of the longitude or easting term.
        /// </summary>
        private const double FC1 = 1.0;
        private const double FC2 = 0.5;
        private const double FC3 = 0.16666666666666666666;
        private const double FC4 = 0.08333333333333333333;
        private const double FC5 = 0.05;
        private const double FC6 = 0.03333333333333333333;
        private const double FC7 = 0.02380952380952380952;
        private const double FC8 = 0.01785714285714285714;

        /// <summary>
        /// Coefficients that ProjectorMath.pj_enfn derives from the eccentricity squared. pj_mlfn
        /// and pj_inv_mlfn take them to convert between latitude and meridian distance.
        /// </summary>
        private double[] _en;
        /// <summary>
        /// On the ellipsoid this is es / (1 - es). On the sphere, Initialize stores the scale
        /// factor k0 here instead, and the sphere formulas use it as that scale.
        /// </summary>
        private double _esp;
        /// <summary>
        /// On the ellipsoid, the meridian distance of the center latitude, which ProjectEllipsoid
        /// subtracts so that latitude maps to Y = 0. On the sphere, half of k0, the factor of the
        /// logarithm in ProjectSphere.
        /// </summary>
        private double _ml0;

        /// <summary>
        /// Defaults to the WGS 1984 ellipsoid, scale 1, and an empty center and false offsets.
        /// </summary>
        public TransverseMercator()
            : this(Latitude.Empty, Longitude.Empty, Distance.Empty, Distance.Empty, 1.0, Ellipsoid.Wgs1984)
        {
        }

        public TransverseMercator(Latitude centerLatitude, Longitude centerLongitude, Distance falseEasting, Distance falseNorthing, double scale, Ellipsoid ellipsoid)
            : base(Latitude.Empty, Latitude.Empty, Latitude.Empty, centerLatitude, centerLongitude, falseEasting, falseNorthing, scale, 0, ellipsoid)
        {
        }

        /// <summary>
        /// Protected, and reached through Common.Deserialize, which asks reflection for non-public
        /// constructors taking an XmlReader.
        /// </summary>
        protected TransverseMercator(XmlReader reader)
            : base(reader)
        {
        }

        protected override void Initialize()
        {
            // Runs first because the branches below read es, phi0 and k0.
            base.Initialize();
            // A zero eccentricity selects the spherical formulas. Each branch sets both Project
            // and Deproject, so the pair comes from the same model.
            if (es != 0)
            {
                _en = ProjectorMath.pj_enfn(es);
                _ml0 = ProjectorMath.pj_mlfn(phi0, Math.Sin(phi0), Math.Cos(phi0), _en);
                _esp = es / (1.0 - es);
                Project = ProjectEllipsoid;
                Deproject = DeprojectEllipsoid;
            }
            else
            {
                _esp = k0;
                _ml0 = 0.5 * _esp;
                Project = ProjectSphere;
                Deproject = DeprojectSphere;
            }
            SetTitle("Transverse Mercator");
        }

        private PointD ProjectEllipsoid(PointD lp)
        {
            PointD xy = PointD.Empty;
            double sinphi = Math.Sin(lp.Phi);
            double cosphi = Math.Cos(lp.Phi);
            // t is the tangent of the latitude, then squared. At a pole, where the cosine is
            // within EPS10 of zero, it is taken as zero to avoid dividing by zero.
            double t = Math.Abs(cosphi) > EPS10 ? sinphi / cosphi : 0.0;
            t *= t;
            // als is squared before al is divided by sqrt(1 - es·sin²φ). The powers in the series
            // therefore use the unscaled product cosφ·λ, while the leading term carries the
            // ellipsoid factor.
            double al = cosphi * lp.Lam;
            double als = al * al;
            al /= Math.Sqrt(1.0 - es * sinphi * sinphi);
            // n is the second-eccentricity term _esp·cos²φ, and it is zero on a sphere.
            double n = _esp * cosphi * cosphi;
            xy.X = k0 * al * (FC1 + FC3 * als * (1.0 - t + n + FC5 * als * (5.0 + t * (t - 18.0) + n * (14.0 - 58.0 * t)
                   + FC7 * als * (61.0 + t * (t * (179.0 - t) - 479.0)))));
            // Y starts from the meridian distance less _ml0, so a point on the central meridian at
            // the center latitude gets Y = 0 before false northing.
            xy.Y = k0 * (ProjectorMath.pj_mlfn(lp.Phi, sinphi, cosphi, _en) - _ml0 + sinphi * al * lp.Lam * FC2 * (1.0
                   + FC4 * als * (5.0 - t + n * (9.0 + 4.0 * n) + FC6 * als * (61.0 + t * (t - 58.0) + n * (270.0 - 330.0 * t)
                   + FC8 * als * (1385.0 + t * (t * (543.0 - t) - 3111.0))))));
            return xy;
        }

        private PointD DeprojectEllipsoid(PointD xy)
        {
            PointD lp = PointD.Empty;
            // The footpoint latitude: the latitude whose meridian distance equals _ml0 plus the
            // northing divided by k0.
            lp.Phi = ProjectorMath.pj_inv_mlfn(_ml0 + xy.Y / k0, es, _en);
            // At or past a pole the longitude is undefined, so the pole matching the northing's
            // sign is returned with longitude 0. This also avoids the division by cosφ below.
            if (Math.Abs(lp.Phi) >= HALFPI)
            {
                lp.Phi = xy.Y < 0.0 ? -HALFPI : HALFPI;
                lp.Lam = 0.0;
                return lp;
            }
            double sinphi = Math.Sin(lp.Phi);
            double cosphi = Math.Cos(lp.Phi);
            double t = Math.Abs(cosphi) > EPS10 ? sinphi / cosphi : 0.0;
            double n = _esp * cosphi * cosphi;
            double con = 1.0 - es * sinphi * sinphi;
            double d = xy.X * Math.Sqrt(con) / k0;
            // con is multiplied by tanφ before t is squared; swapping these two lines would feed
            // tan³φ into the latitude correction.
            con *= t;
            t *= t;
            double ds = d * d;
            lp.Phi -= (con * ds / (1.0 - es)) * FC2 * (1.0 - ds * FC4 * (5.0 + t * (3.0 - 9.0 * n) + n * (1.0 - 4.0 * n)
                      - ds * FC6 * (61.0 + t * (90.0 - 252.0 * n + 45.0 * t) + 46.0 * n
                      - ds * FC8 * (1385.0 + t * (3633.0 + t * (4095.0 + 1575.0 * t))))));
            // The series yields the longitude times cosφ, hence the final division.
            lp.Lam = d * (FC1 - ds * FC3 * (1.0 + 2.0 * t + n - ds * FC5 * (5.0 + t * (28.0 + 24.0 * t + 8.0 * n) + 6.0 * n
                     - ds * FC7 * (61.0 + t * (662.0 + t * (1320.0 + 720.0 * t)))))) / cosphi;
            return lp;
        }

        private PointD ProjectSphere(PointD lp)
        {
            PointD xy = PointD.Empty;
            double cosphi = Math.Cos(lp.Phi);
            double b = cosphi * Math.Sin(lp.Lam);
            // |b| is 1 only at the equator a right angle from the central meridian, where the
            // logarithm below is infinite. Such a point is returned as PointD.Invalid.
            if (Math.Abs(Math.Abs(b) - 1.0) <= EPS10)
            {
                return PointD.Invalid;
            }
            // _ml0 is k0/2 here, so this is k0 times the inverse hyperbolic tangent of b; for b =
            // 0.5, X = 0.5·k0·ln 3 ≈ 0.549·k0.
            xy.X = _ml0 * Math.Log((1.0 + b) / (1.0 - b));
            double y = cosphi * Math.Cos(lp.Lam) / Math.Sqrt(1.0 - b * b);
            b = Math.Abs(y);
            // Rounding can push the ratio to or past 1, where Acos would give NaN, so the angle is
            // taken as 0.
            if (b >= 1.0)
            {
                y = 0.0;
            }
            else
            {
                y = Math.Acos(y);
            }
            // Acos gives only non-negative angles, so the southern hemisphere takes the negative
            // value.
            if (lp.Phi < 0.0)
            {
                y = -y;
            }
            // For φ = 0 and λ = 0 the ratio is 1, y becomes 0, and Y = -k0·phi0.
            xy.Y = _esp * (y - phi0);
            return xy;
        }

        private PointD DeprojectSphere(PointD xy)
        {
            PointD lp = PointD.Empty;
            // g becomes the hyperbolic sine of x/k0, and d the angle along the central meridian
            // measured from the equator.
            double h = Math.Exp(xy.X / _esp);
            double g = 0.5 * (h - 1.0 / h);
            double d = phi0 + xy.Y / _esp;
            h = Math.Cos(d);
            // The root gives only the magnitude; the sign of the latitude comes from d.
            lp.Phi = Math.Asin(Math.Sqrt((1.0 - h * h) / (1.0 + g * g)));
            if (d < 0.0)
            {
                lp.Phi = -lp.Phi;
            }
            // When both are zero, Atan2 has no direction to give, so the longitude is set to 0.
            lp.Lam = (g != 0.0 || h != 0.0) ? Math.Atan2(g, h) : 0.0;
            return lp;
        }

        public override ProjectionBaseType BaseType
        {
            get { return ProjectionBaseType.Cylindrical; }
        }

        public override ProjectionConformity Conformity
        {
            get { return ProjectionConformity.Conformal; }
        }

        public override ProjectionSuitability Suitability
        {
            get { return ProjectionSuitability.RegionOrSea | ProjectionSuitability.MediumArea; }
        }
    }

    /// <summary>
    /// The Mollweide projection (equal-area, pseudocylindrical) on a sphere. Variants pass their
    /// own coefficients to <see cref="Setup"/>.
    /// </summary>
    public class Mollweide : Projection
    {
        /// <summary>
        /// Newton's iteration in ProjectSphere stops after this many steps, or when a step falls
        /// below LoopTolerance radians.
        /// </summary>
        private const int MaximumIterations = 10;
        private const double LoopTolerance = 1e-7;

        private double _cx;
        private double _cy;
        private double _cp;

        public Mollweide()
            : this(Longitude.Empty, Distance.Empty, Distance.Empty)
        {
        }

        public Mollweide(Longitude centerLongitude, Distance falseEasting, Distance falseNorthing)
            : base(Latitude.Empty, Latitude.Empty, Latitude.Empty, Latitude.Empty, centerLongitude, falseEasting, falseNorthing, 1.0, 0.0, Ellipsoid.NormalSphere)
        {
        }

        protected Mollweide(XmlReader reader)
            : base(reader)
        {
        }

        protected override void Initialize()
        {
            base.Initialize();
            // The standard Mollweide: the parametric angle p is a right angle, which gives
            // Cx = 2*sqrt(2)/pi, Cy = sqrt(2) and Cp = pi.
            double p = HALFPI;
            double p2 = p + p;
            double sp = Math.Sin(p);
            double r = Math.Sqrt(TWOPI * sp / (p2 + Math.Sin(p2)));
            Setup(2.0 * r / PI, r / sp, p2 + Math.Sin(p2));
            SetTitle("Mollweide");
        }

        /// <summary>
        /// Stores the three coefficients the projection delegates read, then installs those
        /// delegates. Initialize calls it after base.Initialize, and a variant passes its own
        /// values.
        /// </summary>
        protected void Setup(double cx, double cy, double cp)
        {
            _cx = cx;
            _cy = cy;
            _cp = cp;
            Project = ProjectSphere;
            Deproject = DeprojectSphere;
        }

        private PointD ProjectSphere(PointD lp)
        {
            PointD xy = PointD.Empty;
            // Solves θ' + sin θ' = Cp·sinφ for θ', twice the parametric angle, by Newton's method
            // starting from the latitude. Each step divides the residual by the derivative 1 + cos
            // θ'.
            double k = _cp * Math.Sin(lp.Phi);
            double theta = lp.Phi;
            int i;
            for (i = MaximumIterations; i > 0; --i)
            {
                double v = (theta + Math.Sin(theta) - k) / (1.0 + Math.Cos(theta));
                theta -= v;
                if (Math.Abs(v) < LoopTolerance)
                {
                    break;
                }
            }
            // The counter reaches 0 only when every step ran without the step falling below
            // tolerance, which can happen near the poles where 1 + cos θ' nears zero. The angle is
            // then taken as ±π/2; otherwise θ' is halved to the parametric angle.
            if (i == 0)
            {
                theta = theta < 0.0 ? -HALFPI : HALFPI;
            }
            else
            {
                theta *= 0.5;
            }
            // At φ = 0 the target is 0, the first step is 0 and the loop stops, so X = Cx·λ and Y
            // = 0.
            xy.X = _cx * lp.Lam * Math.Cos(theta);
            xy.Y = _cy * Math.Sin(theta);
            return xy;
        }

        private PointD DeprojectSphere(PointD xy)
        {
            PointD lp = PointD.Empty;
            double theta = ProjectorMath.SafeAsin(xy.Y / _cy);
            // The longitude is found from the parametric angle before that angle is doubled, so
            // these two lines must keep their order.
            lp.Lam = xy.X / (_cx * Math.Cos(theta));
            theta += theta;
            lp.Phi = ProjectorMath.SafeAsin((theta + Math.Sin(theta)) / _cp);
            return lp;
        }

        public override ProjectionBaseType BaseType
        {
            get { return ProjectionBaseType.PseudoCylindrical; }
        }

        public override ProjectionConformity Conformity
        {
            get { return ProjectionConformity.EqualArea; }
        }

        public override ProjectionSuitability Suitability
        {
            get { return ProjectionSuitability.World; }
        }
    }

    /// <summary>
    /// Helpers shared by the projections: UTM zones and reading a projection back from XML.
    /// </summary>
    public static class Common
    {
        /// <summary>
        /// The Transverse Mercator of a UTM zone: central meridian in the middle of the zone,
        /// scale 0.9996, false easting 500 km and, south of the equator, false northing 10000 km.
        /// </summary>
        public static TransverseMercator UTM(bool isSouthern, int zoneNumber, Ellipsoid ellipsoid)
        {
            // The central meridian is (zone - 1)·6 - 177 degrees: zone 1 gives -177, zone 31 gives
            // 3 and zone 60 gives 177.
            return new TransverseMercator(Latitude.Empty, new Longitude((zoneNumber - 1) * 6 - 180 + 3),
                Distance.FromMeters(500000.0), Distance.FromMeters(isSouthern ? 10000000.0 : 0.0), 0.9996, ellipsoid);
        }

        /// <summary>
        /// The UTM zone number and latitude band of a position, with the Norway and Svalbard
        /// exceptions.
        /// </summary>
        public static void GetUTMCoordinate(Position position, out ZoneLetter zoneLetter, out int zoneNumber)
        {
            double latitude = position.Latitude.DecimalDegrees;
            double longitude = position.Longitude.DecimalDegrees;
            // Wraps the longitude into [-180, 180); for example, 190 becomes -170, which falls in
            // zone 2.
            longitude = longitude - 360.0 * Math.Floor((longitude + 180.0) / 360.0);
            zoneNumber = (int)Math.Floor((longitude + 180.0) / 6.0) + 1;
            // Keeps the zone number at most 60.
            if (zoneNumber > 60)
            {
                zoneNumber = 60;
            }
            // Between latitudes 56 and 64, zone 32 is widened to cover longitudes 3 to 12.
            if (latitude >= 56.0 && latitude < 64.0 && longitude >= 3.0 && longitude < 12.0)
            {
                zoneNumber = 32;
            }
            // Between latitudes 72 and 84, only zones 31, 33, 35 and 37 are used, each over the
            // longitudes tested. Other longitudes keep the computed zone.
            if (latitude >= 72.0 && latitude < 84.0)
            {
                if (longitude >= 0.0 && longitude < 9.0) zoneNumber = 31;
                else if (longitude >= 9.0 && longitude < 21.0) zoneNumber = 33;
                else if (longitude >= 21.0 && longitude < 33.0) zoneNumber = 35;
                else if (longitude >= 33.0 && longitude < 42.0) zoneNumber = 37;
            }
            // Outside latitudes -80 to 84 there is no band. The zone number is still set,
            // alongside ZoneLetter.Unknown.
            if (latitude < -80.0 || latitude > 84.0)
            {
                zoneLetter = ZoneLetter.Unknown;
                return;
            }
            // Bands are 8 degrees tall, counted from -80; for latitude 0 the band is 10. The clamp
            // folds latitudes 80 to 84 into band 19, so the last band spans 72 to 84.
            int band = (int)Math.Floor((latitude + 80.0) / 8.0);
            if (band > 19)
            {
                band = 19;
            }
            // The letter is the enum value one past the band index, so latitude 0 gives value 11.
            zoneLetter = (ZoneLetter)(band + 1);
        }

        /// <summary>
        /// Creates the projection written by <see cref="Projection.WriteXml"/>: its type attribute
        /// names the class, which is built from the reader.
        /// </summary>
        public static Projection Deserialize(XmlReader reader)
        {
            // Skips a declaration, whitespace or comments to reach the first element, which
            // carries the type attribute.
            while (!reader.EOF && reader.NodeType != XmlNodeType.Element)
            {
                reader.Read();
            }
            // The attribute is looked up first in a GML namespace, then without a namespace.
            string typeName = reader.GetAttribute(Projection.Xml.ProjectionTypeAttribute, "http://www.gml-schemas.example/gml")
                              ?? reader.GetAttribute(Projection.Xml.ProjectionTypeAttribute);
            // The name is resolved only within the assembly that defines Projection. A missing
            // name, an unknown type, or a type not deriving from Projection raises the
            // XmlException below.
            Type type = typeName == null ? null : typeof(Projection).Assembly.GetType(typeName, false);
            if (type == null || !typeof(Projection).IsAssignableFrom(type))
            {
                throw new XmlException("The projection type '" + typeName + "' is not known.");
            }
            // Calls the constructor that takes an XmlReader, public or not, with the reader still
            // on the element, so the projection reads its own settings from there.
            return (Projection)Activator.CreateInstance(type, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
                null, new object[] { reader }, null);
        }
    }
}
