using System;
namespace Dradetro.TorveLin.Projections
{
    /// <summary>
    /// Provides an object that encapsulates the ability to convert between latitude/longitude positions and projected 
    /// points using the Van der Grinten I projection.
    /// </summary>
    public sealed class VanDerGrintenI : Projection
    {
        #region Constants (8)

        /// <summary>
        /// These are fixed fractions of π used by the formulas: C2_27 is 2/27, HPISQ is π²/2, PI4_3
        /// is 4π/3, PISQ is π², TPISQ is 2π², and THIRD and TWO_THRD are 1/3 and 2/3.
        /// </summary>
        private const double C2_27 = 0.07407407407407407407407407407;
        private const double HPISQ = 4.9348022005446791881425413500;
        private const double PI4_3 = 4.18879020478639097940444366669;
        private const double PISQ = 9.8696044010893586188344909999;
        private const double THIRD = 0.333333333333333333;
        /// <summary>
        /// This is the tolerance for treating a value as zero or as lying exactly on a limit;
        /// latitudes and longitudes here are in radians.
        /// </summary>
        private const double TOL = 1.0E-10;
        private const double TPISQ = 19.739208802178716950451452800;
        private const double TWO_THRD = 0.6666666666666666666666666667;

        #endregion Constants

        #region Constructors (4) 
        
        /// <summary>
        /// Initializes an instance of the <see cref="VanDerGrintenI">VanDerGrintenI</see> class using the 
        /// WGS 1984 ellipsoid.
        /// </summary>
        public VanDerGrintenI()
            : this(Latitude.Empty, Longitude.Empty, Distance.Empty, Distance.Empty, 1.0, Ellipsoid.Wgs1984)
        {
        }
        
        /// <summary>
        /// Initializes an instance of the <see cref="VanDerGrintenI">VanDerGrintenI</see> class using the given 
        /// parameters and the WGS 1984 ellipsoid.
        /// </summary>
        /// <param name="centerLatitude">The center latitude.</param>
        /// <param name="centerLongitude">The center longitude.</param>
        public VanDerGrintenI(Latitude centerLatitude, Longitude centerLongitude)
            : this(centerLatitude, centerLongitude, Distance.Empty, Distance.Empty, 1.0, Ellipsoid.Wgs1984)
        {
        }
        
        /// <summary>
        /// Initializes an instance of the <see cref="VanDerGrintenI">VanDerGrintenI</see> class using the given 
        /// parameters and the given <see cref="Ellipsoid">ellipsoid</see>.
        /// </summary>
        /// <param name="centerLatitude">The center latitude.</param>
        /// <param name="centerLongitude">The center longitude.</param>
        /// <param name="ellipsoid">
        /// An <see cref="Ellipsoid">ellipsoid</see>.
        /// </param>
        public VanDerGrintenI(Latitude centerLatitude, Longitude centerLongitude, Ellipsoid ellipsoid)
            : this(centerLatitude, centerLongitude, Distance.Empty, Distance.Empty, 1.0, ellipsoid)
        {
        }
        
        /// <summary>
        /// Initializes an instance of the <see cref="VanDerGrintenI">VanDerGrintenI</see> class using the given 
        /// parameters and the given <see cref="Ellipsoid">ellipsoid</see>.
        /// </summary>
        /// <param name="centerLatitude">The center latitude.</param>
        /// <param name="centerLongitude">The center longitude.</param>
        /// <param name="falseEasting">The False Easting in meters.</param>
        /// <param name="falseNorthing">The False Northing in meters.</param>
        /// <param name="scale">A value that scales the projection.</param>
        /// <param name="ellipsoid">
        /// An <see cref="Ellipsoid">ellipsoid</see>.
        /// </param>
        public VanDerGrintenI(Latitude centerLatitude, Longitude centerLongitude, Distance falseEasting, Distance falseNorthing, double scale, Ellipsoid ellipsoid)
            : base(Latitude.Empty, Latitude.Empty, Latitude.Empty, centerLatitude, centerLongitude, falseEasting, falseNorthing, scale, 0.0, ellipsoid)
        {
        }

        #endregion Constructors

        #region Private Methods (3) 

