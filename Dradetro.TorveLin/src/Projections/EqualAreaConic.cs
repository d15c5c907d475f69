using System;

namespace Dradetro.TorveLin.Projections {
	public class EqualAreaConic : Projection {

		/// <summary>
		/// Also passed in radians as the default second standard parallel by the parameterless and
		/// centre-only constructors.
		/// </summary>
		private const double TOL7 =1e-7;
		private double c;
		private double dd;
		private double ec;
		private double n, n2;
		private double rho0;

		/// <summary>
		/// Constructor for a <see cref="EqualAreaConic"/> object.
		/// </summary>
		public EqualAreaConic()
			: this(Latitude.Empty, Longitude.Empty, Latitude.Empty, Latitude.FromRadians(TOL7), Distance.Empty, Distance.Empty, Ellipsoid.Wgs1984) {
		}

		/// <summary>
		/// Constructor for a <see cref="EqualAreaConic"/> object.
		/// </summary>
		public EqualAreaConic(Latitude firstStandardParallel, Latitude secondStandardParallel)
			: this(Latitude.Empty, Longitude.Empty, firstStandardParallel, secondStandardParallel, Distance.Empty, Distance.Empty, Ellipsoid.Wgs1984) {
		}

		/// <summary>
		/// Constructor for a <see cref="EqualAreaConic"/> object.
		/// </summary>
		public EqualAreaConic(Latitude centerLatitude, Longitude centerLongitude)
			: this(centerLatitude, centerLongitude, Latitude.Empty, Latitude.FromRadians(TOL7), Distance.Empty, Distance.Empty, Ellipsoid.Wgs1984) {
		}

		/// <summary>
		/// Constructor for a <see cref="EqualAreaConic"/> object.
		/// </summary>
		public EqualAreaConic(Latitude firstStandardParallel, Latitude secondStandardParallel, Ellipsoid ellipsoid)
			: this(Latitude.Empty, Longitude.Empty, firstStandardParallel, secondStandardParallel, Distance.Empty, Distance.Empty, ellipsoid) {
		}

		/// <summary>
		/// Constructor for a <see cref="EqualAreaConic"/> object.
		/// </summary>
		public EqualAreaConic(Longitude centerLongitude, Latitude standardParallel, Distance falseEasting, Distance falseNorthing, Ellipsoid ellipsoid)
			: this(Latitude.Empty, centerLongitude, standardParallel, standardParallel, falseEasting, falseNorthing, ellipsoid) {
		}

		/// <summary>
		/// Constructor for a <see cref="EqualAreaConic"/> object.
		/// </summary>
		public EqualAreaConic(Latitude centerLatitude, Longitude centerLongitude, Latitude firstStandardParallel, Latitude secondStandardParallel, Distance falseEasting, Distance falseNorthing)
			: this(centerLatitude, centerLongitude, firstStandardParallel, secondStandardParallel, falseEasting, falseNorthing, Ellipsoid.Wgs1984) {
		}

		/// <summary>
		/// Constructor for a <see cref="EqualAreaConic"/> object.
		/// </summary>
		public EqualAreaConic(Latitude centerLatitude, Longitude centerLongitude, Latitude firstStandardParallel, Latitude secondStandardParallel, Distance falseEasting, Distance falseNorthing, Ellipsoid ellipsoid)
			: base(Latitude.Empty, firstStandardParallel, secondStandardParallel, centerLatitude , centerLongitude, falseEasting, falseNorthing, 1d, 0d, ellipsoid) {
		}

