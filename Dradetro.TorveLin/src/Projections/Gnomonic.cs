/*
 * Gnomonic projection on a sphere around a center point, in which every great circle maps to a
 * straight line. Initialize sorts the center latitude phi0 into a north polar, south polar,
 * equatorial or oblique aspect and caches its sine and cosine. Only after that does it assign the
 * Project and Deproject delegates, so both mapping methods rely on Mode, sinph0 and cosph0 being
 * set there. ProjectAll sends near-hemisphere points to the plane, and DeprojectAll turns plane
 * distance from the center back into angular distance.
 */
using System;

namespace Dradetro.TorveLin.Projections
{
    public sealed class Gnomonic : Projection
    {
        #region Public Constructors

        public Gnomonic()
                : this(Latitude.Empty, Longitude.Empty, Distance.Empty, Distance.Empty)
        { }

        public Gnomonic(Latitude centerLatitude, Longitude centerLongitude)
                : this(centerLatitude, centerLongitude, Distance.Empty, Distance.Empty)
        { }

        public Gnomonic(Latitude centerLatitude, Longitude centerLongitude, Distance falseEasting, Distance falseNorthing) :
                base(Latitude.Empty, Latitude.Empty, Latitude.Empty, centerLatitude, centerLongitude, falseEasting, falseNorthing, 1, 0, Ellipsoid.NormalSphere)
        {
        }

        #endregion

        #region Public Properties

        public override ProjectionBaseType BaseType
        {
            get { return ProjectionBaseType.Azimuthal; }
        }

        public Latitude CenterLatitude
        {
            get { return base.CenterLatitude; }
        }

        public Longitude CenterLongitude
        {
            get { return base.CenterLongitude; }
        }

        public override ProjectionConformity Conformity
        {
            get { return (ProjectionConformity.Perspective | ProjectionConformity.TrueDirection); }
        }

        public Distance FalseEasting
        {
            get { return base.FalseEasting; }
        }

        public Distance FalseNorthing
        {
            get { return base.FalseNorthing; }
        }

        public ProjectionAspect Mode
        {
            get { return base.Mode; }
        }

        public override ProjectionSuitability Suitability
        {
            get { return ProjectionSuitability.RegionOrSea; }
        }

        #endregion

        #region Protected Methods

        protected override void Initialize()
        {
            base.Initialize();

            // A phi0 within EPS10 of plus or minus HALFPI counts as a pole, and one within EPS10
            // of zero counts as the equator; anything else is oblique, and both mapping methods
            // switch on this Mode.
            if (Math.Abs(Math.Abs(phi0) - HALFPI) < EPS10)
            {
                this.SetMode(phi0 < 0 ? ProjectionAspect.SouthPolar : ProjectionAspect.NorthPolar);
            }
            else
            {
                this.SetMode(Math.Abs(phi0) < EPS10 ? ProjectionAspect.Equatorial : ProjectionAspect.Oblique);
            }

            this.sinph0 = Math.Sin(phi0);
            this.cosph0 = Math.Cos(phi0);

            Project = ProjectAll;
            Deproject = DeprojectAll;

            this.SetTitle("Gnomonic");
        }

        #endregion

        #region Private Members

