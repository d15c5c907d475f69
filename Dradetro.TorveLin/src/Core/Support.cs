// Small interfaces and helpers of the library that were not shipped with it; their members are
// the ones the library's own code calls.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using Dradetro.TorveLin.Projections;

namespace Dradetro.TorveLin
{
    /// <summary>
    /// A type that makes typed copies of itself.
    /// </summary>
    public interface ICloneable<T>
    {
        T Clone();
    }

    /// <summary>
    /// Rectangle and point arithmetic on the projected (drawing) plane.
    /// </summary>
    public static class RectangleFHelper
    {
        public static PointF Center(this RectangleF rectangle)
        {
            return new PointF(rectangle.X + rectangle.Width * 0.5f, rectangle.Y + rectangle.Height * 0.5f);
        }

        public static PointF Center(Rectangle rectangle)
        {
            return new PointF(rectangle.X + rectangle.Width * 0.5f, rectangle.Y + rectangle.Height * 0.5f);
        }

        /// <summary>
        /// The same size of rectangle moved so that its centre is the given point.
        /// </summary>
        public static RectangleF CenterOn(RectangleF rectangle, PointF center)
        {
            return new RectangleF(center.X - rectangle.Width * 0.5f, center.Y - rectangle.Height * 0.5f, rectangle.Width, rectangle.Height);
        }

        /// <summary>
        /// The four corners, clockwise from the top left.
        /// </summary>
        public static PointF[] Corners(this RectangleF rectangle)
        {
            return new[]
                       {
                           new PointF(rectangle.Left, rectangle.Top),
                           new PointF(rectangle.Right, rectangle.Top),
                           new PointF(rectangle.Right, rectangle.Bottom),
                           new PointF(rectangle.Left, rectangle.Bottom)
                       };
        }

        /// <summary>
        /// The length of the rectangle's diagonal.
        /// </summary>
        public static double Hypotenuse(RectangleF rectangle)
        {
            return Math.Sqrt((double)rectangle.Width * rectangle.Width + (double)rectangle.Height * rectangle.Height);
        }

        /// <summary>
        /// The smallest upright rectangle holding all the points.
        /// </summary>
        public static RectangleF ComputeBoundingBox(this PointF[] points)
        {
            if (points == null || points.Length == 0)
            {
                return RectangleF.Empty;
            }
            float left = points[0].X, right = points[0].X, top = points[0].Y, bottom = points[0].Y;
            for (int i = 1; i < points.Length; i++)
            {
                left = Math.Min(left, points[i].X);
                right = Math.Max(right, points[i].X);
                top = Math.Min(top, points[i].Y);
                bottom = Math.Max(bottom, points[i].Y);
            }
            return RectangleF.FromLTRB(left, top, right, bottom);
        }

        /// <summary>
        /// True when the four (or five, closed) points form an upright rectangle.
        /// </summary>
        public static bool IsRectangle(PointF[] points)
        {
            if (points == null || points.Length < 4 || points.Length > 5)
            {
                return false;
            }
            if (points.Length == 5 && points[4] != points[0])
            {
                return false;
            }
            return (points[0].X == points[1].X && points[1].Y == points[2].Y && points[2].X == points[3].X && points[3].Y == points[0].Y) ||
                   (points[0].Y == points[1].Y && points[1].X == points[2].X && points[2].Y == points[3].Y && points[3].X == points[0].X);
        }

        public static PointF RotatePointF(PointF point, Angle angle, PointF center)
        {
            return RotatePointF(point, (float)angle.DecimalDegrees, center);
        }

        /// <summary>
        /// Turns the point about the centre by the angle, in degrees clockwise on screen.
        /// </summary>
        public static PointF RotatePointF(PointF point, float angle, PointF center)
        {
            using (Matrix matrix = new Matrix())
            {
                matrix.RotateAt(angle, center);
                PointF[] points = { point };
                matrix.TransformPoints(points);
                return points[0];
            }
        }

        /// <summary>
        /// The bounding box of the rectangle turned about the given centre.
        /// </summary>
        public static RectangleF RotateAt(RectangleF rectangle, Angle angle, PointF center)
        {
            using (Matrix matrix = new Matrix())
            {
                matrix.RotateAt((float)angle.DecimalDegrees, center);
                PointF[] corners = Corners(rectangle);
                matrix.TransformPoints(corners);
                return ComputeBoundingBox(corners);
            }
        }

        /// <summary>
        /// The bounding box of the rectangle turned about its own centre.
        /// </summary>
        public static RectangleF Rotate(RectangleF rectangle, Angle angle)
        {
            return RotateAt(rectangle, angle, Center(rectangle));
        }

        /// <summary>
        /// Grows the rectangle about its centre until its width over height is the given ratio.
        /// </summary>
        public static RectangleF ToAspectRatio(this RectangleF rectangle, float aspectRatio)
        {
            if (rectangle.Height == 0 || aspectRatio <= 0 || float.IsNaN(aspectRatio) || float.IsInfinity(aspectRatio))
            {
                return rectangle;
            }
            float current = rectangle.Width / rectangle.Height;
            float width = rectangle.Width;
            float height = rectangle.Height;
            if (current < aspectRatio)
            {
                width = height * aspectRatio;
            }
            else
            {
                height = width / aspectRatio;
            }
            return CenterOn(new RectangleF(0, 0, width, height), Center(rectangle));
        }

