using System;
namespace Dradetro.TorveLin.Projections
{
    /// <summary>
    /// Provides an object that encapsulates the ability to convert between latitude/longitude positions and projected 
    /// points using the Oblique Stereographic Alternative projection.
    /// </summary>
    public sealed class ObliqueStereographicAlternative : Projection
    {
        #region Constructors (5) 

        /// <summary>
        /// Initializes an instance of the Oblique Stereographic class.
        /// </summary>
        public ObliqueStereographicAlternative()
            : this(Latitude.Empty, Longitude.Empty, Distance.Empty, Distance.Empty, 0.9999, Ellipsoid.Wgs1984)
        {
        }

        /// <summary>
        /// Initializes an instance of the <see cref="ObliqueStereographicAlternative">Oblique Stereographic</see> class 
        /// using the WGS 1984 ellipsoid.
        /// </summary>
        /// <param name="centerLatitude">The center latitude.</param>
        /// <param name="centerLongitude">The center longitude.</param>
        public ObliqueStereographicAlternative(Latitude centerLatitude, Longitude centerLongitude)
            : this(centerLatitude, centerLongitude, Distance.Empty, Distance.Empty, 0.9999, Ellipsoid.Wgs1984)
        {
        }

        /// <summary>
        /// Initializes an instance of the <see cref="ObliqueStereographicAlternative">Oblique Stereographic</see> class 
        /// using the given ellipsoid.
        /// </summary>
        /// <param name="centerLatitude">The center latitude.</param>
        /// <param name="centerLongitude">The center longitude.</param>
        /// <param name="ellipsoid">
        /// An <see cref="Ellipsoid">ellipsoid</see>.
        /// </param>
        public ObliqueStereographicAlternative(Latitude centerLatitude, Longitude centerLongitude, Ellipsoid ellipsoid)
            : this(centerLatitude, centerLongitude, Distance.Empty, Distance.Empty, 0.9999, ellipsoid)
        {
        }

        /// <summary>
        /// Initializes an instance of the <see cref="ObliqueStereographicAlternative">Oblique Stereographic</see> class using 
        /// the given parameters and ellipsoid.
        /// </summary>
        /// <param name="centerLongitude">The center longitude.</param>
        /// <param name="referrenceParallel">The referrnece standard parallel (Equator).</param>
        /// <param name="falseEasting">The False Easting in meters.</param>
        /// <param name="falseNorthing">The False Northing in meters.</param>
        /// <param name="ellipsoid">
        /// An <see cref="Ellipsoid">ellipsoid</see>.
        /// </param>
        public ObliqueStereographicAlternative(Longitude centerLongitude, Latitude referrenceParallel, Distance falseEasting, Distance falseNorthing, Ellipsoid ellipsoid)
            : this(referrenceParallel, centerLongitude, falseEasting, falseNorthing, 0.9999, ellipsoid)
        {
        }

        /// <summary>
        /// Initializes an instance of the <see cref="ObliqueStereographicAlternative">Oblique Stereographic</see> class using 
        /// the given parameters and ellipsoid.
        /// </summary>
        /// <param name="centerLatitude">The center latitude.</param>
        /// <param name="centerLongitude">The center longitude.</param>
        /// <param name="falseEasting">The False Easting in meters.</param>
        /// <param name="falseNorthing">The False Northing in meters.</param>
        /// <param name="scale">A value that scales the projection.</param>
        /// <param name="ellipsoid">
        /// An <see cref="Ellipsoid">ellipsoid</see>.
        /// </param>
        public ObliqueStereographicAlternative(Latitude centerLatitude, Longitude centerLongitude, Distance falseEasting, Distance falseNorthing, double scale, Ellipsoid ellipsoid)
            : base(Latitude.Empty, Latitude.Empty, Latitude.Empty, centerLatitude, centerLongitude, falseEasting, falseNorthing, scale, 0.0, ellipsoid)
        {
        }
        #endregion Constructors

        #region Private Fields (5) 

        /// <summary>
        /// The sine and cosine of phic0 are cached because every projection call in either
        /// direction uses them.
        /// </summary>
        private double cosc0;
        /// <summary>
        /// These are the conformal-sphere parameters from GaussInit. Gauss in ProjectEllipse and
        /// GaussInverse in DeprojectEllipse share them, so both directions use one set.
        /// </summary>
        private Gauss en;
        /// <summary>
        /// This is the conformal-sphere latitude of the origin, filled by GaussInit;
        /// DeprojectEllipse returns it for the origin point.
        /// </summary>
        private double phic0;
        private double R2;
        private double sinc0;

        #endregion Private Fields

        #region Private Methods (3) 

