/*
 * Supplies stateless numeric helpers for map projections: longitude wrapping, authalic, conformal
 * and meridian-distance series, complex polynomial evaluation, rotated-pole transforms and guarded
 * inverse trigonometry. Most come in pairs where a setup method builds coefficients once and a
 * companion evaluates them per point: AuthalicSet feeds AuthalicLatitude, GaussInit feeds Gauss
 * and GaussInverse, MDistanceInit feeds MDistance and MDistanceInverse, pj_enfn feeds pj_mlfn and
 * pj_inv_mlfn, and TranslateInit feeds Translate and TranslateInverse. The inverse routines repeat
 * a forward formula toward a target, with a fixed pass limit and tolerance. The class keeps no
 * state beyond its constants and the coefficient objects the pairs pass between them.
 */
using System;

namespace Dradetro.TorveLin.Projections
{
    public static class ProjectorMath
    {
        #region Constants

        /// <summary>
        /// Below this magnitude, both SafeAtan2 arguments count as zero.
        /// </summary>
        private const double ATOL = 1e-50;
        private const double C00 = 1.0;
        private const double C02 = 0.25;
        private const double C04 = 0.046875;
        private const double C06 = 0.01953125;
        private const double C08 = 0.01068115234375;
        private const double C22 = 0.75;
        private const double C44 = 0.46875;
        private const double C46 = 0.013020833333333334;
        private const double C48 = 0.007120768229166667;
        private const double C66 = 0.3645833333333333;
        private const double C68 = 0.005696614583333333;
        private const double C88 = 0.3076171875;
        private const int EN_SIZE = 5;
        private const double EPS = 1e-07;
        private const double EPS10 = 1e-10;
        private const double EPS11 = 1e-11;
        private const double EPS5 = 1e-05;
        private const double EPS6 = 1e-06;
        private const double EPS7 = 1e-07;
        private const double EPS8 = 1e-08;
        private const double EPS9 = 1e-09;
        private const double FORTPI = 0.78539816339744831;
        private const double HALFPI = 1.57079632679489661;
        /// <summary>
        /// Pass limit for GaussInverse and MDistanceInverse, and the length of the series buffer in
        /// MDistanceInit; pj_inv_mlfn uses MAX_ITER_A instead.
        /// </summary>
        private const int MAX_ITER = 20;
        private const int MAX_ITER_A = 10;
        private const double ONEPI = 3.14159265358979324;
        private const double P00 = 0.333333333333333333;
        private const double P01 = 0.172222222222222222;
        private const double P02 = 0.102579365079365079;
        private const double P10 = 0.063888888888888888;
        private const double P11 = 0.066402116402116402;
        private const double P20 = 0.016415012942191543;
        private const double PI = 3.14159265358979324;
        /// <summary>
        /// Slightly larger than ONEPI, so AdjustLongitude returns inputs of magnitude up to SPI
        /// unchanged, including exactly ONEPI.
        /// </summary>
        private const double SPI = 3.14159265359;
        private const double TOL = 1e-14;
        private const double TWOPI = 6.28318530717958648;

        #endregion

        #region Methods

        /// <summary>
        /// Shifts by π, removes whole turns with Floor and shifts back, giving a value in [-π, π).
        /// Example: 4.0 becomes 7.1416; one turn of 6.2832 is removed, leaving 0.8584; subtracting
        /// π gives -2.2832, the same direction as 4.0.
        /// </summary>
        public static double AdjustLongitude(double lon)
        {
            if (Math.Abs(lon) > SPI)
            {
                lon += ONEPI;
                lon -= TWOPI * Math.Floor((lon / TWOPI));
                lon -= ONEPI;
            }

            return lon;
        }

        /// <summary>
        /// Adds to beta a sine series in 2, 4 and 6 times beta, using the three coefficients from
        /// AuthalicSet; APA needs at least three entries.
        /// </summary>
        public static double AuthalicLatitude(double beta, double[] APA)
        {
            double d = beta + beta;

            return beta + APA[0] * Math.Sin(d) + APA[1] * Math.Sin(d + d) +
                APA[2] * Math.Sin(d + d + d);
        }

