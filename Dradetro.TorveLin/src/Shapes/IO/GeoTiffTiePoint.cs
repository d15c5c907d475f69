/*
 * Holds one GeoTIFF-style tie point as six doubles: a raster position (I, J, K) and a model
 * position (X, Y, Z). Properties read and write these values one at a time or in pairs as a pixel
 * or model point, and ToArray packs all six in a fixed order.
 */
using Dradetro.TorveLin.Projections;
using System.Drawing;

namespace Dradetro.TorveLin.Shapes.IO
{
    /// <summary>
    /// Defines a tie point sequence
    /// </summary>
    public class GeoTiffTiePoint
    {
        double _i;
        double _j;
        double _k;

        /// <summary>
        /// Model-side values; X and Y back ModelCoordinate.
        /// </summary>
        double _x;
        double _y;
        double _z;

        /// <summary>
        /// Initializes the <see cref="GeoTiffTiePoint"/> class.
        /// </summary>
        static GeoTiffTiePoint()
        {
        }

        /// <summary>
        /// Initializes a new instance of the GeoTiffTiePoint class.
        /// </summary>
        public GeoTiffTiePoint()
        {
        }

        /// <summary>
        /// Initializes a new instance of the GeoTiffTiePoint class.
        /// </summary>
        public GeoTiffTiePoint(double i, double j, double k, double x, double y, double z)
        {
            _i = i;
            _j = j;
            _k = k;
            _x = x;
            _y = y;
            _z = z;
        }

        internal double[] ToArray()
        {
            // Order is I, J, K, X, Y, Z, the same order the six-argument constructor takes.
            return new double[] { _i, _j, _k, _x, _y, _z };
        }

        public double I
        {
            get { return _i; }
            set { _i = value; }
        }

        public bool IsEmpty
        {
            // True only when all six values are zero, as after the parameterless constructor; a
            // real point mapping raster origin to model origin also counts as empty.
            get { return (_i == 0)&&(_j == 0)&&(_k == 0)&&(_x == 0)&&(_y == 0)&&(_z == 0); }
        }

        public double J
        {
            get { return _j; }
            set { _j = value; }
        }

        public double K
        {
            get { return _k; }
            set { _k = value; }
        }

        public PointD ModelCoordinate
        {
            get { return new PointD(_x, _y); }
            set
            {
                _x = value.X;
                _y = value.Y;
            }
        }

        public Point PixelCoordinate
        {
            // The int cast truncates toward zero, so I = 10.7 gives X = 10.
            get { return new Point((int)_i, (int)_j); }
            set
            {
                _i = value.X;
                _j = value.Y;
            }
        }

        public double X
        {
            get { return _x; }
            set { _x = value; }
        }

        public double Y
        {
            get { return _y; }
            set { _y = value; }
        }

        public double Z
        {
            get { return _z; }
            set { _z = value; }
        }
    }
}
