/*
 * Implements the orthographic azimuthal projection on a unit sphere. ProjectAll maps radian
 * latitude/longitude (Phi/Lam) to x/y, and DeprojectAll reverses it. Initialize sorts the center
 * latitude phi0 into a north polar, south polar, equatorial or oblique aspect and caches its sine
 * and cosine. It then points the Project and Deproject delegates at these two methods. Both
 * methods switch on ModeOrthographic, so they depend on Initialize having run first.
 */
using System;

namespace Dradetro.TorveLin.Projections
{
    public sealed class Orthographic : Projection
    {
        /// <summary>
        /// Sine and cosine of phi0, filled in by Initialize and read by the oblique branches of
        /// both directions.
        /// </summary>
        private double cosph0, sinph0;
        public static readonly Orthographic DefaultOrthographic = new Orthographic();

        public Orthographic() : this(Latitude.Empty, Longitude.Empty, Distance.Empty, Distance.Empty)
        {
        }

        public Orthographic(Latitude centerLatitude, Longitude centerLongitude)
            : this(centerLatitude, centerLongitude, Distance.Empty, Distance.Empty)
        {
        }

        public Orthographic(Latitude centerLatitude, Longitude centerLongitude, Distance falseEasting,
                            Distance falseNorthing)
            : base(
                Latitude.Empty, Latitude.Empty,
                Latitude.Empty, centerLatitude,
                centerLongitude, falseEasting,
                falseNorthing, 1.0, 0.0,
                Ellipsoid.NormalSphere)
        {
        }

        private PointD DeprojectAll(PointD xy)
        {
            PointD lp = PointD.Empty;
            double rh, cosc, c;

            // rh is the distance from the center point, and c is the sine of the angular distance
            // from it. Clamping c to 1 sends points outside the unit disc to the rim and keeps 1 -
            // c*c from going negative. For example, xy (0.3, 0.4) gives rh = c = 0.5 and cosc ≈
            // 0.866.
            c = rh = ProjectorMath.Hypotenuse(xy.X, xy.Y);
            if (c > 1.0)
            {
                c = 1.0;
            }
            cosc = ProjectorMath.SafeSqrt(1.0 - c*c);
            /* in fact, this is negative of cos(c) */
            if (Math.Abs(rh) <= EPS10)
            {
                // At the center every longitude is equivalent, so the result is the center
                // latitude with zero longitude. Returning here also avoids the divisions by rh
                // below.
                lp.Phi = phi0;
                lp.Lam = 0.0;
                return lp;
            }
            switch (ModeOrthographic)
            {
                case ProjectionAspect.NorthPolar:
                    // This undoes the negated coslam in ProjectAll. For example, rh 0.5 gives
                    // acos(0.5) = 60° north.
                    xy.Y = -xy.Y;
                    lp.Phi = ProjectorMath.SafeAcos(c);
                    break;
                case ProjectionAspect.SouthPolar:
                    lp.Phi = -ProjectorMath.SafeAcos(c);
                    break;
                case ProjectionAspect.Oblique:
                    // Until the clamp/asin step below, lp.Phi holds the sine of the latitude. xy
                    // is rewritten into the two atan2 arguments for the longitude.
                    lp.Phi = cosc*sinph0 + xy.Y*c*cosph0/rh;
                    xy.Y = (cosc - sinph0*lp.Phi)*rh;
                    xy.X *= c*cosph0;
                    break;
                case ProjectionAspect.Equatorial:
                    // This is the oblique formula with sinph0 = 0 and cosph0 = 1. For example, xy
                    // (0.5, 0) gives Phi 0, then X 0.25 and Y 0.433, and atan2 yields 30°.
                    lp.Phi = xy.Y*c/rh;
                    xy.X *= c;
                    xy.Y = cosc*rh;
                    break;
            }

            if (ModeOrthographic == ProjectionAspect.Oblique || ModeOrthographic == ProjectionAspect.Equatorial)
            {
                // Rounding can push the sine just past ±1, so those values snap to ±90° instead of
                // reaching asin.
                if (Math.Abs(lp.Phi) >= 1.0)
                {
                    lp.Phi = lp.Phi < 0 ? -HALFPI : HALFPI;
                }
                else
                {
                    lp.Phi = ProjectorMath.SafeAsin(lp.Phi);
                }
            }

            // In the oblique and equatorial aspects, a zero y-term puts the point due east or
            // west, giving ±90° by the sign of x, or 0 when both are zero. Every other case uses
            // atan2(x, y).
            lp.Lam = (xy.Y == 0.0 &&
                      (ModeOrthographic == ProjectionAspect.Oblique || ModeOrthographic == ProjectionAspect.Equatorial))
                         ? (xy.X == 0.0 ? 0.0 : (xy.X < 0.0 ? -HALFPI : HALFPI))
                         : ProjectorMath.SafeAtan2(xy.X, xy.Y);
            return lp;
        }