        /// <summary>
        /// Builds the three coefficients as power series in es. APA[0] takes es, es² and es³ terms,
        /// APA[1] takes es² and es³ terms, and APA[2] takes only the es³ term. With es = 0 all
        /// three are zero, and AuthalicLatitude returns beta unchanged.
        /// </summary>
        public static double[] AuthalicSet(double es)
        {
            double[] APA = new double[3];
            APA[0] = es * P00;
            double t = es * es;
            APA[0] += t * P01;
            APA[1] = t * P10;
            t *= es;
            APA[0] += t * P02;
            APA[1] += t * P11;
            APA[2] = t * P20;

            return APA;
        }

        /// <summary>
        /// Evaluates C[0]·z + C[1]·z² + … + C[n]·z^(n+1) by Horner's rule. There is no constant
        /// term, because the final step multiplies by z once more. Example with n = 1: the loop
        /// gives C[0] + z·C[1], and the final step gives z·C[0] + z²·C[1]. C needs n + 1 entries.
        /// </summary>
        public static Complex ComplexPolynomial(Complex z, Complex[] C, int n)
        {
            double dTemp;
            Complex sum = C[n];

            while (n-- > 0)
            {
                // dTemp keeps the old real part, because sum.R is overwritten before the imaginary
                // part of the complex product is formed.
                sum.R = C[n].R + (z.R * (dTemp = sum.R)) - (z.I * sum.I);
                sum.I = C[n].I + (z.R * sum.I) + (z.I * dTemp);
            }

            sum.R = (z.R * (dTemp = sum.R)) - (z.I * sum.I);
            sum.I = (z.R * sum.I) + (z.I * dTemp);

            return sum;
        }

        /// <summary>
        /// Runs two Horner passes at once. dersum builds the same value that ComplexPolynomial
        /// returns and is the return value. sum builds its derivative, C[0] + 2·C[1]·z + … +
        /// (n+1)·C[n]·z^n, which goes out through der. Example with n = 1: dersum ends as z·C[0] +
        /// z²·C[1], and der as C[0] + 2·C[1]·z.
        /// </summary>
        public static Complex ComplexPolynomialDerivitive(Complex z, Complex[] C, int n, ref Complex der)
        {
            double dTemp;
            Complex sum = new Complex(0, 0);
            bool fFirst = true;
            Complex dersum = C[n];

            while (n-- > 0)
            {
                // On the first pass the derivative starts from the leading coefficient. With n = 0
                // the loop never runs, sum stays zero, and der comes out as C[0].
                if (fFirst)
                {
                    fFirst = false;
                    sum = dersum;
                }
                else
                {
                    sum.R = dersum.R + (z.R * (dTemp = sum.R)) - (z.I * sum.I);
                    sum.I = dersum.I + (z.R * sum.I) + (z.I * dTemp);
                }

                dersum.R = C[n].R + (z.R * (dTemp = dersum.R)) - (z.I * dersum.I);
                dersum.I = C[n].I + (z.R * dersum.I) + (z.I * dTemp);
            }

            sum.R = dersum.R + (z.R * (dTemp = sum.R)) - (z.I * sum.I);
            sum.I = dersum.I + (z.R * sum.I) + (z.I * dTemp);

            dersum.R = (z.R * (dTemp = dersum.R)) - (z.I * dersum.I);
            dersum.I = (z.R * dersum.I) + (z.I * dTemp);

            der = sum;

            return dersum;
        }

        /// <summary>
        /// Finds the latitude whose Qsmall value equals qs. The start value asin(qs/2) is exact for
        /// a sphere, where Qsmall is 2·sin φ, so an eccentricity under EPS7 returns it directly.
        /// </summary>
        public static double FirstStandardParallel(double qs, double e, double one_es)
        {
            double phi1 = Math.Asin(0.5 * qs);

            if (e >= EPS7)
            {
                double sinph, cosph, con, com;
                int i = 15;
                double dphi;

                do
                {
                    sinph = Math.Sin(phi1);
                    cosph = Math.Cos(phi1);
                    con = e * sinph;
                    com = 1.0 - con * con;
                    // The bracket equals (qs − Qsmall(φ)) / one_es, so each step moves φ in
                    // proportion to the remaining difference. The loop stops once the step is at
                    // most EPS10 or after 15 passes, and returns the last estimate either way.
                    dphi = 0.5 * com * com / cosph * (qs / one_es - sinph / com +
                       0.5 / e * Math.Log((1.0 - con) / (1.0 + con)));
                    phi1 += dphi;
                } while ((Math.Abs(dphi) > EPS10) && (--i > 0));
            }

            return phi1;
        }

