/*
 * Wraps another projection so that it works in a rotated frame whose pole comes from one point,
 * from a point plus a skew angle, or from two points. Each constructor passes the wrapped
 * projection's lam0 and false metrics to the base. Init then stores the parameters and runs
 * Initialize, which derives the pole longitude lamp and the pole latitude alpha and installs
 * either the oblique or the transverse pair of methods. Projecting rotates latitude and longitude
 * first and then calls the wrapped projection; deprojecting calls the wrapped projection first and
 * then rotates back. The wrapped projection and the parameters are read and written as child XML
 * elements.
 */
using System;

using System.Xml;

namespace Dradetro.TorveLin.Projections
{
    public sealed class ObliqueTransformation : Projection
    {
        #region Static Properties

        /// <summary>
        /// Child element names shared by OnReadXml and OnWriteXml; if one changes, XML written
        /// under the old name no longer fills that field.
        /// </summary>
        public static class Xml
        {
            public const string ObliqueLatitudeOneElement = "obliqueLatitude1";
            public const string ObliqueLatitudeTwoElement = "obliqueLatitude2";
            public const string ObliqueLongitudeOneElement = "obliqueLongitude1";
            public const string ObliqueLongitudeTwoElement = "obliqueLongitude2";
            public const string SkewAngleElement = "skewAngle";
        }

        #endregion

        #region Private Variables

        /// <summary>
        /// Point one is the pole in the one-point form and the anchor in the skew and two-point
        /// forms.
        /// </summary>
        private Latitude _obliqueLatitude1;
        /// <summary>
        /// Empty unless the two-point constructor was used; if it is set, Initialize takes the
        /// two-point case.
        /// </summary>
        private Latitude _obliqueLatitude2;
        private Longitude _obliqueLongitude1;
        private Longitude _obliqueLongitude2;
        private Angle _skewAngle;
        /// <summary>
        /// Wrapped projection that does the planar step; both delegate pairs call through it.
        /// </summary>
        private Projection _projection;
        /// <summary>
        /// Set by Initialize: lamp is the rotated pole longitude in radians, and cphip and sphip
        /// are the cosine and sine of alpha, assigned only on the oblique path.
        /// </summary>
        private double cphip, lamp, sphip;

        #endregion

        #region Constructors

        /// <summary>
        /// Shared constructor body; it must store every field before calling Initialize, because
        /// Initialize reads all of them, including _projection.
        /// </summary>
        private void Init(
            Projection projection,
            Latitude obliqueLatitude1,
            Longitude obliqueLongitude1,
            Latitude obliqueLatitude2,
            Longitude obliqueLongitude2,
            Angle skewAngle)
        {
            _obliqueLatitude1 = obliqueLatitude1;
            _obliqueLongitude1 = obliqueLongitude1;
            _obliqueLatitude2 = obliqueLatitude2;
            _obliqueLongitude2 = obliqueLongitude2;
            _skewAngle = skewAngle;
            _projection = projection;

            Initialize();
        }

        /// <summary>
        /// One-point form: the point is used directly as the pole. The base receives empty
        /// latitudes, the wrapped projection's lam0 as longitude, its false metrics as distances,
        /// 1.0, 0.0, the normal sphere and false.
        /// </summary>
        public ObliqueTransformation(Projection projection, Latitude obliqueLatitude, Longitude obliqueLongitude)
            : base(Latitude.Empty, Latitude.Empty, Latitude.Empty, Latitude.Empty,
                Longitude.FromRadians(projection.lam0), Distance.FromMeters(projection._falseMetrics.X),
                    Distance.FromMeters(projection._falseMetrics.Y), 1.0, 0.0, Ellipsoid.NormalSphere, false)
        {
            Init(projection, obliqueLatitude, obliqueLongitude, Latitude.Empty, Longitude.Empty,
                Dradetro.TorveLin.Angle.Empty);
        }