        /// <summary>
        /// Converts eastings and northings in the map projection to a latitude and longitude position on the 
        /// geographic surface.
        /// </summary>
        /// <param name="xy">A projected coordinate, in meters.</param>
        /// <returns>The corresponding geographic coordinate.</returns>
        private PointD DeprojectEllipse(PointD xy)
        {
            PointD lonLat = PointD.Empty;

            // The scale is removed first, undoing the k0 factor that ProjectEllipse applies.
            xy.X /= k0;
            xy.Y /= k0;
            double rh = ProjectorMath.Hypotenuse(xy.X, xy.Y);
            // An rh of 0 is the origin, where the formulas below divide by rh, so it maps directly
            // to the origin's conformal latitude and longitude 0.
            if (rh > 0)
            {
                // C is the angular distance from the origin and inverts rh = R2·tan(c/2) once k0
                // is removed. For example, rh equal to R2 gives c = π/2.
                double c = 2 * Math.Atan2(rh, R2);
                double sinC = Math.Sin(c);
                double cosC = Math.Cos(c);
                lonLat.Phi = Math.Asin(cosC * sinc0 + (xy.Y * sinC * cosc0) / rh);
                lonLat.Lam = Math.Atan2(xy.X * sinC, rh * cosc0 * cosC - xy.Y * sinc0 * sinC);
            }
            else
            {
                lonLat.Phi = phic0;
                lonLat.Lam = 0;
            }
            // The angles found so far lie on the conformal sphere; GaussInverse maps them back to
            // the ellipsoid.
            return ProjectorMath.GaussInverse(lonLat, en);
        }

        /// <summary>
        /// Sets properties used when projecting and deprojecting coordinates.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();

            double R_C = 0.0;
            // GaussInit fills phic0 and R_C through ref. The cached sine, cosine and doubled
            // radius below depend on them, so they must follow this call.
            en = ProjectorMath.GaussInit(e, phi0, ref phic0, ref R_C);
            sinc0 = Math.Sin(phic0);
            cosc0 = Math.Cos(phic0);
            // Because R2 is twice the radius, the denominator in ProjectEllipse is 2 at the
            // origin, so a = k0·R_C there.
            R2 = 2.0 * R_C;

            SetTitle("Oblique Stereographic Alternative");

            // The delegates are assigned last, after every cached value they read has been set.
            Project = new Projection.Forward(ProjectEllipse);
            Deproject = new Projection.Inverse(DeprojectEllipse);
        }

        /// <summary>
        /// Converts latitude and longitude coordinates on the geographic surface to a corresponding eastings and 
        /// northings position in the map projection.
        /// </summary>
        /// <param name="lp">A geographic coordinate.</param>
        /// <returns>The corresponding projected coordinate, in meters.</returns>
        private PointD ProjectEllipse(PointD lp)
        {
            PointD xy = PointD.Empty;

            // The stereographic formulas below work on the conformal sphere, so the geodetic point
            // is first mapped by Gauss; DeprojectEllipse undoes this step with GaussInverse.
            lp = ProjectorMath.Gauss(lp, en);
            double sinLat = Math.Sin(lp.Phi);
            double cosLat = Math.Cos(lp.Phi);
            double cosDeltaLon = Math.Cos(lp.Lam);
            // The denominator is 1 plus the cosine of the angular distance from the origin, which
            // is 2 at the origin. It reaches zero only at the point opposite the origin, which has
            // no finite image.
            double a = k0 * R2 / (1.0 + sinc0 * sinLat + cosc0 * cosLat * cosDeltaLon);
            xy.X = a * cosLat * Math.Sin(lp.Lam);
            xy.Y = a * (cosc0 * sinLat - sinc0 * cosLat * cosDeltaLon);

            return xy;
        }

        #endregion Private Methods

        #region Public Properties (9) 

        /// <summary>
        /// Gets the type of projection.
        /// </summary>
        /// <value>An azimuthal <see cref="ProjectionBaseType">projection base type</see>.</value>
        public override ProjectionBaseType BaseType
        {
            get { return ProjectionBaseType.Azimuthal; }
        }

        /// <summary>
        /// Gets the latitude passed to the constructor.
        /// </summary>
        /// <value>The center <see cref="Latitude">latitude</see>.</value>
        public Latitude CenterLatitudeObliqueStereographicAlternative
        {
            get { return CenterLatitude; }
        }

        /// <summary>
        /// Gets the longitude passed to the constructor.
        /// </summary>
        /// <value>The center <see cref="Longitude">longitude</see>.</value>
        public Longitude CenterLongitudeObliqueStereographicAlternative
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
        public Distance FalseEastingObliqueStereographicAlternative
        {
            get { return FalseEasting; }
        }

        /// <summary>
        /// Gets the False Northing passed to the constructor.
        /// </summary>
        /// <value>The False Northing in meters.</value>
        public Distance FalseNorthingObliqueStereographicAlternative
        {
            get { return FalseNorthing; }
        }

        /// <summary>
        /// Gets the mode of the projection.
        /// </summary>
        /// <value>The <see cref="ProjectionAspect">projection mode</see>.</value>
        public ProjectionAspect ModeObliqueStereographicAlternative
        {
            get { return Mode; }
        }

        /// <summary>
        /// Gets the Scale at Origin value passed to the constructor.
        /// </summary>
        /// <value>The Scale at Origin value.</value>
        public double ScaleAtOriginObliqueStereographicAlternative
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
        /// A statically created ObliqueStereographic class that uses the Wgs1984 Ellipsoid and defines an 
        /// center latitude and center longitude of zero.
        /// </summary>
        /// <remarks>
        /// This static object is provided to reduce the number of temporary objects that need to be created when
        /// using the ObliqueStereographic projection class.
        /// </remarks>
        public static readonly ObliqueStereographicAlternative DefaultObliqueStereographicAlternative = new ObliqueStereographicAlternative();

        #endregion Fields
    }
}