        /// <summary>
        /// Transforms a coordinate from a map projection to a geographic surface using the Van der Grinten I 
        /// projection equations.
        /// </summary>
        /// <param name="xy">A projected point.</param>
        /// <returns>A geographic point.</returns>
        /// <exception cref="ToleranceException">The point cannot be calculated.</exception>
        private PointD DeprojectAll(PointD xy)
        {
            PointD lonLat = PointD.Empty;

            const double PI = 3.1415926535897932384626433832;

            double xx = xy.X * xy.X;
            double yb = Math.Abs(xy.Y);
            // Points within TOL of the equator get latitude 0 and a longitude in closed form,
            // skipping the cubic solution below.
            if (yb < TOL)
            {
                lonLat.Phi = 0.0;
                double t = xx * xx + TPISQ * (xx + HPISQ);
                // A point at the map centre gets longitude 0 here, which also avoids dividing by
                // x.
                lonLat.Lam = (Math.Abs(xy.X) <= TOL) ? 0.0 : 0.5 * (xx - PISQ + ProjectorMath.SafeSqrt(t)) / xy.X;
                return lonLat;
            }

            // The latitude is recovered as a root of a cubic. Here l and a1 give its depressed
            // form, and the root is taken with the trigonometric cosine method, working on |y| and
            // restoring the sign afterwards.
            double yy = xy.Y * xy.Y;
            double rr = xx + yy;
            double h = rr * rr;
            double d = -PI * yb * (rr + PISQ);
            double c = h + TWOPI * (yb * rr + PI * (yy + PI * (yb + HALFPI)));
            double m = d + PISQ * (rr - 3.0 * yy);
            double n = PI * yb;
            m /= c;
            double l = d / c - THIRD * m * m;
            double p = 2.0 * ProjectorMath.SafeSqrt(-THIRD * l);
            double a1 = C2_27 * m * m * m + (n * n - THIRD * m * d) / c;
            // This condition also stores the normalised a1 and its magnitude in yb. An acos
            // argument beyond 1 + TOL has no real angle and is rejected.
            if ((yb = Math.Abs(a1 = 3.0 * a1 / (l * p))) - TOL > 1.0)
            {
                throw new ToleranceException();
            }

            // Magnitudes between 1 and 1 + TOL are clamped to the acos limits: 0 for positive
            // values and π for negative ones.
            a1 = yb > 1.0 ? a1 > 0.0 ? 0.0 : PI : ProjectorMath.SafeAcos(a1);
            lonLat.Phi = PI * (p * Math.Cos(a1 * THIRD + PI4_3) - THIRD * m);
            if ((xy.Y) < 0.0)
            {
                lonLat.Phi = -lonLat.Phi;
            }

            // From here yb holds the discriminant for the longitude; negative values from rounding
            // count as zero.
            yb = h + TPISQ * (xx - yy + HPISQ);
            // A point within TOL of x = 0 lies on the central meridian and gets longitude 0
            // without dividing by x.
            lonLat.Lam = Math.Abs(xy.X) <= TOL ? 0.0 : 0.5 * (rr - PISQ + (yb <= 0.0 ? 0.0 : ProjectorMath.SafeSqrt(yb))) / xy.X;

            return lonLat;
        }

        /// <summary>
        /// Sets properties used when projecting and deprojecting coordinates.
        /// </summary>
        protected override void Initialize()
        {
            // perform initialization from base class
            base.Initialize();

            // allow coordinates outside the normal range
            SetAllowOverrange(true);

            // assign forward and inverse methods to use when projecting coordinates
            Project = new Forward(ProjectAll);
            Deproject = new Inverse(DeprojectAll);

            // set projection title
            SetTitle("van der Grinten (I)");

            // represents the extent of this projection in degrees
            const double northLatitude = 84.0;
            // The limits are 84° north and 80° south, which is not symmetric. The poles themselves
            // still project to a finite y of ±π, so this is a chosen frame, not a singularity.
            const double eastLongitude = 180.0;
            const double southLatitude = -80.0;
            const double westLongitude = -180.0;

            // set extent of projection to prevent extremely large bounding rectangles
            SetMaximumProjectedExtent(southLatitude, northLatitude, westLongitude, eastLongitude);
        }