        /// <summary>
        /// A skew angle whose DecimalDegrees is nonzero makes Initialize take the skew case, which
        /// comes before the two-point check.
        /// </summary>
        public ObliqueTransformation(Projection projection, Latitude obliqueLatitude, Longitude obliqueLongitude,
            Angle skewAngle)
            : base(Latitude.Empty, Latitude.Empty, Latitude.Empty, Latitude.Empty,
                Longitude.FromRadians(projection.lam0), Distance.FromMeters(projection._falseMetrics.X),
                    Distance.FromMeters(projection._falseMetrics.Y), 1.0, 0.0, Ellipsoid.NormalSphere, false)
        {
            Init(projection, obliqueLatitude, obliqueLongitude, Latitude.Empty, Longitude.Empty, skewAngle);
        }

        /// <summary>
        /// The two points are stored in the oblique fields, so ObliqueLatitude and ObliqueLongitude
        /// return point one here as well.
        /// </summary>
        public ObliqueTransformation(Projection projection, Latitude equitorialLatitudeOne, Longitude equitorialLongitudeOne,
            Latitude equitorialLatitudeTwo, Longitude equitorialLongitudeTwo)
            : base(Latitude.Empty, Latitude.Empty, Latitude.Empty, Latitude.Empty,
                Longitude.FromRadians(projection.lam0), Distance.FromMeters(projection._falseMetrics.X),
                    Distance.FromMeters(projection._falseMetrics.Y), 1.0, 0.0, Ellipsoid.NormalSphere, false)
        {
            Init(projection, equitorialLatitudeOne, equitorialLongitudeOne, equitorialLatitudeTwo, equitorialLongitudeTwo, Angle.Empty);
        }

        #endregion
        #region Public (Instance) Properties

        public override ProjectionBaseType BaseType
        {
            get { return ProjectionBaseType.Undefined; }
        }

        public override ProjectionConformity Conformity
        {
            get { return ProjectionConformity.Undefined; }
        }

        public Latitude EquitorialLatitudeOne
        {
            // Returns point one only when a second latitude is set, so in the one-point and skew
            // forms this is Empty.
            get { return _obliqueLatitude2.IsEmpty ? Latitude.Empty : _obliqueLatitude1; }
        }

        public Latitude EquitorialLatitudeTwo
        {
            get { return _obliqueLatitude2; }
        }

        public Longitude EquitorialLongitudeOne
        {
            // Same rule as the latitude: point one's longitude is returned only when a second
            // longitude is set.
            get { return _obliqueLongitude2.IsEmpty ? Longitude.Empty : _obliqueLongitude1; }
        }

        public Longitude EquitorialLongitudeTwo
        {
            get { return _obliqueLongitude2; }
        }

        public Latitude ObliqueLatitude
        {
            get { return _obliqueLatitude1; }
        }

        public Longitude ObliqueLongitude
        {
            get { return _obliqueLongitude1; }
        }

        public Angle SkewAngle
        {
            get { return _skewAngle; }
        }

        public override ProjectionSuitability Suitability
        {
            get { return ProjectionSuitability.Undefined; }
        }

        #endregion

        #region Internal (Instance) Methods

        /// <summary>
        /// Order of cases: skew first, then two points, then one point. The resulting alpha then
        /// decides which delegate pair is installed.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();

            // Copies the wrapped projection's overrange setting onto this projection.
            SetAllowOverrange(_projection.AllowOverrange);

            double alpha;

            // Skew case: the pole is found by turning from point one by the skew angle. For
            // example, with theta 0 the SafeAsin argument is just sin(alphastar), so alpha then
            // depends on the skew alone.
            if (_skewAngle.DecimalDegrees != 0.0)
            {
                double lambda = _obliqueLongitude1.ToRadians().Value;
                double theta = _obliqueLatitude1.ToRadians().Value;
                double alphastar = _skewAngle.ToRadians().Value;

                lamp = lambda + ProjectorMath.SafeAtan2(-Math.Cos(alphastar), -Math.Sin(alphastar) * Math.Sin(theta));
                alpha = ProjectorMath.SafeAsin(Math.Cos(theta) * Math.Sin(alphastar));
            }
            else if (!_obliqueLatitude2.IsEmpty || !_obliqueLongitude2.IsEmpty)
            {
                // Two-point case, taken when either second coordinate is set; lamp comes from both
                // points, and alpha comes from lamp and point one.
                double lambda = _obliqueLongitude1.ToRadians().Value;
                double theta = _obliqueLatitude1.ToRadians().Value;
                double alphap = _obliqueLongitude2.ToRadians().Value;
                double thetap = _obliqueLatitude2.ToRadians().Value;

                lamp = Math.Atan2(Math.Cos(theta) * Math.Sin(thetap) * Math.Cos(lambda) - Math.Sin(theta) * Math.Cos(thetap) * Math.Cos(alphap),
                     Math.Sin(theta) * Math.Cos(thetap) * Math.Sin(alphap) - Math.Cos(theta) * Math.Sin(thetap) * Math.Sin(lambda));
                alpha = Math.Atan(-Math.Cos(lamp - lambda) / Math.Tan(theta));
            }
            else
            {
                // One-point case: point one is the pole. For example, latitude 45 and longitude 30
                // give alpha of about 0.785 rad and lamp of about 0.524 rad.
                lamp = _obliqueLongitude1.ToRadians().Value;
                alpha = _obliqueLatitude1.ToRadians().Value;
            }

