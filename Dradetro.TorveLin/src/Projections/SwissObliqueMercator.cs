/*
 * Implements the Swiss oblique Mercator on the Bessel 1841 ellipsoid. The constructor derives the
 * constants c, K, kR, sinp0 and cosp0 from the center latitude phi0. ProjectAll maps the geodetic
 * latitude onto a sphere, rotates about the center, and applies Mercator with radius kR.
 * DeprojectAll reverses the Mercator step and the rotation, then recovers the geodetic latitude
 * with a Newton iteration. Unlike Orthographic, this class sets the Project and Deproject
 * delegates directly in the constructor.
 */
using System;

namespace Dradetro.TorveLin.Projections
{
    public class SwissObliqueMercator : Projection
    {
        private double c, cosp0, hlf_e, K, kR, sinp0;
        public static readonly SwissObliqueMercator DefaultSwissObliqueMercator = new SwissObliqueMercator();
        /// <summary>
        /// This is the cap on Newton steps in DeprojectAll. If they run out without converging, the
        /// result stays PointD.Empty.
        /// </summary>
        private static int NITER = 6;

        public SwissObliqueMercator() : this(Latitude.Empty, Longitude.Empty, Distance.Empty, Distance.Empty)
        {
        }

        public SwissObliqueMercator(Latitude centerLatitude, Longitude centerLongitude)
            : this(centerLatitude, centerLongitude, Distance.Empty, Distance.Empty)
        {
        }

        public SwissObliqueMercator(Latitude centerLatitude, Longitude centerLongitude, Distance falseEasting,
                                    Distance falseNorthing)
            : base(
                Latitude.Empty, Latitude.Empty,
                Latitude.Empty, centerLatitude,
                centerLongitude, falseEasting,
                falseNorthing, 1.0, 0.0,
                Ellipsoid.Bessel1841)
        {
            double sp0, cp, phip0;

            /* ellipsoid */
            hlf_e = 0.5*e;
            // cp becomes cos² phi0, so c = sqrt(1 + es·cos⁴phi0·rone_es). At a pole c is 1.
            cp = Math.Cos(phi0);
            cp *= cp;
            c = Math.Sqrt(1 + es*cp*cp*rone_es);
            sp0 = Math.Sin(phi0);
            // sinp0 is the center's sine on the sphere, and sp0 is then reused as e·sin(phi0) for
            // the log term and kR.
            cosp0 = Math.Cos(phip0 = ProjectorMath.SafeAsin(sinp0 = sp0/c));
            sp0 *= e;
            // K is the offset that makes ProjectAll send phi0 to the sphere latitude phip0.
            K = Math.Log(Math.Tan(FORTPI + 0.5*phip0)) - c*(Math.Log(Math.Tan(FORTPI + 0.5*phi0)) -
                                                            hlf_e*Math.Log((1.0 + sp0)/(1.0 - sp0)));
            kR = k0*Math.Sqrt(one_es)/(1.0 - sp0*sp0);

            Project = ProjectAll;
            Deproject = DeprojectAll;
            SetTitle("Swiss Oblique Mercator For CH1903");
        }

        private PointD DeprojectAll(PointD xy)
        {
            PointD lp = PointD.Empty;
            double n, con;

            // This is the inverse Mercator: y/kR gives the oblique latitude and x/kR gives the
            // oblique longitude.
            double phip = 2d*(Math.Atan(Math.Exp(xy.Y/kR)) - FORTPI);
            double lamp = xy.X/kR;
            double cp = Math.Cos(phip);
            // The "+" inverts the "-" rotation in ProjectAll.
            double phip_tmp = ProjectorMath.SafeAsin(cosp0*Math.Sin(phip) + sinp0*cp*Math.Cos(lamp));
            double lamp_tmp = ProjectorMath.SafeAsin(cp*Math.Sin(lamp)/Math.Cos(phip_tmp));
            // Despite its name, lam is the negated isometric latitude target that the loop solves
            // for, not a longitude.
            double lam = (K - Math.Log(Math.Tan(FORTPI + 0.5*phip_tmp)))/c;
            double phi = phip_tmp;

            int i;
            for (i = NITER; i > 0; --i)
            {
                con = e*Math.Sin(phi);
                // Each step is a Newton update: f is lam plus the ellipsoidal isometric latitude,
                // and the last three factors form 1/f'.
                n = (lam + Math.Log(Math.Tan(FORTPI + 0.5*phi)) - hlf_e*Math.Log((1.0 + con)/(1.0 - con)))*
                    (1.0 - con*con)*Math.Cos(phi)*rone_es;
                phi -= n;
                if (Math.Abs(n) < EPS10)
                {
                    break;
                }
            }

            // only set the Phi and Lam property when the iteration converged
            if (i > 0)
            {
                lp.Phi = phi;
                // Dividing by c undoes the longitude scaling in ProjectAll.
                lp.Lam = lamp_tmp/c;
            }

            return lp;
        }

        private PointD ProjectAll(PointD lp)
        {
            PointD xy = PointD.Empty;
            // This converts the geodetic latitude to the sphere latitude via c and K, mirroring
            // the constructor's K formula.
            double phip = 2d*Math.Atan(Math.Exp(c*
                                                (Math.Log(Math.Tan(FORTPI + 0.5*lp.Phi)) -
                                                 hlf_e*Math.Log((1.0 + e*Math.Sin(lp.Phi))/(1.0 - e*Math.Sin(lp.Phi)))) +
                                                K)) - HALFPI;
            double lamp = c*lp.Lam;
            double cp = Math.Cos(phip);
            // This rotates into the oblique frame centered on phi0.
            double phip_tmp = ProjectorMath.SafeAsin(cosp0*Math.Sin(phip) - (sinp0*cp)*Math.Cos(lamp));
            double lamp_tmp = ProjectorMath.SafeAsin(cp*Math.Sin(lamp)/Math.Cos(phip_tmp));
            xy.X = kR*lamp_tmp;
            xy.Y = kR*Math.Log(Math.Tan(FORTPI + 0.5*phip_tmp));

            return xy;
        }

        public override ProjectionBaseType BaseType
        {
            get { return ProjectionBaseType.Undefined; }
        }

        public Latitude CenterLatitudeSwissObliqueMercator
        {
            get { return CenterLatitude; }
        }

        public Longitude CenterLongitudeSwissObliqueMercator
        {
            get { return CenterLongitude; }
        }

        public override ProjectionConformity Conformity
        {
            get { return ProjectionConformity.Undefined; }
        }

        public Distance FalseEastingSwissObliqueMercator
        {
            get { return FalseEasting; }
        }

        public Distance FalseNorthingSwissObliqueMercator
        {
            get { return FalseNorthing; }
        }

        public override ProjectionSuitability Suitability
        {
            get { return ProjectionSuitability.Undefined; }
        }
    }
}