        /// <summary>
        /// Turns a bounding box in projected meters (x min, y min, x max, y max) into the
        /// projection's drawing plane, where Y grows downward.
        /// </summary>
        public static RectangleF ToRasterRectangle(Projection projection, double xMin, double yMin, double xMax, double yMax)
        {
            float scalar = projection.DrawingScalar;
            return RectangleF.FromLTRB((float)(xMin * scalar), (float)(-yMax * scalar), (float)(xMax * scalar), (float)(-yMin * scalar));
        }

        /// <summary>
        /// Turns a rectangle of the drawing plane back into projected meters, with Left/Top the
        /// minimum X/Y and Right/Bottom the maximum X/Y.
        /// </summary>
        public static RectangleD FromRasterRectangle(Projection projection, RectangleF rectangle)
        {
            double inverse = projection.InverseDrawingScalar;
            return new RectangleD(rectangle.Left * inverse, -rectangle.Bottom * inverse, rectangle.Right * inverse, -rectangle.Top * inverse);
        }
    }
}

namespace Dradetro.TorveLin.Imaging
{
    /// <summary>
    /// Image file formats, numbered as the FreeImage library numbers them.
    /// </summary>
    public enum FREE_IMAGE_FORMAT
    {
        FIF_UNKNOWN = -1,
        FIF_BMP = 0,
        FIF_JPEG = 2,
        FIF_PNG = 13,
        FIF_TIFF = 18,
        FIF_GIF = 25
    }
}

namespace Dradetro.TorveLin.Licensing
{
    /// <summary>
    /// A licence granted for the library: its key, product, editions, version, invoice, expiry
    /// and machine.
    /// </summary>
    public abstract class PrireLinLicense : License
    {
        private readonly string _licenseKey;
        private readonly int _productID;
        private readonly PrireLinPlatform _platforms;
        private readonly Version _version;
        private readonly int _invoiceID;
        private readonly DateTime _expirationDate;
        private readonly long _machineID;

        protected PrireLinLicense(string licenseKey, int productID, PrireLinPlatform platforms, Version version, int invoiceID, DateTime expirationDate, long machineID)
        {
            _licenseKey = licenseKey;
            _productID = productID;
            _platforms = platforms;
            _version = version;
            _invoiceID = invoiceID;
            _expirationDate = expirationDate;
            _machineID = machineID;
        }

        public override string LicenseKey
        {
            get { return _licenseKey; }
        }

        public int ProductID
        {
            get { return _productID; }
        }

        public PrireLinPlatform Platforms
        {
            get { return _platforms; }
        }

        public Version Version
        {
            get { return _version; }
        }

        public int InvoiceID
        {
            get { return _invoiceID; }
        }

        public DateTime ExpirationDate
        {
            get { return _expirationDate; }
        }

        public long MachineID
        {
            get { return _machineID; }
        }

        public override void Dispose()
        {
        }
    }
}

namespace Dradetro.TorveLin.Drawing
{
    /// <summary>
    /// The geographic area covered by a projected rectangle or quadrilateral.
    /// </summary>
    public sealed class GeographicExtent
    {
        private readonly Projection _projection;
        private readonly PointF[] _corners;

        public GeographicExtent(Projection projection, RectangleF projectedExtent)
            : this(projection, RectangleFHelper.Corners(projectedExtent))
        {
        }

        public GeographicExtent(Projection projection, PointF[] projectedCorners)
        {
            _projection = projection;
            _corners = projectedCorners;
        }

        /// <summary>
        /// The corner positions, in the order of the projected corners.
        /// </summary>
        public Position[] Corners
        {
            get { return _projection.ToPosition(_corners); }
        }

        /// <summary>
        /// The smallest latitude/longitude rectangle holding the extent.
        /// </summary>
        public GeographicRectangle GeographicRectangle
        {
            get { return _projection.ToGeographicRectangle(RectangleFHelper.ComputeBoundingBox(_corners)); }
        }

        public RectangleF ProjectedRectangle
        {
            get { return RectangleFHelper.ComputeBoundingBox(_corners); }
        }

        /// <summary>
        /// The corner positions, in the order of the projected corners.
        /// </summary>
        public Position[] ToArray()
        {
            return Corners;
        }

        public Position UpperRight
        {
            get
            {
                RectangleF box = ProjectedRectangle;
                return _projection.ToPosition(new PointF(box.Right, box.Top));
            }
        }

        public Position LowerRight
        {
            get
            {
                RectangleF box = ProjectedRectangle;
                return _projection.ToPosition(new PointF(box.Right, box.Bottom));
            }
        }

        public Position Center
        {
            get { return _projection.ToPosition(RectangleFHelper.Center(RectangleFHelper.ComputeBoundingBox(_corners))); }
        }
    }
}

namespace Dradetro.TorveLin.Drawing.Styles
{
    /// <summary>
    /// A style whose size is fixed on the screen rather than on the ground.
    /// </summary>
    public interface IScaledStyle
    {
    }

    /// <summary>
    /// A text style whose size is fixed on the screen rather than on the ground.
    /// </summary>
    public interface IScaledTextStyle
    {
    }
}

namespace Dradetro.TorveLin.Shapes
{
    /// <summary>
    /// A geographic object that carries a text label.
    /// </summary>
    public interface ILabeledGeographicObject
    {
        string Text { get; set; }

        GraphicsPath TextGraphicsPath { get; }

        Dradetro.TorveLin.Drawing.Styles.TextStyle TextStyle { get; set; }
    }
}