            // An alpha within EPS10 of zero selects the transverse methods, which are the oblique
            // formulas with sphip 0 and cphip 1 written out. For example, alpha 0.785 gives cphip
            // and sphip of about 0.7071 and selects the oblique pair.
            if (Math.Abs(alpha) > EPS10)
            {
                cphip = Math.Cos(alpha);
                sphip = Math.Sin(alpha);

                Project = new Forward(ProjectOblique);
                Deproject = new Inverse(DeprojectOblique);
            }
            else
            {
                Project = new Forward(ProjectTransverse);
                Deproject = new Inverse(DeprojectTransverse);
            }

            SetTitle("General Oblique Transformation");

            // The extent spans every latitude and 360 degrees of longitude placed around minus the
            // sum of the oblique and center longitudes. For example, 10 and 20 give -210 to 150.
            double lat = -90.0;
            double latax = 90.0;
            double longa = -(ObliqueLongitude.DecimalDegrees + CenterLongitude.DecimalDegrees) - 180.0;
            double longb = -(ObliqueLongitude.DecimalDegrees + CenterLongitude.DecimalDegrees) + 180.0;

            SetMaximumProjectedExtent(lat, latax, longa, longb);
        }

        /// <summary>
        /// Runs once per child element. A known name replaces one field, and any other element is
        /// skipped so the reader moves past it. The projection element is matched by a literal name
        /// rather than an Xml constant.
        /// </summary>
        protected override void OnReadXml(XmlReader reader)
        {
            switch (reader.LocalName)
            {
                case "projection":
                    _projection = Common.Deserialize(reader);
                    break;
                case Xml.ObliqueLatitudeOneElement:
                    _obliqueLatitude1 = new Latitude(reader);
                    break;
                case Xml.ObliqueLatitudeTwoElement:
                    _obliqueLatitude2 = new Latitude(reader);
                    break;
                case Xml.ObliqueLongitudeOneElement:
                    _obliqueLongitude1 = new Longitude(reader);
                    break;
                case Xml.ObliqueLongitudeTwoElement:
                    _obliqueLongitude2 = new Longitude(reader);
                    break;
                case Xml.SkewAngleElement:
                    _skewAngle = new Angle(reader);
                    break;
                default:
                    reader.Skip();
                    break;
            }
        }

        /// <summary>
        /// Writes the wrapped projection and then the five parameters in a fixed order, each in its
        /// own prefixed element; the second point and the skew are written even when Empty.
        /// </summary>
        protected override void OnWriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("torvelin", "projection", "http://www.prirelin.com/gml");
            _projection.WriteXml(writer);
            writer.WriteEndElement();

            writer.WriteStartElement("torvelin", Xml.ObliqueLatitudeOneElement, "http://www.prirelin.com/gml");
            _obliqueLatitude1.WriteXml(writer);
            writer.WriteEndElement();

            writer.WriteStartElement("torvelin", Xml.ObliqueLatitudeTwoElement, "http://www.prirelin.com/gml");
            _obliqueLatitude2.WriteXml(writer);
            writer.WriteEndElement();

            writer.WriteStartElement("torvelin", Xml.ObliqueLongitudeOneElement, "http://www.prirelin.com/gml");
            _obliqueLongitude1.WriteXml(writer);
            writer.WriteEndElement();

