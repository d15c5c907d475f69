/*
 * Projects and unprojects points on a sphere using a family of sinusoidal projections set by the
 * two shape values m and n. The constructor stores m and n and then calls Initialize. Initialize
 * runs Setup, which derives the scale factors C_x and C_y and binds ProjectSphere and
 * DeprojectSphere as the forward and inverse delegates.
 */
using System;

namespace Dradetro.TorveLin.Projections {
	/// <summary>
	/// Implments a General Sinusoidal projection
	/// </summary>
	public class Sinusoidal : Projection {

		private const double LOOP_TOL = 1e-7;
		private const int MAX_ITER = 8;

		private double C_x;
		private double C_y;
		private double m;
		private double n;

		protected Sinusoidal(Longitude centerLongitude, Distance falseEasting, Distance falseNorthing, Ellipsoid ellipsoid, double m, double n)
			: base(Latitude.Empty, Latitude.Empty, Latitude.Empty, Latitude.Empty, centerLongitude, falseEasting, falseNorthing, 1d, 0d, ellipsoid, false) {

			// m and n must be assigned before Initialize runs, because Setup divides by n and by m
			// + 1 to derive the scale factors.
			this.n = n;
			this.m = m;
			Initialize();
		}

		private PointD DeprojectSphere(PointD xy) {
			PointD lp = PointD.Empty;



			xy.Y /= C_y;
			// With m nonzero, the inverse solves m*y + sin y = n*sin(phi) for phi. With m zero
			// this reduces to sin y = n*sin(phi), and if n is also 1 the scaled y is the latitude
			// itself.
			lp.Phi = m != 0d ? ProjectorMath.SafeAsin((m * xy.Y + Math.Sin(xy.Y)) / n) : (n != 1d ? ProjectorMath.SafeAsin(Math.Sin(xy.Y) / n) : xy.Y);
			lp.Lam = xy.X / (C_x * (m + Math.Cos(xy.Y)));
			return lp;
		}

		protected override void Initialize() {
			base.Initialize();

			this.Setup();
			this.SetAllowOverrange(true);

			this.SetTitle("General Sinusoidal");
		}

		private PointD ProjectSphere(PointD lp) {
			PointD xy = PointD.Empty;

			if (m == 0d)
				lp.Phi = n != 1d ? ProjectorMath.SafeAsin(n * Math.Sin(lp.Phi)) : lp.Phi;
			else {
				double y = n * Math.Sin(lp.Phi);

				// Newton's method on m*phi + sin(phi) - y, starting from the input latitude. It
				// stops once a step falls below LOOP_TOL, or after MAX_ITER steps, and in both
				// cases keeps the last estimate.
				for (int i = MAX_ITER; i > 0; --i) {
					double t;
					lp.Phi -= ((t = (m * lp.Phi + Math.Sin(lp.Phi) - y) / (m + Math.Cos(lp.Phi)))) ;
					if (Math.Abs(t) < LOOP_TOL)
						break;
				}
			}
			xy.X = C_x * lp.Lam * (m + Math.Cos(lp.Phi));
			xy.Y = C_y * lp.Phi;

			return xy;
		}

		protected void Setup() {
			// For example, with m = 0 and n = 1: C_y = sqrt(1) = 1 and C_x = 1 / 1 = 1, so x =
			// lam*cos(phi) and y = phi.
			C_x = (C_y = ProjectorMath.SafeSqrt((m + 1d) / n)) / (m + 1d);
			Project = new Projection.Forward(ProjectSphere);
			Deproject = new Projection.Inverse(DeprojectSphere);
		}
		#region IProjector Members

		/// <summary>
		/// Type of projection (pseudocylindrical)
		/// </summary>
		public override ProjectionBaseType BaseType {
			get { return ProjectionBaseType.PseudoCylindrical; }
		}

		/// <summary>
		/// Projection center Latitude
		/// </summary>
		public Latitude CenterLatitudeSinusoidal {
			get { return base.CenterLatitude; }
		}

		/// <summary>
		/// Projection center Longitude
		/// </summary>
		public Longitude CenterLongitudeSinusoidal {
			get { return base.CenterLongitude; }
		}

		/// <summary>
		/// Projection conformity (equalarea)
		/// </summary>
		public override ProjectionConformity Conformity {
			get { return ProjectionConformity.EqualArea | ProjectionConformity.Equidistant; }
		}

		/// <summary>
		/// False easting
		/// </summary>
		public Distance FalseEastingSinusoidal {
			get { return base.FalseEasting; }
		}

		/// <summary>
		/// False northing
		/// </summary>
		public Distance FalseNorthingSinusoidal {
			get { return base.FalseNorthing; }
		}

		/// <summary>
		/// Projection suitability (country,region,world)
		/// </summary>
		public override ProjectionSuitability Suitability {
			get { return ProjectionSuitability.ContinentOrOcean | ProjectionSuitability.World; }
		}
		#endregion
	}
}
