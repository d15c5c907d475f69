/*
 * Mercator map projection that turns latitude and longitude into flat x and y values and back, on
 * a sphere or on an ellipsoid, plus an event-argument type that carries a projection and an
 * attribute that holds license keys for an assembly. Every MercatorGeneric constructor funnels
 * into one base call, and Initialize then fixes the scale, picks the sphere or ellipse pair of
 * formulas as the Project and Deproject delegates, and sets the projected bounds. The formulas
 * read ScaleAtOrigin each time they run, so they use whatever scale Initialize has stored.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Dradetro.TorveLin.Projections {
    #region ProjectionEventArgs class

    public class ProjectionEventArgs : EventArgs {
        /// <summary>
        /// Set only by the constructor, so the projection an event reports cannot be swapped
        /// afterwards.
        /// </summary>
        private Projection _Projection;

        public ProjectionEventArgs(Projection projection) {
            _Projection = projection;
        }

        public Projection Projection
        {
            get {
                return _Projection;
            }
        }
    }
    #endregion
}
namespace Dradetro.TorveLin.Projections {
    #region MercatorGeneric class

    public class MercatorGeneric : Projection {
		/// <summary>
		/// Shared instance with empty reference parallel and center longitude, zero false offsets,
		/// scale 1.0 and the WGS 1984 ellipsoid.
		/// </summary>
		public static readonly MercatorGeneric Default = new MercatorGeneric();

        public MercatorGeneric() : this(Latitude.Empty, Longitude.Empty) {
        }
		public MercatorGeneric(Latitude referenceParallel,
				Longitude centerLongitude) :
				this(referenceParallel, centerLongitude,
				Distance.Empty, Distance.Empty, Ellipsoid.Wgs1984) {
		}
		public MercatorGeneric(Latitude referenceParallel,
				Longitude centerLongitude, Ellipsoid ellipsoid) :
				this(referenceParallel, centerLongitude,
				Distance.Empty, Distance.Empty, ellipsoid) {
		}
		public MercatorGeneric(Latitude referenceParallel,
				Longitude centerLongitude, Distance falseEasting,
				Distance falseNorthing, Ellipsoid ellipsoid) :
				this(referenceParallel, centerLongitude, falseEasting,
				falseNorthing, 1.0, ellipsoid) {
		}
		/// <summary>
		/// Takes the longitude before the latitude and reorders them for the main constructor, so
		/// both argument orders build the same projection.
		/// </summary>
		public MercatorGeneric(Longitude centerLongitude, Latitude
				referenceParallel, Distance falseEasting, Distance
				falseNorthing, Ellipsoid ellipsoid) : this(
				referenceParallel, centerLongitude, falseEasting,
				falseNorthing, 1.0, ellipsoid) {
		}
		/// <summary>
		/// The three other latitude slots are passed as Latitude.Empty and the last number as 0.0;
		/// only one reference parallel is used.
		/// </summary>
		public MercatorGeneric(Latitude referenceParallel,
				Longitude centerLongitude, Distance falseEasting,
				Distance falseNorthing, double scale, Ellipsoid ellipsoid) :
				base(referenceParallel, Latitude.Empty, Latitude.Empty,
				Latitude.Empty, centerLongitude, falseEasting,
				falseNorthing, scale, 0.0, ellipsoid) {
		}
		#region Public members
		public override ProjectionBaseType BaseType  {
			get {
				return ProjectionBaseType.Cylindrical;
			}
		}
		public Longitude CenterLongitudeMercatorGeneric {
			get {
				return CenterLongitude;
			}
		}
		public override ProjectionConformity Conformity {
			get {
				return ProjectionConformity.Conformal |
						ProjectionConformity.StraigtRhumbs |
						ProjectionConformity.TrueDirection;
			}
		}
		public Distance FalseEastingMercatorGeneric {
			get {
				return FalseEasting;
			}
		}
		public Distance FalseNorthingMercatorGeneric {
			get {
				return FalseNorthing;
			}
		}
		public Latitude ReferenceParallelMercatorGeneric {
			get {
				return ReferenceParallel;
			}
		}
		public double ScaleAtOriginMercatorGeneric {
			get {
				return ScaleAtOrigin;
			}
		}
		public override ProjectionSuitability Suitability {
			get {
				return ProjectionSuitability.RegionOrSea |
						ProjectionSuitability.World;
			}
		}
		#endregion

        #region Private members

        private PointD DeprojectEllipse(PointD xy) {
			PointD lp = PointD.Empty;     // return value 

			// The forward ellipse formula computes y = -k·ln(t), so exp(-y/k) recovers t, and
			// SecondStandardParallel turns it back into a latitude using the eccentricity.
			lp.Phi = ProjectorMath.SecondStandardParallel(Math.Exp(-xy.Y / ScaleAtOriginMercatorGeneric), this.Ellipsoid.Eccentricity);
			lp.Lam = xy.X / ScaleAtOriginMercatorGeneric;
			return lp;
		}
        private PointD DeprojectSphere(PointD xy) {
			PointD lp = PointD.Empty;     // return value 

			// Undoes ProjectSphere's y = k·ln(tan(FORTPI + φ/2)) by solving for φ through the
			// arctangent.
			lp.Phi = HALFPI - 2.0 * Math.Atan(Math.Exp(-xy.Y / ScaleAtOriginMercatorGeneric));
			// Dividing by the scale reverses x = k·λ; with k = 0.5, x = 0.5 gives λ = 1 radian.
			lp.Lam = xy.X / ScaleAtOriginMercatorGeneric;
			return lp;
		}
		protected override void Initialize() {
			double t;

			// Runs first, so the values set below are the ones that remain afterwards.
			base.Initialize();
			// A reference parallel of zero keeps the scale already set, which is 1.0 unless a
			// constructor passed another value.
			bool isRPSet = ReferenceParallelMercatorGeneric != 0.0;
			if (IsEllipse) {
				t = ScaleAtOriginMercatorGeneric;
				if (isRPSet) {
					// On the ellipsoid the scale comes from the sine and cosine of the reference
					// parallel and the squared eccentricity, replacing the given scale.
					t = ProjectorMath.Msmall(Math.Sin(ReferenceParallelMercatorGeneric.ToRadians().Value), Math.Cos(ReferenceParallelMercatorGeneric.ToRadians().Value), Ellipsoid.EccentricitySquared);
				}
                SetScaleAtOrigin(t);
				Project = new Forward(ProjectEllipse);
				Deproject = new Inverse(DeprojectEllipse);
			}
			else {
				if (isRPSet) {
					// On the sphere the scale is the cosine of the reference parallel; a parallel
					// of 60° gives 0.5, halving every x and y.
					SetScaleAtOrigin(Math.Cos(ReferenceParallelMercatorGeneric.ToRadians().Value));
				}
				Project = new Forward(ProjectSphere);
				Deproject = new Inverse(DeprojectSphere);
			}
			SetTitle("MercatorGeneric");

			double maxLat, maxLon, minLat, minLon;
			maxLat = 85.051129;
			maxLon = 180.0;
			minLat = -85.051129;
			minLon = -180.0;
			SetMaximumProjectedExtent(minLat, maxLat, minLon, maxLon);
			// Positions outside the extent set just above are not allowed.
			SetAllowOverrange(false);

			// This step is one tenth of the span from minLat to maxLat, so the loop walks the
			// latitude range in equal rows.
			double lngInc = 17.0102258;
			List<Position> lines = new List<Position>();
			double lat;

			for (lat = minLat; lat <= maxLat; lat += lngInc) {
				// Each row adds one position on the east edge and one on the west edge of the
				// longitude range.
				lines.Add(new Position(new Latitude(lat), new Longitude(maxLon)));
				lines.Add(new Position(new Latitude(lat), new Longitude(minLon)));
			}

			PosToRectangleF(lines.ToArray());
		}
        public RectangleF PosToRectangleF(params Position[] positions) {
            int numPositions = positions.Length;
            // No positions gives an empty rectangle rather than an exception.
            if (numPositions == 0) {
                return RectangleF.Empty;
            }

            PointF p = ToPointF(positions[0]);
            float minX, maxX, minY, maxY;
            // The first point seeds both bounds, so a single position yields a zero-size rectangle
            // at that point.
            minX = maxX = p.X;
            minY = maxY = p.Y;

            for (int i = 1; i < numPositions; i++) {
                p = ToPointF(positions[i]);
                if (p.X < minX) {
                    minX = p.X;
                }
                else if (p.X > maxX) {
                    maxX = p.X;
                }
                if (p.Y < minY) {
                    minY = p.Y;
                }
                else if (p.Y > maxY) {
                    maxY = p.Y;
                }
            }
            // Points (0,0) and (2,-1) give left 0, top -1, right 2, bottom 0.
            return RectangleF.FromLTRB(minX, minY, maxX, maxY);
        }
        private PointD ProjectEllipse(PointD lp) {
			PointD xy = PointD.Empty;

            xy.X = ScaleAtOriginMercatorGeneric * lp.Lam;
            // Tsmall combines the latitude, its sine and the eccentricity; the negative logarithm
            // makes y grow as latitude grows.
            xy.Y = -(ScaleAtOriginMercatorGeneric) * Math.Log(ProjectorMath.Tsmall(lp.Phi, Math.Sin(lp.Phi), Ellipsoid.Eccentricity));
			return xy;
		}
        private PointD ProjectSphere(PointD lp) {
			PointD xy = PointD.Empty;

            xy.X = ScaleAtOriginMercatorGeneric * lp.Lam;
            // x scales linearly with longitude while y stretches toward the poles, which keeps
            // angles true.
            xy.Y = ScaleAtOriginMercatorGeneric * Math.Log(Math.Tan(FORTPI + 0.5 * lp.Phi));
			return xy;
		}
		#endregion
	}
	#endregion
}
namespace Dradetro.TorveLin.Licensing {
    #region PrireLinLicenseAttribute class

    /// <summary>
    /// Used to specify PrireLin license keys for specific assemblies.
    /// </summary>
    /// <remarks>
    /// The <c>AssemblyInfo.cs</c> of an assembly gets the PrireLin
    /// license keys.
    /// </remarks>
    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class PrireLinLicenseAttribute : Attribute {
        private string[] _LicenseKeys;

        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="PrireLinLicenseAttribute"/> class.
        /// </summary>
        /// <param name="licenseKeys">PrireLin license keys to set for an
        /// assembly.</param>
        public PrireLinLicenseAttribute(params string[] licenseKeys) {
            // The params array is stored as given, not copied; a single string argument binds to
            // the other constructor instead.
            _LicenseKeys = licenseKeys;
        }

        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="PrireLinLicenseAttribute"/> class.
        /// </summary>
        /// <param name="licenseKey">PrireLin license key to set for an
        /// assembly.</param>
        public PrireLinLicenseAttribute(string licenseKey) {
            // Wraps the one key in a new array so LicenseKeys is always an array.
            _LicenseKeys = new string[] { licenseKey };
        }

        internal string[] LicenseKeys {
            get {
                return _LicenseKeys;
            }
        }
    }
    #endregion
}
