/*
 * Eckert VI projection built on the Sinusoidal base with a normal sphere and two fixed shape
 * parameters; the shorter constructors default the longitude and false offsets to Empty, and
 * Initialize adds the title.
 */
namespace Dradetro.TorveLin.Projections
{
    public sealed class EckertVI : Sinusoidal
    {
      

        public EckertVI()
            : this(Longitude.Empty, Distance.Empty, Distance.Empty)
        {

        }
   
        public EckertVI(Longitude centerLongitude):
            this(centerLongitude, Distance.Empty, Distance.Empty)
        {

        }

        public EckertVI(Longitude centerLongitude, Distance falseEasting, Distance falseNorthing):
            base(centerLongitude, falseEasting, falseNorthing, Ellipsoid.NormalSphere, 1, 2.5707963267948966)
        {

        }

        protected override void Initialize()
        {
            base.Initialize();
            SetTitle("Eckert VI");
        }

        /// <summary>
        /// Shared instance from the parameterless constructor.
        /// </summary>
        public static EckertVI DefaultEckertIV = new EckertVI();
    }
}