        private PointD DeprojectAll(PointD xy)
        {
            PointD lp = PointD.Empty;

            // rh is the plane distance from the center, and atan(rh) is the angular distance c,
            // since a gnomonic point lies at tan(c). Because c stays below HALFPI, the square root
            // below gives cos c with the right sign.
            double rh = ProjectorMath.Hypotenuse(xy.X, xy.Y);

            double c;
            lp.Phi = c = Math.Atan(rh);

            double sinc = Math.Sin(c);
            double cosc = ProjectorMath.SafeSqrt(1.0 - sinc * sinc);
            // At the center the result is the center latitude with longitude 0. Returning here
            // also keeps the divisions by rh below from dividing by zero.
            if (Math.Abs(rh) <= EPS10)
            {
                lp.Phi = phi0;
                lp.Lam = 0.0;
                return lp;
            }

            // In the equatorial aspect, the plane point (1, 0) gives rh = 1 and c = pi/4, so
            // latitude is asin(0) = 0. Y and X then both become 0.707, and atan2 yields a
            // longitude of pi/4, undoing the ProjectAll example.
            switch (Mode)
            {
                case ProjectionAspect.NorthPolar:
                    lp.Phi = HALFPI - lp.Phi;
                    xy.Y = -xy.Y;
                    break;
                case ProjectionAspect.SouthPolar:
                    lp.Phi -= HALFPI;
                    break;
                case ProjectionAspect.Oblique:
                    lp.Phi = cosc * this.sinph0 + xy.Y * sinc * cosph0 / rh;
                    // Rounding can push the sine just past plus or minus 1; it is then clamped to
                    // the pole instead of being passed to asin.
                    if (Math.Abs(lp.Phi) < 1.0)
                        lp.Phi = ProjectorMath.SafeAsin(lp.Phi);
                    else
                        lp.Phi = lp.Phi > 0 ? HALFPI : -HALFPI;

                    // X and Y are rewritten into the numerator and denominator of the longitude's
                    // tangent, so the single atan2 after the switch serves every aspect.
                    xy.Y = (cosc - this.sinph0 * Math.Sin(lp.Phi)) * rh;
                    xy.X *= sinc * cosph0;
                    break;
                case ProjectionAspect.Equatorial:
                    lp.Phi = xy.Y * sinc / rh;
                    if (Math.Abs(lp.Phi) < 1.0) lp.Phi = ProjectorMath.SafeAsin(lp.Phi);
                    else lp.Phi = lp.Phi > 0 ? HALFPI : -HALFPI;
                    xy.Y = cosc * rh;
                    xy.X *= sinc;
                    break;
            }
            lp.Lam = ProjectorMath.SafeAtan2(xy.X, xy.Y);

            return lp;
        }

        private PointD ProjectAll(PointD lp)
        {
            PointD xy = PointD.Empty;

            double sinphi = Math.Sin(lp.Phi);
            double cosphi = Math.Cos(lp.Phi);
            double cosldiff = Math.Cos(lp.Lam);

            // This switch leaves in Y the cosine of the angular distance from the center, and it
            // uses Lam directly as the longitude difference from the center.
            switch (Mode)
            {
                case ProjectionAspect.NorthPolar:
                    xy.Y = sinphi;
                    break;
                case ProjectionAspect.SouthPolar:
                    xy.Y = -sinphi;
                    break;
                case ProjectionAspect.Oblique:
                    xy.Y = this.sinph0 * sinphi + this.cosph0 * cosphi * cosldiff;
                    break;
                case ProjectionAspect.Equatorial:
                    xy.Y = cosphi * cosldiff;
                    break;
            }

            // A point more than 90 degrees from the center lies in the far hemisphere, which has
            // no image on the plane, so it is returned as a failed point.
            if (xy.Y < -EPS10)
                return new PointD(double.NaN, double.NaN);

            // A point 90 degrees from the center gives a Y near zero. It is replaced by 1e-7, so
            // the reciprocal stays finite (about 1e7).
            if (Math.Abs(xy.Y) <= EPS10)
                xy.Y = 0.0000001;

            // Dividing by cos c scales both coordinates out to the tangent plane. With the
            // equatorial aspect, phi = 0 and Lam = pi/4, cos c = 0.707, so Y = 1.414 and X = 1.414
            // * 0.707 = 1, and the final Y = 1.414 * sin 0 = 0, giving (1, 0).
            xy.Y = 1.0 / xy.Y;
            xy.X = xy.Y * cosphi * Math.Sin(lp.Lam);

            switch (Mode)
            {
                case ProjectionAspect.NorthPolar:
                    // Negating the cosine flips north-polar Y, so points with Lam = 0 fall below
                    // the center.
                    cosldiff = -cosldiff;
                    xy.Y *= (cosphi * cosldiff);
                    break;
                case ProjectionAspect.SouthPolar:
                    xy.Y *= (cosphi * cosldiff);
                    break;
                case ProjectionAspect.Oblique:
                    xy.Y *= (this.cosph0 * sinphi - this.sinph0 * cosphi * cosldiff);
                    break;
                case ProjectionAspect.Equatorial:
                    xy.Y *= (sinphi);
                    break;
            }

            return xy;
        }

        /// <summary>
        /// Sine and cosine of phi0, cached by Initialize for the oblique formulas.
        /// </summary>
        private double cosph0;
        private double sinph0;

        #endregion

        #region Public Members
        public static readonly Gnomonic Default = new Gnomonic();
        #endregion
    }
}