            writer.WriteStartElement("torvelin", Xml.ObliqueLongitudeTwoElement, "http://www.prirelin.com/gml");
            _obliqueLongitude2.WriteXml(writer);
            writer.WriteEndElement();

            writer.WriteStartElement("torvelin", Xml.SkewAngleElement, "http://www.prirelin.com/gml");
            _skewAngle.WriteXml(writer);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Inverse of ProjectOblique: the wrapped projection returns rotated coordinates, which are
        /// shifted by lamp and rotated back by alpha.
        /// </summary>
        private PointD DeprojectOblique(PointD xy)
        {
            PointD lp = _projection.Deproject(xy);

            // A NaN longitude from the wrapped projection is returned unchanged instead of being
            // rotated.
            if (!double.IsNaN(lp.Lam))
            {
                double cosphi, sinphi, coslam;

                lp.Lam = (double)(lp.Lam - lamp);
                coslam = Math.Cos(lp.Lam);
                // The sines and cosines are taken before lp.Phi is overwritten, because the
                // longitude line below still needs the unrotated latitude.
                sinphi = Math.Sin(lp.Phi);
                cosphi = Math.Cos(lp.Phi);

                lp.Phi = (double)ProjectorMath.SafeAsin(sphip * sinphi + cphip * cosphi * coslam);
                lp.Lam = (double)ProjectorMath.SafeAtan2(cosphi * Math.Sin(lp.Lam), sphip * cosphi * coslam - cphip * sinphi);
            }

            return lp;
        }

        /// <summary>
        /// Inverse of ProjectTransverse; it is installed when the absolute alpha is at most EPS10.
        /// </summary>
        private PointD DeprojectTransverse(PointD xy)
        {
            // Same flow as DeprojectOblique, with sphip 0 and cphip 1 folded into the formulas.
            PointD lp = _projection.Deproject(xy);

            if (!double.IsNaN(lp.Lam))
            {
                double cosphi, sinphi, coslam;

                lp.Lam = (double)(lp.Lam - lamp);
                coslam = Math.Cos(lp.Lam);
                sinphi = Math.Sin(lp.Phi);
                cosphi = Math.Cos(lp.Phi);

                lp.Phi = (double)ProjectorMath.SafeAsin(cosphi * coslam);
                lp.Lam = (double)ProjectorMath.SafeAtan2(cosphi * Math.Sin(lp.Lam), -sinphi);
            }

            return lp;
        }

        /// <summary>
        /// Rotates geographic coordinates into the oblique frame, adds lamp, passes the longitude
        /// through AdjustLongitude and hands the point to the wrapped projection.
        /// </summary>
        private PointD ProjectOblique(PointD lp)
        {
            double coslam, sinphi, cosphi;

            // Cached before lp.Lam is overwritten, so the latitude line works from the original
            // longitude.
            coslam = Math.Cos(lp.Lam);
            sinphi = Math.Sin(lp.Phi);
            cosphi = Math.Cos(lp.Phi);

            lp.Lam = (double)ProjectorMath.AdjustLongitude(ProjectorMath.SafeAtan2(cosphi * Math.Sin(lp.Lam), sphip * cosphi * coslam + cphip * sinphi) + lamp);
            lp.Phi = (double)ProjectorMath.SafeAsin(sphip * sinphi - cphip * cosphi * coslam);

            return _projection.Project(lp);
        }

        /// <summary>
        /// With sphip 0 and cphip 1, the longitude's second argument reduces to sin(lp.Phi) and the
        /// latitude to minus cosphi times coslam.
        /// </summary>
        private PointD ProjectTransverse(PointD lp)
        {
            double cosphi, coslam;

            cosphi = Math.Cos(lp.Phi);
            coslam = Math.Cos(lp.Lam);

            lp.Lam = (double)ProjectorMath.AdjustLongitude(ProjectorMath.SafeAtan2(cosphi * Math.Sin(lp.Lam), Math.Sin(lp.Phi)) + lamp);
            lp.Phi = (double)ProjectorMath.SafeAsin(-cosphi * coslam);

            return _projection.Project(lp);
        }

        #endregion
    }
}