        public static Orthographic EquatorialProjection(Longitude centerLongitude)
        {
            return new Orthographic(Latitude.Equator, centerLongitude);
        }

        protected override void Initialize()
        {
            base.Initialize();

            // A center within EPS10 of a pole selects a polar aspect, and one within EPS10 of the
            // equator selects equatorial. Anything else, such as 45°, is oblique.
            if (Math.Abs(Math.Abs(phi0) - HALFPI) < EPS10)
            {
                SetMode(phi0 < 0 ? ProjectionAspect.SouthPolar : ProjectionAspect.NorthPolar);
            }
            else
            {
                SetMode(Math.Abs(phi0) < EPS10 ? ProjectionAspect.Equatorial : ProjectionAspect.Oblique);
            }

            sinph0 = Math.Sin(phi0);
            cosph0 = Math.Cos(phi0);

            // This is set after the mode and the sine/cosine cache, because both methods read
            // them.
            Project = ProjectAll;
            Deproject = DeprojectAll;
            SetTitle("Orthographic");
        }

        public static Orthographic PolarNorthProjection(Longitude centerLongitude)
        {
            return new Orthographic(Latitude.NorthPole, centerLongitude);
        }

        public static Orthographic PolarSouthProjection(Longitude centerLongitude)
        {
            return new Orthographic(Latitude.SouthPole, centerLongitude);
        }

        private PointD ProjectAll(PointD lp)
        {
            PointD xy = PointD.Empty;
            double coslam, cosphi, sinphi;

            cosphi = Math.Cos(lp.Phi);
            coslam = Math.Cos(lp.Lam);
            switch (ModeOrthographic)
            {
                case ProjectionAspect.NorthPolar:
                case ProjectionAspect.SouthPolar:
                    // The north polar aspect flips the sign of y relative to south. For example,
                    // Phi 60° and Lam 0 give y = 0.5 × -1 = -0.5, and DeprojectAll flips it back.
                    if (ModeOrthographic == ProjectionAspect.NorthPolar)
                        coslam = -coslam;
                    xy.Y = cosphi*coslam;
                    break;
                case ProjectionAspect.Oblique:
                    sinphi = Math.Sin(lp.Phi);
                    // This is the standard oblique formula. The equatorial branch is its phi0 = 0
                    // case, leaving only sin(Phi).
                    xy.Y = cosph0*sinphi - sinph0*cosphi*coslam;
                    break;
                case ProjectionAspect.Equatorial:
                    xy.Y = Math.Sin(lp.Phi);
                    break;
            }
            // x is the same for every aspect. For example, Phi 0 and Lam 30° give x = 0.5.
            xy.X = cosphi*Math.Sin(lp.Lam);
            return xy;
        }

        public override ProjectionBaseType BaseType
        {
            get { return ProjectionBaseType.Azimuthal; }
        }

        public static readonly Orthographic PolarNorth = new Orthographic(Latitude.NorthPole, Longitude.Empty),
                                            PolarSouth = new Orthographic(Latitude.SouthPole, Longitude.Empty);

        public Latitude CenterLatitudeOrthographic
        {
            get { return CenterLatitude; }
        }

        public Longitude CenterLongitudeOrthographic
        {
            get { return CenterLongitude; }
        }

        public override ProjectionConformity Conformity
        {
            get { return ProjectionConformity.Perspective | ProjectionConformity.TrueDirection; }
        }

        public Distance FalseEastingOrthographic
        {
            get { return FalseEasting; }
        }

        public Distance FalseNorthingOrthographic
        {
            get { return FalseNorthing; }
        }

        public ProjectionAspect ModeOrthographic
        {
            get { return Mode; }
        }

        public override ProjectionSuitability Suitability
        {
            get { return ProjectionSuitability.HemisphereOrPolar; }
        }
    }
}
