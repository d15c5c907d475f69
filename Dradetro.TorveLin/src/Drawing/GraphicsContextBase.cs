using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Dradetro.TorveLin.Drawing
{
    /// <summary>
    /// A graphics context class for drawing to the screen and other devices.
    /// </summary>
    public abstract class GraphicsContextBase : IDisposable
    {
        private Image _buffer;
        private Graphics _graphics;
        private bool _isDisposed;
        private Matrix _reverseTransform;
        private Rectangle _screen;
        private Matrix _transform;
        private Matrix _unrotatedReverseTransform;
        private Matrix _unrotatedTransform;
        private RectangleF _world;

        /// <summary>
        /// Initializes a new instance of the <see cref="GraphicsContextBase" /> class.
        /// </summary>
        /// <param name="world">The geographic extent.</param>
        /// <param name="screen">The screen extent.</param>
        /// <param name="rotation">The screen rotation.</param>
        internal GraphicsContextBase(RectangleF world, Rectangle screen, Angle rotation)
        {
            _screen = screen;
            _world = world;
            // The buffer has the size of the screen extent. The Bitmap constructor rejects a zero
            // or negative width or height.
            _buffer = new Bitmap(screen.Width, screen.Height, GraphicsContext.DefaultPixelFormat);
            _graphics = Graphics.FromImage(_buffer);

            // Offset from the world extent position to match GIS world coordinates to standard screen coordinates
            float dx = _screen.X - _world.X;
            float dy = _screen.Y - _world.Y;
            // The int width is divided by a float, so this is float division. A world width or
            // height of zero gives an infinite scale.
            float xs = _screen.Width / _world.Width;
            float ys = _screen.Height / _world.Height;
            float rotationDegrees = (float)rotation.DecimalDegrees;
            PointF center = new PointF(screen.Width*0.5f, screen.Height*0.5f);

            // Create a non-rotating transformation matrix.
            _transform = new Matrix();
            _transform.Translate(dx, dy, MatrixOrder.Append);
            // Scale uses the default Prepend order, so points are scaled first and then translated
            // by dx and dy. For example, a world 1000 wide drawn on a screen 500 wide gives xs =
            // 0.5.
            _transform.Scale(xs, ys);

            // Save it for modifying stroke widths and brushes in DrawingToolContext.Initialize()
            _unrotatedTransform = _transform.Clone();

            // Save the inverse for converting points.
            _unrotatedReverseTransform = _unrotatedTransform.Clone();
            _unrotatedReverseTransform.Invert();

            // Now rotate if necessary.
            if (rotationDegrees != 0)
            {
                // Rotation turns about the centre of the buffer, (Width/2, Height/2). It uses size
                // only, not the screen X and Y.
                _transform.RotateAt(rotationDegrees, center, MatrixOrder.Append);
            }

            // Create the inverse matrix.
            _reverseTransform = _transform.Clone();
            _reverseTransform.Invert();
        }

        /// <summary>
        /// Disposes the objects held by this <see cref="GraphicsContextBase" />.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Disposes the objects held by this <see cref="GraphicsContextBase" />.
        /// </summary>
        public void Dispose(bool isDisposing)
        {
            // A second call does nothing, so matrices that are already disposed are never disposed
            // again. The isDisposing flag does not change what is released.
            if (!_isDisposed)
            {
                _graphics.Dispose();
                _buffer.Dispose();
                _transform.Dispose();
                _reverseTransform.Dispose();
                _unrotatedTransform.Dispose();
                _unrotatedReverseTransform.Dispose();

                _isDisposed = true;
            }
        }

        /// <summary>
        /// Multiplies this graphics transform by the specified transform.
        /// </summary>
        /// <param name="transform">The transformation matrix.</param>
        public void MultiplyTransform(Matrix transform)
        {
            MultiplyTransform(transform, MatrixOrder.Append);
        }

        /// <summary>
        /// The inverse is kept in step rather than recomputed, using (A·B)⁻¹ = B⁻¹·A⁻¹, so
        /// appending to the forward matrix means prepending to the reverse one. The unrotated
        /// matrices and WorldExtent are left unchanged.
        /// </summary>
        public void MultiplyTransform(Matrix transform, MatrixOrder order)
        {
            _transform.Multiply(transform, order);

            // The inverse of a product is the product of the inverses in reverse order.
            Matrix inverse = transform.Clone();
            // Inverting a non-invertible transform, such as one with a zero scale, leaves the
            // reverse matrix unable to undo the forward one.
            inverse.Invert();
            MatrixOrder inverseOrder = order == MatrixOrder.Append ? MatrixOrder.Prepend : MatrixOrder.Append;
            _reverseTransform.Multiply(inverse, inverseOrder);
            inverse.Dispose();
        }

        /// <summary>
        /// Resets the transformation to the initial value.
        /// </summary>
        public void ResetTransform()
        {
            // This sets the current forward matrix, including any MultiplyTransform calls, and not
            // the one built in the constructor.
            _graphics.Transform = _transform;
        }

        public void ReTransform(RectangleF world)
        {
        }

        public void Rotate(Angle angle)
        {
        }

        private Point[] ToPoint(PointF[] points)
        {
            int size = points.Length;
            var points2 = new Point[size];
            for (int index = 0; index < size; index++)
                points2[index] = new Point((int)Math.Round(points[index].X), (int)Math.Round(points[index].Y));
            return points2;
        }
        private PointF[] ToPointF(Point[] points)
        {
            int size = points.Length;
            var points2 = new PointF[size];
            for (int index = 0; index < size; index++)
                points2[index] = new PointF(points[index].X, points[index].Y);
            return points2;
        }

        /// <summary>
        /// Converts from geographic coordinates to screen coordinates.
        /// </summary>
        /// <param name="points">An array of geographic points to convert from.</param>
        public Point[] ToScreen(PointF[] points)
        {
            // TransformPoints writes back into the caller's array, so the geographic input is
            // overwritten with screen values.
            _transform.TransformPoints(points);
            return ToPoint(points);
        }

        /// <summary>
        /// Converts from geographic coordinates to screen coordinates.
        /// </summary>
        /// <param name="point">A geographic point to convert from.</param>
        public Point ToScreen(PointF point)
        {
            PointF[] points = new[] { point };
            _transform.TransformPoints(points);
            return new Point((int)Math.Round(points[0].X), (int)Math.Round(points[0].Y));
        }

        /// <summary>
        /// Converts from geographic coordinates to screen coordinates.
        /// </summary>
        /// <param name="point">A geographic point to convert from.</param>
        public PointF ToScreenF(PointF point)
        {
            PointF[] points = new[] { point };
            _transform.TransformPoints(points);
            return points[0];
        }

        /// <summary>
        /// Converts from geographic coordinates to screen coordinates.
        /// </summary>
        /// <param name="points">An array of geographic points to convert from.</param>
        public PointF[] ToScreenF(PointF[] points)
        {
            // The caller's array is transformed in place, and that same array is returned.
            _transform.TransformPoints(points);
            return points;
        }

        /// <summary>
        /// Converts from geographic coordinates to screen coordinates.
        /// </summary>
        /// <param name="rectangle">A geographic rectangle to convert from.</param>
        /// <remarks>The returned rectangle will be expanded by the amount of rotation if there is any.</remarks>
        public RectangleF ToScreenF(RectangleF rectangle)
        {
            // When rotated, the bounding box of the four transformed corners is larger than the
            // rectangle. At 45°, a 10×10 square covers about 14.1×14.1.
            PointF[] corners = rectangle.Corners();
            _transform.TransformPoints(corners);
            return corners.ComputeBoundingBox();
        }

        /// <summary>
        /// Converts from screen coordinates to geographic coordinates.
        /// </summary>
        /// <param name="points">An array of screen points to convert from.</param>
        public PointF[] ToWorld(Point[] points)
        {
            // The integer input is copied into a new float array, so the caller's points are not
            // changed.
            PointF[] points2 = ToPointF(points);
            _reverseTransform.TransformPoints(points2);
            return points2;
        }

        /// <summary>
        /// Converts from screen coordinates to geographic coordinates.
        /// </summary>
        /// <param name="point">A screen point to convert from.</param>
        public PointF ToWorld(Point point)
        {
            PointF[] points = { new PointF(point.X, point.Y) };
            _reverseTransform.TransformPoints(points);
            return points[0];
        }

        /// <summary>
        /// Converts from screen coordinates to geographic coordinates.
        /// </summary>
        /// <param name="point">A screen point to convert from.</param>
        public PointF ToWorldF(PointF point)
        {
            PointF[] points = new[] { point };
            _reverseTransform.TransformPoints(points);
            return points[0];
        }

        /// <summary>
        /// Converts from screen coordinates to geographic coordinates.
        /// </summary>
        /// <param name="points">An array of screen points to convert from.</param>
        public PointF[] ToWorldF(PointF[] points)
        {
            // The caller's array is transformed in place, and that same array is returned.
            _reverseTransform.TransformPoints(points);
            return points;
        }

        /// <summary>
        /// Converts from screen coordinates to geographic coordinates.
        /// </summary>
        /// <param name="rectangle">A screen rectangle to convert from.</param>
        public RectangleF ToWorldF(RectangleF rectangle)
        {
            // The same bounding-box expansion applies here, so a round trip through the rotated
            // transforms can grow a rectangle.
            PointF[] corners = rectangle.Corners();
            _reverseTransform.TransformPoints(corners);
            return corners.ComputeBoundingBox();
        }

        /// <summary>
        /// Gets the buffered image.
        /// </summary>
        /// <value>The buffered image.</value>
        /// <remarks>This is the final resulting image.</remarks>
        internal Image BufferedImage
        {
            get { return _buffer; }
        }

        /// <summary>
        /// Gets the graphic interface object.
        /// </summary>
        /// <value>The graphic interface object.</value>
        public Graphics Graphics
        {
            get { return _graphics; }
        }

        /// <summary>
        /// This returns the live matrix, so anything done to it changes later ToWorld results.
        /// </summary>
        internal Matrix ReverseTransform
        {
            get { return _reverseTransform; }
        }

        /// <summary>
        /// Gets the screen extent.
        /// </summary>
        /// <value>The screen extent.</value>
        public Rectangle ScreenExtent
        {
            get { return _screen; }
        }

        /// <summary>
        /// Gets the screen size.
        /// </summary>
        /// <value>The screen size.</value>
        public Size ScreenSize
        {
            get { return _screen.Size; }
        }

        /// <summary>
        /// This returns the live matrix that MultiplyTransform modifies. Disposing it breaks the
        /// context.
        /// </summary>
        internal Matrix Transform
        {
            get { return _transform; }
        }

        /// <summary>
        /// This inverse of the unrotated transform is fixed at construction and ignores
        /// MultiplyTransform.
        /// </summary>
        internal Matrix UnrotatedReverseTransform
        {
            get { return _unrotatedReverseTransform; }
        }

        internal Matrix UnrotatedTransform
        {
            get { return _unrotatedTransform; }
        }

        /// <summary>
        /// Gets the extent of the current drawing area.
        /// </summary>
        /// <value>The current drawing area.</value>
        /// <remarks>The extent will not change with rotation since it does not involve an actual graphics transform.</remarks>
        public RectangleF WorldExtent
        {
            // The extent passed in is returned as given. Neither rotation nor MultiplyTransform
            // updates it.
            get { return _world; }
        }
    }
}