        /// <summary>
        /// Maps a latitude onto the Gauss conformal sphere with the constants from GaussInit, and
        /// scales longitude by C; it sets Phi and Lam on elp and returns it.
        /// </summary>
        public static PointD Gauss(PointD elp, Gauss en)
        {
            elp.Phi = 2.0 * Math.Atan(en.K * Math.Pow(Math.Tan(0.5 * elp.Phi + FORTPI), en.C) *
               srat(en.E * Math.Sin(elp.Phi), en.Ratexp)) - HALFPI;
            elp.Lam = en.C * elp.Lam;
            return elp;
        }

        /// <summary>
        /// Derives the Gauss sphere constants for origin latitude phi0: C from es and cos⁴ phi0,
        /// Ratexp as C·e/2, and K. K is chosen so that Gauss maps phi0 exactly to chi = asin(sin
        /// phi0 / C): putting phi0 into Gauss cancels K's denominator and leaves 2·atan(tan(chi/2 +
        /// π/4)) − π/2. chi and rc are returned through the ref parameters.
        /// </summary>
        public static Gauss GaussInit(double e, double phi0, ref double chi, ref double rc)
        {
            Gauss data = new Gauss();
            double es = e * e;
            data.E = e;
            double sphi = Math.Sin(phi0);
            double cphi = Math.Cos(phi0);
            // cphi now holds cos², so the later cphi·cphi is cos⁴.
            cphi *= cphi;
            rc = Math.Sqrt(1.0 - es) / (1.0 - es * sphi * sphi);
            data.C = Math.Sqrt(1.0 + es * cphi * cphi / (1.0 - es));
            chi = Math.Asin(sphi / data.C);
            data.Ratexp = 0.5 * data.C * e;
            data.K = Math.Tan(0.5 * chi + FORTPI) / (Math.Pow(Math.Tan(0.5 * phi0 + FORTPI), data.C) * srat(data.E * sphi, data.Ratexp));

            return data;
        }

        /// <summary>
        /// Undoes Gauss. Longitude is divided back by C, and z removes K and the power C; latitude
        /// is then refined by repeated substitution for at most MAX_ITER passes.
        /// </summary>
        public static PointD GaussInverse(PointD slp, Gauss en)
        {
            double z;

            slp.Lam /= en.C;
            z = Math.Pow(Math.Tan(0.5 * slp.Phi + FORTPI) / en.K, 1.0 / en.C);

            int i = MAX_ITER;
            for (; i > 0; --i)
            {
                double phi = 2.0 * Math.Atan(z * srat(en.E * Math.Sin(slp.Phi), -0.5 * en.E)) - HALFPI;

                if (Math.Abs(phi - slp.Y) < TOL)
                    break;

                slp.Phi = phi;
            }

            // i reaches zero only when every pass ran without the tolerance break, so a latitude
            // that does not settle throws ToleranceException instead of returning an estimate. A
            // break on the last pass leaves i at 1.
            if (i == 0)
            {
                throw new ToleranceException();
            }

            return slp;
        }

        public static double Hypotenuse(double x, double y)
        {
            return SafeSqrt(x * x + y * y);
        }

        /// <summary>
        /// Changes the logarithm base; for example, Logb(8, 2) is 3.
        /// </summary>
        public static double Logb(double a, double newBase)
        {
            return Math.Log(a) / Math.Log(newBase);
        }

        /// <summary>
        /// Evaluates E·phi − ES·sin·cos/√(1 − ES·sin²) + sin·cos·Σ B[k]·sin^(2k). The Horner loop
        /// runs from the last B entry down to B[0]. The caller supplies sin and cos of phi, so they
        /// are not recomputed.
        /// </summary>
        public static double MDistance(double phi, double sphi, double cphi, MDistance b)
        {
            int count;
            double c = sphi * cphi;
            double s = sphi * sphi;
            double result = b.E * phi - b.ES * c / Math.Sqrt(1.0 - b.ES * s);
            double B = b.B[count = b.B.Length - 1];
            while (count > 0)
            {
                B = b.B[--count] + s * B;
            }
            return result + c * B;
        }