        /// <summary>
        /// Transforms a coordinate from a geographic surface to a map projection using the Van der Grinten I 
        /// projection equations.
        /// </summary>
        /// <param name="lp">A geographic point.</param>
        /// <returns>A projected point.</returns>
        /// <exception cref="ToleranceException">The point cannot be calculated.</exception>
        private PointD ProjectAll(PointD lp)
        {
            PointD xy = PointD.Empty;

            const double PI = 3.1415926535897932384626433832;

            // D is the latitude as a fraction of a right angle: 0 on the equator and 1 at either
            // pole, so π/4 gives 0.5.
            double D = Math.Abs(lp.Phi / HALFPI);
            // A latitude more than TOL past a pole is rejected. A value within TOL of it is
            // clamped to 1 below, so rounding at ±90° still projects.
            if (D - TOL > 1.0)
            {
                throw new ToleranceException();
            }

            if (D > 1.0)
            {
                D = 1.0;
            }

            // On the equator, x is the longitude itself in radians, so the map spans x from -π to
            // π.
            if (Math.Abs(lp.Phi) <= TOL)
            {
                xy.X = lp.Lam;
                xy.Y = 0.0;
            }
            else
            {
                // The general formula below divides by the longitude and by D + G - 1, which are
                // zero on the central meridian and at a pole respectively, so these cases are
                // handled separately. At a pole D is 1 and y = π·tan(π/4) = π.
                if ((Math.Abs(lp.Lam) <= TOL) || (Math.Abs(D - 1.0) < TOL))
                {
                    xy.X = 0.0;
                    xy.Y = PI * Math.Tan(0.5 * ProjectorMath.SafeAsin(D));
                    if (lp.Phi < 0.0)
                    {
                        xy.Y = -xy.Y; /* south */
                    }
                }
                else
                {
                    // AL is half of |π/λ - λ/π|, so λ = π gives 0 and λ = π/2 gives 0.75.
                    double AL = 0.5 * Math.Abs(PI / lp.Lam - lp.Lam / PI);
                    double AL2 = AL * AL;
                    double G = ProjectorMath.SafeSqrt(1.0 - D * D);
                    G /= D + G - 1.0;
                    double G2 = G * G;
                    // From here D holds a new intermediate term, because the latitude fraction is
                    // no longer needed.
                    D = G * (2.0 / D - 1.0);
                    D *= D;
                    xy.X = G - D;
                    G = D + AL2;
                    xy.X = (PI * (AL * xy.X + ProjectorMath.SafeSqrt(AL2 * xy.X * xy.X - G * (G2 - D)))) / G;

                    if (lp.Lam < 0.0)
                    {
                        xy.X = -xy.X;
                    }
                    
                    // Y is derived from |x| and AL, so x must be finished, including its sign,
                    // before this step.
                    xy.Y = Math.Abs(xy.X / PI);
                    xy.Y = 1 - xy.Y * (xy.Y + AL + AL);
                    // A result more than TOL below zero cannot be projected; smaller negatives
                    // come from rounding and are clamped to zero.
                    if (xy.Y < -TOL)
                    {
                        throw new ToleranceException();
                    }
                    if (xy.Y < 0.0)
                    {
                        xy.Y = 0.0;
                    }
                    else
                    {
                        // The sign of y follows the hemisphere of the latitude.
                        xy.Y = ProjectorMath.SafeSqrt(xy.Y) * (lp.Phi < 0.0 ? -PI : PI);
                    }
                }
            }
            return xy;
        }

        #endregion Private Methods

        #region Public Properties (8) 

        /// <summary>
        /// Gets the type of projection.
        /// </summary>
        /// <value>The undefined <see cref="ProjectionBaseType">projection base type</see>.</value>
        public override ProjectionBaseType BaseType
        {
            get { return ProjectionBaseType.Undefined; }
        }

        /// <summary>
        /// Gets the latitude passed to the constructor.
        /// </summary>
        /// <value>The center <see cref="Latitude">latitude</see>.</value>
        public Latitude CenterLatitudeVanDerGrintenI
        {
            get { return CenterLatitude; }
        }

        /// <summary>
        /// Gets the longitude passed to the constructor.
        /// </summary>
        /// <value>The center <see cref="Longitude">longitude</see>.</value>
        public Longitude CenterLongitudeVanDerGrintenI
        {
            get { return CenterLongitude; }
        }

        /// <summary>
        /// Gets the conformity of the projection.
        /// </summary>
        /// <value>The undefined <see cref="ProjectionConformity">projection conformity</see>.</value>
        public override ProjectionConformity Conformity
        {
            get { return ProjectionConformity.Undefined; }
        }

        /// <summary>
        /// Gets the False Easting passed to the constructor.
        /// </summary>
        /// <value>The False Easting in meters.</value>
        public Distance FalseEastingVanDerGrintenI
        {
            get { return FalseEasting; }
        }

        /// <summary>
        /// Gets the False Northing passed to the constructor.
        /// </summary>
        /// <value>The False Northing in meters.</value>
        public Distance FalseNorthingVanDerGrintenI
        {
            get { return FalseNorthing; }
        }

        /// <summary>
        /// Gets the Scale at Origin value passed to the constructor.
        /// </summary>
        /// <value>The Scale at Origin value.</value>
        public double ScaleAtOriginVanDerGrintenI
        {
            get { return ScaleAtOrigin; }
        }

        /// <summary>
        /// Gets the suitability of the projection.
        /// </summary>
        /// <value>The undefined <see cref="ProjectionSuitability">projection suitability</see>.</value>
        public override ProjectionSuitability Suitability
        {
            get { return ProjectionSuitability.Undefined; }
        }

        #endregion Public Properties

        #region Fields (1)

        /// <summary>
        /// A statically created VanDerGrintenI class that uses the Wgs1984 Ellipsoid and defines an 
        /// center latitude and center longitude of zero.
        /// </summary>
        /// <remarks>
        /// This static object is provided to reduce the number of temporary objects that need to be created when
        /// using the VanDerGrintenI projection class.
        /// </remarks>
        public static readonly VanDerGrintenI DefaultVanDerGrintenI = new VanDerGrintenI();

        #endregion Fields
    }
}
