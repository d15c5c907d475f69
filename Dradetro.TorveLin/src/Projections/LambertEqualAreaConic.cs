/*
 * Sets up a Lambert equal-area conic projection on top of EqualAreaConic, anchored on the north or
 * south pole. Every constructor forwards to the seven-argument one, filling an unspecified center,
 * standard parallel and false easting and northing with Empty values and the ellipsoid with WGS
 * 1984. Initialize adds only the title.
 */
using System.Runtime;

namespace Dradetro.TorveLin.Projections
{
    public sealed class LambertEqualAreaConic : EqualAreaConic
    {
        /// <summary>
        /// Both defaults leave every parameter empty and differ only in the pole they hand to the
        /// base.
        /// </summary>
        public static readonly LambertEqualAreaConic DefaultNorth = new LambertEqualAreaConic(Latitude.Empty, false); 
        public static readonly LambertEqualAreaConic DefaultSouth = new LambertEqualAreaConic(Latitude.Empty, true);

        public LambertEqualAreaConic(Latitude standardParallel, bool south)
            : this(Latitude.Empty, Longitude.Empty, standardParallel, Distance.Empty, Distance.Empty, Ellipsoid.Wgs1984, south)
        {

        }

        public LambertEqualAreaConic(Latitude standardParallel, Ellipsoid ellipsoid, bool south)
            : this(Latitude.Empty, Longitude.Empty, standardParallel, Distance.Empty, Distance.Empty, ellipsoid, south)
        {

        }

        public LambertEqualAreaConic(Latitude centerLatitude, Longitude centerLongitude, bool south)
            : this(centerLatitude, centerLongitude, Latitude.Empty, Distance.Empty, Distance.Empty, Ellipsoid.Wgs1984, south)
        {

        }

        public LambertEqualAreaConic(Latitude centerLatitude, Longitude centerLongitude, Latitude standardParallel, Distance falseEasting, Distance falseNorthing, bool south)
            : this(centerLatitude, centerLongitude, standardParallel, falseEasting, falseNorthing, Ellipsoid.Wgs1984, south)
        {

        }

        public LambertEqualAreaConic(Longitude centerLongitude, Latitude standardParallel, Distance falseEasting, Distance falseNorthing, Ellipsoid ellipsoid, bool south)
            : this(Latitude.Empty, centerLongitude, standardParallel, falseEasting, falseNorthing, ellipsoid, south)
        {

        }

        public LambertEqualAreaConic(Latitude centerLatitude, Longitude centerLongitude, Latitude standardParallel, Distance falseEasting, Distance falseNorthing, Ellipsoid ellipsoid, bool south)
            : base(centerLatitude, centerLongitude, (south ? Latitude.SouthPole : Latitude.NorthPole), standardParallel, falseEasting, falseNorthing, ellipsoid)
        {

        }

        protected override void Initialize()
        {
            // Base initialization runs first, so the title set afterwards replaces any the base
            // may have set.
            base.Initialize ();

            SetTitle("Lambert Equal Area Conic");
        }
    }
}
