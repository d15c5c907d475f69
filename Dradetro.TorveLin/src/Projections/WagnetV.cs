/*
 * Supplies two projections. WagnetV is a Mollweide variant that only supplies its own three
 * coefficients and title during initialization. TunisiaMiningGrid is a linear grid. Each of its
 * constructors fixes reference angles in gradians and a packed grid number, then calls Initialize.
 * Initialize unpacks that number into a false easting and northing in kilometres, runs the base
 * setup, and installs ProjectAll and DeprojectAll, which are inverses of each other, as the
 * forward and inverse delegates.
 */
using System;
using System.Xml;

namespace Dradetro.TorveLin.Projections
{
    #region Class WagnetV

    public class WagnetV : Mollweide
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="WagnetV"></see> class.
        /// </summary>
        public WagnetV() : this(Longitude.Empty, Distance.Empty, Distance.Empty)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WagnetV"></see> class.
        /// </summary>
        /// <param name="centerLongitude"> </param>
        public WagnetV(Longitude centerLongitude) : this(centerLongitude, Distance.Empty, Distance.Empty)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WagnetV"></see> class.
        /// </summary>
        /// <param name="falseEasting"> </param>
        /// <param name="falseNorthing"> </param>
        /// <param name="centerLongitude"> </param>
        public WagnetV(Longitude centerLongitude, Distance falseEasting, Distance falseNorthing)
            : base(centerLongitude, falseEasting, falseNorthing)
        {
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// The base setup runs before Setup and SetTitle, so the three coefficients are supplied to
        /// an already initialized Mollweide.
        /// </summary>
        protected override void Initialize()
        {
            // REFERENCE: http://mathworld.wolfram.com/WagnerProjections.html (5) and (7) at bottom.

            base.Initialize();

            Setup(0.90977, 1.65014, 3.00896);

            SetTitle("Wagner V");
        }

        #endregion
    }

    #endregion

    public sealed class TunisiaMiningGrid : Projection
    {
        /// <summary>
        /// Packed grid number: the thousands part is the false easting and the remainder is the
        /// false northing, so 270360 means 270 km and 360 km.
        /// </summary>
        private Int32 _gridNumber;
        private Double lam0g;
        private Double phi0g;

        /// <summary>
        /// Initialize is called only after the fields are set, because it reads _gridNumber.
        /// </summary>
        public TunisiaMiningGrid(Int32 gridNumber)
            : base(Latitude.Empty,
                Latitude.Empty,
                Latitude.Empty,
                new Latitude(34.937757),
                new Longitude(7.051005),
                Distance.Empty,
                Distance.Empty,
                1.0,
                0,
                Ellipsoid.Clarke1880IGN, false)
        {
            phi0g = 36.5964;
            lam0g = 7.83445;
            _gridNumber = gridNumber;

            Initialize();
        }

        public TunisiaMiningGrid(Latitude centerLatitude, Longitude centerLongitude,
                                 Distance falseEasting, Distance falseNorthing, Ellipsoid ellipsoid)
            :
                base(Latitude.Empty, Latitude.Empty, Latitude.Empty, centerLatitude, centerLongitude,falseEasting,
                     falseNorthing, 1.0, 0, ellipsoid)
        {
            phi0g = 36.5964;
            lam0g = 7.83445;
            var x = falseEasting.Value;
            var y = falseNorthing.Value;
            // Packs the offsets, so values 270 and 360 give 270360; Initialize then unpacks this
            // and replaces the offsets given to the base constructor.
            _gridNumber = (Int32) (x*1000.0 + y);

            Initialize();
        }