        /// <summary>
        /// Builds series terms F[i] in powers of es until subtracting a term no longer changes dif
        /// in double precision, or until MAX_ITER is reached. i is then the number of terms used
        /// and sets the size of B, and dif (1 minus those terms) is stored as the E coefficient.
        /// </summary>
        public static MDistance MDistanceInit(double es)
        {
            double[] F = new double[MAX_ITER];
            double es_pow = es;
            double numf = 1.0;
            double twon1 = 1.0;
            double denfi = 1.0;
            double denf = 1.0;
            double twon = 4.0;
            double dif, last;
            int i;

            F[0] = last = 1.0;
            dif = last;

            for (i = 1; i < MAX_ITER; ++i)
            {
                numf *= twon1 * twon1;
                double t = numf / (twon * denf * denf * twon1);
                F[i] = t * es_pow;
                dif -= F[i];
                es_pow *= es;
                twon *= 4.0;
                denf *= ++denfi;
                twon1 += 2.0;
                // Exact equality means the new term fell below the precision of dif, which ends
                // the series early.
                if (dif == last) break;
                last = dif;
            }

            MDistance distance = new MDistance(i, es, dif);

            // B[0] becomes the sum of the terms after F[0]. Each later B[j] subtracts one more
            // term and is scaled by the running ratio 2·4·…·2j over 3·5·…·(2j+1); for example,
            // B[1] is (B[0] − F[1])·2/3 and B[2] uses 8/15.
            distance.B[0] = dif = 1.0 - dif;
            numf = denf = 1.0;
            double numfi = 2.0;
            denfi = 3.0;

            for (int j = 1; j < i; ++j)
            {
                dif -= F[j];
                numf *= numfi;
                denf *= denfi;
                distance.B[j] = dif * numf / denf;
                numfi += 2.0;
                denfi += 2.0;
            }

            return distance;
        }

        /// <summary>
        /// Inverts MDistance, starting from phi = dist and stepping by the residual times t^1.5/(1
        /// − ES) on each pass. It returns as soon as a step is under TOL; after MAX_ITER passes it
        /// returns the last estimate without signalling, unlike GaussInverse.
        /// </summary>
        public static double MDistanceInverse(double dist, MDistance b)
        {
            double s, t;
            double k = 1.0 / (1.0 - b.ES);
            int i = MAX_ITER;
            double phi = dist;

            while ((i--) > 0)
            {
                s = Math.Sin(phi);
                t = 1.0 - b.ES * s * s;
                phi -= t = (MDistance(phi, s, Math.Cos(phi), b) - dist) * (t * Math.Sqrt(t)) * k;

                if (Math.Abs(t) < TOL)
                {
                    return phi;
                }
            }

            return phi;
        }

        /// <summary>
        /// With es = 0 this reduces to cos phi.
        /// </summary>
        public static double Msmall(double sinphi, double cosphi, double es)
        {
            return cosphi / Math.Sqrt(1.0 - es * sinphi * sinphi);
        }

        /// <summary>
        /// Computes five coefficients for pj_mlfn as nested polynomials in es. Only en[0] to en[4]
        /// are set and read; the other entries stay zero.
        /// </summary>
        internal static double[] pj_enfn(double es)
        {
            double t;
            double[] en = new double[40];

            en[0] = C00 - es * (C02 + es * (C04 + es * (C06 + es * C08)));
            en[1] = es * (C22 - es * (C04 + es * (C06 + es * C08)));
            en[2] = (t = es * es) * (C44 - es * (C46 + es * C48));
            en[3] = (t *= es) * (C66 - es * C68);
            en[4] = t * es * C88;

            return en;
        }

        /// <summary>
        /// Uses the same stepping scheme as MDistanceInverse but with the pj_enfn coefficients, at
        /// most MAX_ITER_A passes, the finer EPS11 tolerance, and SafeSqrt on the scale factor.
        /// </summary>
        internal static double pj_inv_mlfn(double arg, double es, double[] en)
        {
            double k = 1.0 / (1.0 - es);
            double s;
            double phi = arg;

            for (int i = MAX_ITER_A; i > 0; --i)
            {
                double sinphi = Math.Sin(phi);
                s = 1.0 - es * sinphi * sinphi;
                phi -= s = (pj_mlfn(phi, sinphi, Math.Cos(phi), en) - arg) * (s * SafeSqrt(s)) * k;
                if (Math.Abs(s) < EPS11)
                {
                    return phi;
                }
            }

            return phi;
        }

