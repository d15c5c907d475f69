namespace Dradetro.TorveLin.Projections
{
    /// <summary>
    /// Represents a McBryde-Thomas Flat-Polar Sinusoidal projection.
    /// </summary>
    public sealed class McBrydeThomas : Sinusoidal
    {
        /// <summary>
        /// An empty McBrydeThomas object.
        /// </summary>
        public static McBrydeThomas Default = new McBrydeThomas();

        /// <summary>
        /// Initializes a new instance of the McBrydeThomas class.
        /// </summary>
        public McBrydeThomas() : this(Longitude.Empty, Distance.Empty, Distance.Empty) { }

        /// <summary>
        /// Initializes a new instance of the McBrydeThomas class.
        /// </summary>
        public McBrydeThomas(Longitude centerLongitude) : this(centerLongitude, Distance.Empty, Distance.Empty) { }

        /// <summary>
        /// Initializes a new instance of the McBrydeThomas class.
        /// </summary>
        public McBrydeThomas(Longitude centerLongitude, Distance falseEasting, Distance falseNorthing) : base(centerLongitude, falseEasting, falseNorthing, Dradetro.TorveLin.Ellipsoid.NormalSphere, 0.5, 1.7853981633974483) { }

        /// <summary>
        /// Calls the base initialization first; the title is set afterwards.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
            this.SetTitle("McBryde-Thomas Flat-Polar Sinusoidal");
        }
    }

    /// <summary>
    /// A mutable value type, so copies are independent and fields are updated in place.
    /// </summary>
    public struct Complex
    {
        public double R;
        public double I;

        public Complex(double r, double i)
        {
            R = r;
            I = i;
        }
    }
}