        /// <summary>
        /// Scales the grid coordinates down by 1000 and turns their distance from the 270/360
        /// origin into gradian offsets from lam0g and phi0g, returned in radians. For example,
        /// (280000, 370000) gives lam0g + 0.1285 and phi0g + 0.10015.
        /// </summary>
        private PointD DeprojectAll(PointD xy)
        {
            PointD lp = PointD.Empty;

            xy.X *= 0.001;
            xy.Y *= 0.001;

            // Y above 360 pairs with ProjectAll's latitude above phi0g, so both directions use the
            // same step.
            Double b = xy.Y > 360.0 ? 0.010015 : 0.01002;

            var latitude = Latitude.FromGradians(phi0g + (xy.Y - 360.0)*b);
            Radian phi = latitude.ToRadians();
            lp.Phi = phi.Value;
            lp.Lam = Longitude.FromGradians(lam0g + (xy.X - 270.0)*0.01285).ToRadians().Value;
            return lp;
        }

        protected override void Initialize()
        {
            // Integer division splits the number: 270360 gives fe 270 and fn (270.36 - 270) * 1000
            // = 360.
            var x = _gridNumber*0.001;
            var fe = (Double) (_gridNumber/1000);
            var fn = (x - fe)*1000;

            SetFalseEasting(Distance.FromKilometers(fe));
            SetFalseNorthing(Distance.FromKilometers(fn));

            // The base derives the false offsets it applies from the values set above.
            base.Initialize();

            // These are assigned after base.Initialize, so they are the delegates in effect once
            // it returns.
            Project = ProjectAll;
            Deproject = DeprojectAll;
        }

        protected override void OnReadXml(XmlReader reader)
        {
            // Only the grid number is restored; any other element is skipped so the reader still
            // advances past it.
            switch (reader.LocalName)
            {
                case "gridNumber":
                    _gridNumber = reader.ReadElementContentAsInt();
                    break;

                default:
                    reader.Skip();
                    break;
            }
        }

        protected override void OnWriteXml(XmlWriter writer)
        {
            // The element name comes from the nested constant, which has to match the literal that
            // OnReadXml checks.
            writer.WriteStartElement("torvelin", XmlTunisiaMiningGrid.GridNumberElement,
                                              "http://www.mapsuite.example/gml");
            writer.WriteValue(_gridNumber);
            writer.WriteEndElement();
        }

        /// <param name="lp"> </param>
        /// <returns></returns>
        private PointD ProjectAll(PointD lp)
        {
            // Reverse of DeprojectAll: the angles go to gradians, the step is picked by which side
            // of phi0g the latitude lies, and the offset in steps from 270/360 is scaled up by
            // 1000. For example, phi0g + 0.10015 gives Y 370000.
            var xy = PointD.Empty;

            lp.Phi = Latitude.FromRadians(lp.Phi).ToGradians();
            lp.Lam = Longitude.FromRadians(lp.Lam).ToGradians();

            Double b = lp.Phi > phi0g ? 0.010015 : 0.01002;

            xy.X = (270.0 + (lp.Lam - lam0g)/0.01285)*1000.0;
            xy.Y = (360.0 + (lp.Phi - phi0g)/b)*1000.0;
            return xy;
        }

        #region Public Properties

        /// <summary>
        /// Gets a value specifying the base type of this <see cref="Projection"></see>.
        /// </summary>
        /// <value></value>
        public override ProjectionBaseType BaseType
        {
            get { return ProjectionBaseType.PseudoCylindrical; }
        }

        /// <summary>
        /// Gets a value specifying the conformity of this <see cref="Projection"></see>.
        /// </summary>
        /// <value></value>
        public override ProjectionConformity Conformity
        {
            get { return ProjectionConformity.Undefined; }
        }

        public Int32 GridNumber
        {
            get { return _gridNumber; }
        }

        /// <summary>
        /// Gets a value specifying the suitability of this <see cref="Projection"></see>.
        /// </summary>
        /// <value></value>
        public override ProjectionSuitability Suitability
        {
            get { return ProjectionSuitability.Undefined; }
        }

        #endregion

        public static class XmlTunisiaMiningGrid
        {
            #region Constants

            public const String GridNumberElement = "gridNumber";

            #endregion
        }
    }
}