        internal static double pj_mlfn(double phi, double sphi, double cphi, double[] en)
        {
            // cphi must take the product before sphi is squared, giving sin·cos and sin² for the
            // nested polynomial.
            cphi *= sphi;
            sphi *= sphi;

            return (en[0] * phi - cphi * (en[1] + sphi * (en[2] + sphi * (en[3] + sphi * en[4]))));
        }

        /// <summary>
        /// Below EPS7 eccentricity, the logarithmic form is replaced by its spherical value 2·sin
        /// φ, which avoids the 0.5/e division.
        /// </summary>
        public static double Qsmall(double sinphi, double e, double one_es)
        {
            if (e >= EPS7)
            {
                double con = e * sinphi;
                return (one_es * (sinphi / (1.0 - con * con) -
                   0.5 / e * Math.Log((1.0 - con) / (1.0 + con))));
            }
            else
            {
                return (sinphi + sinphi);
            }
        }

        /// <summary>
        /// Math.Acos returns NaN outside [-1, 1], so such inputs are clamped to the nearest end: 0
        /// for v above 1 and π for v below −1. A NaN input fails the v ≥ 0 test and yields π.
        /// </summary>
        public static double SafeAcos(double v)
        {
            double r = Math.Acos(v);

            if (!Double.IsNaN(r))
            {
                return r;
            }

            if (v >= 0.0)
            {
                return 0.0;
            }

            return ONEPI;
        }

        /// <summary>
        /// Clamps the same way as SafeAcos: ±π/2 by sign, and a NaN input yields −π/2.
        /// </summary>
        public static double SafeAsin(double v)
        {
            double r = Math.Asin(v);

            if (!Double.IsNaN(r))
            {
                return r;
            }

            if (v >= 0.0)
            {
                return HALFPI;
            }

            return -HALFPI;
        }

        public static double SafeAtan2(double n, double d)
        {
            // When both arguments are below ATOL, the angle is taken as 0.
            if ((Math.Abs(n) < ATOL) && (Math.Abs(d) < ATOL))
            {
                return 0;
            }

            return Math.Atan2(n, d);
        }

        public static double SafeSqrt(double v)
        {
            // Zero, negative and NaN inputs all return 0, so a slightly negative rounding result
            // gives 0 instead of NaN.
            if (v > 0.0)
            {
                return Math.Sqrt(v);
            }

            return 0.0;
        }

        /// <summary>
        /// Finds the latitude whose Tsmall value equals ts by repeated substitution. It starts from
        /// the spherical value π/2 − 2·atan(ts) and stops when the change is at most EPS10 or after
        /// 15 passes.
        /// </summary>
        public static double SecondStandardParallel(double ts, double e)
        {
            double dphi;
            double halfe = 0.5 * e;
            double phi = HALFPI - 2.0 * Math.Atan(ts);
            int i = 15;
            do
            {
                double con = e * Math.Sin(phi);
                dphi = HALFPI - 2.0 * Math.Atan(ts * Math.Pow((1.0 - con) /
                   (1.0 + con), halfe)) - phi;
                phi += dphi;
            } while (Math.Abs(dphi) > EPS10 && --i > 0);
            return phi;
        }

        private static double srat(double esinp, double exp)
        {
            return Math.Pow((1.0 - esinp) / (1.0 + esinp), exp);
        }

        /// <summary>
        /// Gives the reciprocal of Tsmall for the same arguments: tan(π/4 + φ/2) is 1/tan(π/4 −
        /// φ/2), and the eccentricity factor is multiplied here instead of divided.
        /// </summary>
        public static double Ssmall(double phi, double sinphi, double e)
        {
            sinphi *= e;
            return Math.Tan(0.5 * (HALFPI + phi)) * Math.Pow((1.0 - sinphi) / (1.0 + sinphi), 0.5 * e);
        }

