using Dradetro.TorveLin.Projections;
using System.Drawing;

namespace Dradetro.TorveLin.Shapes.IO
{
    /// <summary>
    /// Defines a tie point sequence
    /// </summary>
    public class GeoTiffProjectedTiePoint : GeoTiffTiePoint
    {

        /// <summary>
        /// Initializes a new instance of the GeoTiffProjectedTiePoint class.
        /// </summary>
        public GeoTiffProjectedTiePoint(Point pixelCoordinate, PointD projectedCoordinate)
            : base(pixelCoordinate.X, pixelCoordinate.Y, 0, projectedCoordinate.X, projectedCoordinate.Y, 0)
        {
        }

        /// <summary>
        /// Initializes a new instance of the GeoTiffProjectedTiePoint class.
        /// </summary>
        public GeoTiffProjectedTiePoint(double i, double j, double k, double x, double y, double z)
            : base(i, j, k, x, y, z)
        {
        }

        public ProjectedCoordinate ProjectedCoordinate
        {
            get { return new ProjectedCoordinate(this.X, this.Y); }
        }

        public PointF ProjectedVector
        {
            // Scales by 0.001, e.g. X = 250000 gives 250; this is the inverse of the 1000 factor
            // the tileset applies before its inverse projection.
            get { return new PointF((float)this.X * 0.001F, (float)this.Y * 0.001F); }
        }
    }
}