		/// <summary>
		/// Inverse of ProjectAll. y is first measured from the cone apex (rho0 - y), so rho is the
		/// radius that the forward step produced.
		/// </summary>
		private PointD DeprojectAll(PointD xy) {
			double y;
			PointD lp = PointD.Empty;

			xy.Y = y = rho0 - xy.Y;
			double rho = ProjectorMath.Hypotenuse(xy.X, y);

			if (rho != 0) {
				// For a cone opening south (n < 0), all signs are flipped so that rho / dd and the
				// atan2 angle come out in the same sense as the forward step.
				if (n < 0.0) {
					rho = -rho;
					xy.X = -xy.X;
					xy.Y = -xy.Y;
				}
				lp.Phi = rho / dd;
				if (IsEllipse) {
					lp.Phi = (c - lp.Phi * lp.Phi) / n;
					// ec is the authalic value at the pole. Inputs within TOL7 of it snap to ±90°
					// instead of being iterated.
					if (Math.Abs(ec - Math.Abs(lp.Phi)) > TOL7) {
						lp.Phi = ProjectorMath.FirstStandardParallel(lp.Phi, e, one_es);
					} else {
						lp.Phi = lp.Phi < 0d ? -HALFPI : HALFPI;
					}
				} else {
					// Values of the sine beyond ±1 come from points outside the mapped area and
					// are clamped to the nearer pole.
					if (Math.Abs(lp.Phi = (c - lp.Phi * lp.Phi) / n2) <= 1d) {
						lp.Phi = ProjectorMath.SafeAsin(lp.Phi);
					} else {
						lp.Phi = lp.Phi < 0d ? -HALFPI : HALFPI;
					}
				}

				lp.Lam = Math.Atan2(xy.X, xy.Y) / n;
			} else {
				lp.Lam = 0d;
				lp.Phi = n > 0 ? HALFPI : -HALFPI;
			}
			return lp;
		}

		
		protected override void Initialize() {
			base.Initialize();

			// Parallels symmetric about the equator give n = 0, and dd = 1 / n would be infinite,
			// so such a pair is rejected.
			if (Math.Abs(phi1 + phi2) < EPS8) {
				throw new ConicParallelException();
			}

			double sinphi;
			n = sinphi = Math.Sin(phi1);
			double cosphi = Math.Cos(phi1);
			// Parallels closer than EPS10 are treated as one tangent parallel, with n = sin(phi1).
			bool secant = Math.Abs(phi1 - phi2) >= EPS10;
			if (IsEllipse) {
				double m1 = ProjectorMath.Msmall(sinphi, cosphi, es);
				double ml1 = ProjectorMath.Qsmall(sinphi, e, one_es);
				if (secant) {
					sinphi = Math.Sin(phi2);
					cosphi = Math.Cos(phi2);
					double m2 = ProjectorMath.Msmall(sinphi, cosphi, es);
					double ml2 = ProjectorMath.Qsmall(sinphi, e, one_es);
					n = ((m1 * m1) - (m2 * m2)) / (ml2 - ml1);
				}
				ec = 1d - .5 * one_es * Math.Log((1d - e) / (1d + e))/e;
				c = m1 * m1 + n * ml1;
				dd = 1d / n;
				rho0 = dd * ProjectorMath.SafeSqrt(c - n * ProjectorMath.Qsmall(Math.Sin(phi0), e, one_es));
			} else {
				if (secant) {
					// For the sphere, n is the mean of the two sines. For 30° and 60°: (0.5 +
					// 0.866) / 2 ≈ 0.683.
					n = .5 * (n + Math.Sin(phi2));
				}
				n2 = n + n;
				// c uses phi1's sine and cosine even for a secant cone; rho0 then places the
				// centre latitude relative to the apex.
				c = cosphi * cosphi + n2 * sinphi;
				dd = 1d / n;
				rho0 = dd * ProjectorMath.SafeSqrt(c - n2 * Math.Sin(phi0));
			}
			Project = new Projection.Forward(ProjectAll);
			Deproject = new Projection.Inverse(DeprojectAll);
			SetTitle("Equal Area Conic");
		}

		private PointD ProjectAll(PointD lp) {
			double al;
			PointD xy = PointD.Empty;

			// sin(lp.phi)
			double rho = c - (IsEllipse ? n * ProjectorMath.Qsmall(Math.Sin(lp.Phi), e, one_es)
					: n2 * Math.Sin(lp.Phi));
			// A negative radicand means the latitude lies beyond what this cone can reach, so the
			// code throws rather than returning NaN.
			if (rho < 0.0) 
				throw new ToleranceException();
			rho = dd * ProjectorMath.SafeSqrt(rho);
			// Longitude is scaled by the cone constant. With n = 0.5, 90° of longitude becomes a
			// 45° angle on the map.
			lp.Lam = al = lp.Lam * n;
			xy.X = rho * Math.Sin(al);
			xy.Y = rho0 - rho * Math.Cos(lp.Lam);
			return xy;
		}

		
		#region IProjector Members

		/// <summary>
		/// Gets the type of projection.
		/// </summary>
		/// <value>The base type.</value>
		public override ProjectionBaseType BaseType {
			get { return ProjectionBaseType.Conic; }
		}

		/// <summary>
		/// Gets the projection center Latitude.
		/// </summary>
		/// <value>The center Latitude</value>
		public Latitude CenterLatitude {
			get { return base.CenterLatitude; }
		}

		/// <summary>
		/// Gets the projection center Longitude.
		/// </summary>
		/// <value>The center Longitude</value>
		public Longitude CenterLongitude {
			get { return base.CenterLongitude; }
		}

		/// <summary>
		/// Gets the projection conformity.
		/// </summary>
		/// <value>The conformity</value>
		public override ProjectionConformity Conformity {
			get { return ProjectionConformity.EqualArea; }
		}

		/// <summary>
		/// Gets the false easting.
		/// </summary>
		/// <value>The false easting</value>
		public Distance FalseEasting {
			get { return base.FalseEasting; }
		}

		/// <summary>
		/// Gets the false northing.
		/// </summary>
		/// <value>The false northing</value>
		public Distance FalseNorthing {
			get { return base.FalseNorthing; }
		}

		/// <summary>
		/// Gets the first standard parallel.
		/// </summary>
		/// <value>The first standard parallel</value>
		public Latitude FirstStandardParallel {
			get { return base.FirstStandardParallel; }
		}

		/// <summary>
		/// Gets the second standard parallel.
		/// </summary>
		/// <value>The second standard parallel</value>
		public Latitude SecondStandardParallel {
			get { return base.SecondStandardParallel; }
		}

		/// <summary>
		/// Gets the suitability of the projection (country,region,world).
		/// </summary>
		/// <value>The suitability</value>
		public override ProjectionSuitability Suitability {
			get { return ProjectionSuitability.ContinentOrOcean | ProjectionSuitability.MediumArea | ProjectionSuitability.RegionOrSea; }
		}

		/// <summary>
		/// Default 2SP EqualAreaConic
		/// </summary>
		public static readonly EqualAreaConic Default = new EqualAreaConic();
		#endregion
	}
}