        /// <summary>
        /// Rotates latitude and longitude into the frame chosen by TranslateInit; x holds the new
        /// longitude and y the new latitude. A Mode other than the three handled values yields (0,
        /// 0).
        /// </summary>
        public static PointD Translate(PointD lp, Trans en)
        {
            double x = 0, y = 0;
            double cosphi = Math.Cos(lp.Phi);
            double coslam = Math.Cos(lp.Lam);

            switch (en.Mode)
            {
                case (int)TransTypes.NormalizerPlus:
                    double tsin = Math.Sin(lp.Phi);
                    y = Math.Asin(en.Sinal * tsin - en.Cosal * cosphi * coslam);
                    x = AdjustLongitude(Math.Atan2(cosphi * Math.Sin(lp.Lam), en.Sinal *
                       cosphi * coslam + en.Cosal * tsin) + en.Beta);
                    break;

                case (int)TransTypes.CenterMeridian:
                    y = Math.Asin(-cosphi * Math.Sin(lp.Lam));
                    x = Math.Atan2(-coslam, Math.Tan(lp.Phi));
                    break;

                case (int)TransTypes.CylandrilizeAtNormal:
                    y = Math.Asin(-cosphi * Math.Sin(lp.Lam));
                    x = Math.Atan2(Math.Tan(lp.Phi), coslam);
                    break;
            }

            return new PointD(x, y);
        }

        /// <summary>
        /// alpha and beta within 1e-12 of the special cases select the shorter formulas. Both zero
        /// gives CenterMeridian, alpha zero with beta at π/2 gives CylandrilizeAtNormal, and
        /// anything else gives the general rotation.
        /// </summary>
        public static Trans TranslateInit(double alpha, double beta)
        {
            Trans data = new Trans();

            data.Mode = (int)TransTypes.NormalizerPlus;

            if (Math.Abs(alpha) < 1e-12)
            {
                if (Math.Abs(beta) < 1e-12)
                {
                    data.Mode = (int)TransTypes.CenterMeridian;
                }
                else if (Math.Abs(beta - HALFPI) < 1e-12)
                {
                    data.Mode = (int)TransTypes.CylandrilizeAtNormal;
                }
            }

            // Sinal, Cosal and Beta are filled only for the general rotation, which is the only
            // mode whose formulas read them.
            if (data.Mode == (int)TransTypes.NormalizerPlus)
            {
                data.Sinal = Math.Sin(alpha);
                data.Cosal = Math.Cos(alpha);
                data.Beta = beta;

            }

            return data;
        }

        public static PointD TranslateInverse(PointD lp, Trans en)
        {
            double x = 0, y = 0;
            double cosphi = Math.Cos(lp.Phi);
            double coslam = Math.Cos(lp.Lam);

            switch (en.Mode)
            {
                case (int)TransTypes.NormalizerPlus:
                    // Beta is removed from longitude before the rotation, reversing Translate,
                    // which adds it after.
                    coslam = Math.Cos(lp.Lam -= en.Beta);
                    double tsin = Math.Sin(lp.Phi);
                    y = Math.Asin(en.Sinal * tsin + en.Cosal * cosphi * coslam);
                    x = Math.Atan2(cosphi * Math.Sin(lp.Lam), en.Sinal * cosphi *
                       coslam - en.Cosal * tsin);
                    break;

                case (int)TransTypes.CenterMeridian:
                    y = cosphi * coslam;
                    x = Math.Atan2(-Math.Sin(lp.Lam), Math.Tan(lp.Phi));
                    break;

                case (int)TransTypes.CylandrilizeAtNormal:
                    y = cosphi * Math.Sin(lp.Lam);
                    x = Math.Atan2(coslam, Math.Tan(lp.Phi));
                    break;
            }

            return new PointD(x, y);
        }

        #endregion

        #region Solvers

        public static double Tsmall(double phi, double sinphi, double e)
        {
            sinphi *= e;
            return Math.Tan(0.5 * (HALFPI - phi)) / Math.Pow((1.0 - sinphi) / (1.0 +
               sinphi), 0.5 * e);
        }

        #endregion
    }

    /// <summary>
    /// E holds the constant that MDistance multiplies by phi, as computed in MDistanceInit, and B
    /// holds as many coefficients as that series used.
    /// </summary>
    public struct MDistance
    {
        public double ES;
        public double E;
        public double[] B;

        public MDistance(int nb, double es, double e)
        {
            this.ES = es;
            this.E = e;

            this.B = new double[nb];
        }
    }
}
