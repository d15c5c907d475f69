using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Linq;
using Dradetro.TorveLin.Projections;

namespace Dradetro.TorveLin.Drawing
{
	/// <summary>
	/// Exposes more methods and properties than the standard Graphics object
	/// for improved efficiency.  This is useful for geographic painting.
	/// </summary>
	public sealed class GraphicsContext : IDisposable
	{
		/// <summary>
		/// A desktop graphics context.
		/// </summary>
		internal static readonly Graphics DesktopGraphics = DisposalManager.Add(Graphics.FromHwnd(IntPtr.Zero)) as Graphics;
		/// <summary>
		/// An identity transformation.
		/// </summary>
		internal static readonly Matrix IdentityMatrix = DisposalManager.Add(new Matrix()) as Matrix;
		private Color _BackColor;
		private bool _CanCancel;
		private Graphics _Graphics;
		private bool _IsCanceled;
		/// <summary>
		/// This value is shared by every context. A change takes effect only when TransformExtent
		/// next runs on a context.
		/// </summary>
		private static SizeF _MinimumPixelSize = new SizeF(2f, 2f);
		private SizeF _MinimumProjectedSize;
		private SizeF _MinimumProjectedTextSize;
		private static SizeF _MinimumTextPixelSize = new SizeF(15f, 5f);
		private PaintReason _PaintReason;
		private Rectangle _PixelExtent;
		private RectangleF _ProjectedExtent;

		/// <summary>
		/// The image containing the output of the paint request being handled.
		/// </summary>
		public Bitmap _ProjectedImage;

		private Projection _Projection;
		private Matrix _ReverseTransform;
		private Angle _Rotation;
		private GraphicsSettings _Settings;
		private Matrix _Transform;
		private RectangleF _UnrotatedProjectedExtent;
		private Matrix _UnrotatedReverseTransform;
		private Matrix _UnrotatedTransform;
		private string _error = "";
		public string Error
		{
			get { return _error; }
			set { _error = value; }
		}
		internal GraphicsContext(Projection projection, GraphicsSettings settings, RectangleF projectedExtent, Rectangle pixelExtent, Color backColor)
			: this(projection, settings, projectedExtent, pixelExtent, backColor, Angle.Empty, PaintReason.None, false)
		{
		}

		internal GraphicsContext(Projection projection, GraphicsSettings settings, RectangleF projectedExtent, Rectangle pixelExtent, Color backColor, Angle rotation, PaintReason paintReason, bool canCancel)
		{
			if (settings == null)
				throw new ArgumentNullException("settings", "The graphics settings of a geographic PaintEventArgs object cannot be null.");
			if (projection == null)
				throw new ArgumentNullException("projection", "The projection of a geographic PaintEventArgs object cannot be null.");
			// Width and height must be at least 1, because both size the bitmap and divide the
			// projected extent in TransformExtent.
			if (pixelExtent.Width <= 0)
				throw new ArgumentNullException("pixelExtent", "The pixel width of a geographic PaintEventArgs object cannot be less than zero.");
			if (pixelExtent.Height <= 0)
				throw new ArgumentNullException("pixelExtent", "The pixel height of a geographic PaintEventArgs object cannot be less than zero.");
			_Projection = projection;
			_Settings = settings;
			_PixelExtent = pixelExtent;
			_BackColor = backColor;
			_Rotation = rotation;
			_PaintReason = paintReason;
			_CanCancel = canCancel;
			// Every context draws into its own 32-bit premultiplied ARGB bitmap the size of the
			// pixel extent.
			_ProjectedImage = new Bitmap(_PixelExtent.Width, _PixelExtent.Height, DefaultPixelFormat);
			_Graphics = Graphics.FromImage(_ProjectedImage);

			// TransformExtent writes _Graphics.Transform and reads _PixelExtent, so it must run
			// after both are set.
			TransformExtent(projectedExtent);
			_Settings.Apply(_Graphics);
		}

		/// <summary>
		/// Requests cancellation of any current GeoRender activities.
		/// </summary>
		public void Cancel()
		{
			// When the context is not cancelable the request is ignored and IsCanceled stays
			// false.
			if (_CanCancel)
				_IsCanceled = true;
		}

		/// <summary>
		/// Copies the current transformation.
		/// </summary>
		internal GraphicsContext Clone()
		{
			// The clone gets a new bitmap and Graphics of the same size. The Projection and
			// Settings instances are shared, not copied.
			return new GraphicsContext(_Projection, _Settings, _UnrotatedProjectedExtent, _PixelExtent, _BackColor, _Rotation, _PaintReason, _CanCancel);
		}

		/// <summary>
		/// Releases the image, the graphics object and the transformation matrices of the graphics context.
		/// </summary>
		public void Dispose()
		{
			if (_ProjectedImage != null)
				_ProjectedImage.Dispose();
			if (_Graphics != null)
				_Graphics.Dispose();
			if (_ReverseTransform != null)
				_ReverseTransform.Dispose();
			if (_Transform != null)
				_Transform.Dispose();
			if (_UnrotatedReverseTransform != null)
				_UnrotatedReverseTransform.Dispose();
			if (_UnrotatedTransform != null)
				_UnrotatedTransform.Dispose();
		}

		/// <summary>
		/// Constructs a RGB color from an HSB color and alpha value.
		/// </summary>
		/// <param name="a">The alpha value of the color.</param>
		/// <param name="h">The hue of the color.</param>
		/// <param name="s">The saturation of the color.</param>
		/// <param name="b">The brightness of the color.</param>
		public static Color FromAhsb(Int32 a, Single h, Single s, Single b)
		{
			// Check for zero saturation.  There isn't a hue to calculate.
			if (0 == s)
				return Color.FromArgb(a, Convert.ToInt32(b * 0xff), Convert.ToInt32(b * 0xff), Convert.ToInt32(b * 0xff));

			// Calculate the maximum and minimum RGB components of the color.
			Single MAX;
			Single MIN;
			// Brightness acts like HSL lightness, so above one half the range narrows toward
			// white. With s = 1 and b = 0.5 the result is MAX = 1 and MIN = 0.
			if (0.5 < b)
			{
				MAX = b - (b * s) + s;
				MIN = b + (b * s) - s;
			}
			else
			{
				MAX = b + (b * s);
				MIN = b - (b * s);
			}

			// Calculate the sextant index.
			Int32 i = (Int32)Math.Floor(h / 60f);
			// Hues from 300 up are shifted below zero, so sextant 5 is measured back from red at
			// 360. For example, 330 becomes −0.5 sextants.
			if (300 <= h)
				h -= 360;
			h /= 60f;
			// Subtracting 0, 2 or 4 leaves h as the signed distance, in sextants, from the nearest
			// primary: red at 0, green at 2 or blue at 4. For example, h = 90 gives i = 1 and h =
			// 1.5 − 2 = −0.5.
			h -= 2 * ((Single)Math.Floor(((i + 1f) % 6f) / 2f));

			// Calculate the middle RGB component of the color.
			Single medium;
			// Even sextants rise from MIN and odd ones fall toward it. Because h is negative in
			// odd sextants, both give a value between MIN and MAX. For example, h = 330 gives
			// medium 0.5 and the colour (255, 0, 127).
			if (0 == i % 2)
				medium = (h * (MAX - MIN)) + MIN;
			else
				medium = MIN - (h * (MAX - MIN));

			// Calculate the RGB values and return the color.
			Int32 MAXi = (Int32)(MAX * 0xff);
			Int32 mediumi = (Int32)(medium * 0xff);
			Int32 MINi = (Int32)(MIN * 0xff);

			switch (i)
			{
				case 1:
					return Color.FromArgb(a, mediumi, MAXi, MINi);
				case 2:
					return Color.FromArgb(a, MINi, MAXi, mediumi);
				case 3:
					return Color.FromArgb(a, MINi, mediumi, MAXi);
				case 4:
					return Color.FromArgb(a, mediumi, MINi, MAXi);
				case 5:
					return Color.FromArgb(a, MAXi, MINi, mediumi);
				default:
					return Color.FromArgb(a, MAXi, mediumi, MINi);
			}
		}

		/// <summary>
		/// The event is static and is raised with a null sender. The context travels in the event
		/// arguments.
		/// </summary>
		internal static event EventHandler<GraphicsContextEventArgs> PaintStarted;

		/// <summary>
		/// Raises the PaintStarted event.
		/// </summary>
		internal static void InvokePaintStarted(GraphicsContext context)
		{
			if (PaintStarted != null)
				PaintStarted(null, new GraphicsContextEventArgs(context));
		}

		/// <summary>
		/// Changes the rotation of the image.
		/// </summary>
		internal void Rotate(Angle rotation)
		{
			_Rotation = rotation;
			// Starting again from the unrotated extent means repeated calls set the angle rather
			// than adding to it.
			TransformExtent(_UnrotatedProjectedExtent);
		}

		internal void RotateTransform(Angle rotation, RectangleF projectedExtent)
		{
			_Rotation = rotation;
			// Unlike Rotate, this replaces the extent as well as the angle.
			TransformExtent(projectedExtent);
		}

		/// <summary>
		/// Updates the graphics settings.
		/// </summary>
		internal void SetSettings(GraphicsSettings value)
		{
			// The six rendering properties are copied onto the existing Graphics, and its
			// transform is left unchanged.
			_Settings = value;
			_Graphics.CompositingQuality = value.CompositingQuality;
			_Graphics.InterpolationMode = value.InterpolationMode;
			_Graphics.PixelOffsetMode = value.PixelOffsetMode;
			_Graphics.SmoothingMode = value.SmoothingMode;
			_Graphics.TextRenderingHint = value.TextRenderingHint;
			_Graphics.TextContrast = value.TextContrast;
		}

		/// <summary>
		/// Transforms a coordinate from the projected coordinate space to the pixel coordinate space.
		/// </summary>
		public PointF ToPixel(PointF projectedCoordinate)
		{
			PointF[] points = { projectedCoordinate };
			_Transform.TransformPoints(points);
			return points[0];
		}

		/// <summary>
		/// Transforms a RectangleF from the projected coordinate space to the pixel coordinate space.
		/// </summary>
		public RectangleF ToPixel(RectangleF projectedExtent)
		{
			PointF[] points = {
				new PointF(projectedExtent.Left, projectedExtent.Top),
				new PointF(projectedExtent.Right, projectedExtent.Top),
				new PointF(projectedExtent.Right, projectedExtent.Bottom),
				new PointF(projectedExtent.Left, projectedExtent.Bottom)
			};
			_Transform.TransformPoints(points);
			// With rotation the four corners are no longer axis-aligned, so the result is their
			// bounding box.
			return RectangleFHelper.ComputeBoundingBox(points);
		}

		/// <summary>
		/// Transforms the coordinates from the projected coordinate space to the pixel coordinate space.
		/// </summary>
		public PointF ToPixel(float x, float y)
		{
			return ToPixel(new PointF(x, y));
		}

		/// <summary>
		/// Transforms a size from the projected coordinate space to the pixel coordinate space ignoring rotation.
		/// </summary>
		public SizeF ToPixelSize(RectangleF projectedExtent)
		{
			return ToPixelUnrotated(projectedExtent).Size;
		}

		/// <summary>
		/// Transforms a size from the projected coordinate space to the pixel coordinate space ignoring rotation.
		/// </summary>
		public SizeF ToPixelSize(SizeF projectedSize)
		{
			return ToPixelSize(new RectangleF(0, 0, projectedSize.Width, projectedSize.Height));
		}

		/// <summary>
		/// Transforms a coordinate from the projected coordinate space to the pixel coordinate space disregarding rotation.
		/// </summary>
		public PointF ToPixelUnrotated(PointF projectedCoordinate)
		{
			PointF[] points = { projectedCoordinate };
			_UnrotatedTransform.TransformPoints(points);
			return points[0];
		}

		/// <summary>
		/// Transforms a RectangleF from the projected coordinate space to the pixel coordinate space disregarding rotation.
		/// </summary>
		public RectangleF ToPixelUnrotated(RectangleF projectedExtent)
		{
			PointF[] points = {
				new PointF(projectedExtent.Left, projectedExtent.Top),
				new PointF(projectedExtent.Right, projectedExtent.Bottom)
			};
			_UnrotatedTransform.TransformPoints(points);
			// Without rotation two opposite corners are enough to describe the rectangle.
			return RectangleF.FromLTRB(points[0].X, points[0].Y, points[1].X, points[1].Y);
		}

		/// <summary>
		/// Transforms a coordinate from the pixel coordinate space to the projected coordinate space.
		/// </summary>
		public PointF ToProjected(PointF point)
		{
			PointF[] points = { point };
			_ReverseTransform.TransformPoints(points);
			return points[0];
		}

		/// <summary>
		/// Transforms the bounds of a Rectangle from the pixel coordinate space to the projected coordinate space.
		/// </summary>
		public RectangleF ToProjected(Rectangle rectangle)
		{
			PointF[] points = {
				new PointF(rectangle.Left, rectangle.Top),
				new PointF(rectangle.Right, rectangle.Top),
				new PointF(rectangle.Right, rectangle.Bottom),
				new PointF(rectangle.Left, rectangle.Bottom)
			};
			_ReverseTransform.TransformPoints(points);
			return RectangleFHelper.ComputeBoundingBox(points);
		}

		/// <summary>
		/// Transforms the bounds of a RectangleF from the pixel coordinate space to the projected coordinate space.
		/// </summary>
		public RectangleF ToProjected(RectangleF rectangle)
		{
			PointF[] points = {
				new PointF(rectangle.Left, rectangle.Top),
				new PointF(rectangle.Right, rectangle.Top),
				new PointF(rectangle.Right, rectangle.Bottom),
				new PointF(rectangle.Left, rectangle.Bottom)
			};
			_ReverseTransform.TransformPoints(points);
			return RectangleFHelper.ComputeBoundingBox(points);
		}

		/// <summary>
		/// Transforms the coordinates from the pixel coordinate space to the projected coordinate space.
		/// </summary>
		public PointF ToProjected(int x, int y)
		{
			PointF[] points = { new PointF(x, y) };
			_ReverseTransform.TransformPoints(points);
			return points[0];
		}

		/// <summary>
		/// Transforms the coordinates from the pixel coordinate space to the projected coordinate space.
		/// </summary>
		public PointF ToProjected(float x, float y)
		{
			return ToProjected(new PointF(x, y));
		}

		/// <summary>
		/// Transforms the size of a pixel extent to the projected coordinate space ignoring rotation.
		/// </summary>
		public SizeF ToProjectedSize(RectangleF pixelExtent)
		{
			PointF[] points = {
				new PointF(pixelExtent.Left, pixelExtent.Top),
				new PointF(pixelExtent.Right, pixelExtent.Bottom)
			};
			_UnrotatedReverseTransform.TransformPoints(points);
			return RectangleF.FromLTRB(points[0].X, points[0].Y, points[1].X, points[1].Y).Size;
		}

		/// <summary>
		/// Transforms a size from the pixel coordinate space to the projected coordinate space.
		/// </summary>
		public SizeF ToProjectedSize(Size size)
		{
			return ToProjectedSize(new RectangleF(0, 0, size.Width, size.Height));
		}

		/// <summary>
		/// Transforms a size from the pixel coordinate space to the projected coordinate space.
		/// </summary>
		public SizeF ToProjectedSize(SizeF size)
		{
			return ToProjectedSize(new RectangleF(0, 0, size.Width, size.Height));
		}

		/// <summary>
		/// Transforms a rectangle from the pixel coordinate space to the projected coordinate space ignoring rotation.
		/// </summary>
		public RectangleF ToProjectedUnrotated(RectangleF pixelExtent)
		{
			PointF[] points = {
				new PointF(pixelExtent.Left, pixelExtent.Top),
				new PointF(pixelExtent.Right, pixelExtent.Bottom)
			};
			_UnrotatedReverseTransform.TransformPoints(points);
			return RectangleF.FromLTRB(points[0].X, points[0].Y, points[1].X, points[1].Y);
		}

		/// <summary>
		/// Recomputes the transformations for the given projected extent.
		/// </summary>
		/// <param name="projectedExtent">The projected extent to map onto the pixel extent.</param>
		internal void TransformExtent(RectangleF projectedExtent)
		{
			_ProjectedExtent = projectedExtent;
			// The original extent is saved before rotation can replace _ProjectedExtent, and
			// Rotate relies on it.
			_UnrotatedProjectedExtent = _ProjectedExtent;
			Matrix transformation = new Matrix();
			transformation.Translate(-_ProjectedExtent.X, -_ProjectedExtent.Y);
			// There is no axis flip, so a larger projected Y maps to a larger pixel Y. A
			// zero-width or zero-height projected extent gives an infinite scale.
			float x = _PixelExtent.Width / (float)_ProjectedExtent.Width;
			float y = _PixelExtent.Height / (float)_ProjectedExtent.Height;
			// GDI+ matrix calls prepend by default, so after Scale the translation element still
			// holds the unscaled -X and -Y. The offsets are scaled here and the matrix is rebuilt,
			// so a pixel equals (projected − origin) × scale. For example, with X = 100, width 50
			// and 500 pixels, the scale is 10 and dx is −1000, so 100 maps to 0 and 150 maps to
			// 500.
			float dx = transformation.Elements[4] * x;
			float dy = transformation.Elements[5] * y;
			transformation.Scale(x, y);
			_Transform = new Matrix(transformation.Elements[0], transformation.Elements[1], transformation.Elements[2], transformation.Elements[3], dx, dy);

			// This copy must be taken before RotateAt below changes _Transform, or the unrotated
			// conversions would pick up the rotation.
			_UnrotatedTransform = _Transform.Clone();
			Matrix tempMatrix = _UnrotatedTransform.Clone();
			tempMatrix.Invert();
			// The inverse of "translate, then scale" is "scale by 1/scale, then add the origin
			// back", so the translation is the extent origin itself. With the numbers above, pixel
			// 250 maps to 25 + 100 = 125.
			_UnrotatedReverseTransform = new Matrix(tempMatrix.Elements[0], tempMatrix.Elements[1], tempMatrix.Elements[2], tempMatrix.Elements[3], _ProjectedExtent.X, _ProjectedExtent.Y);

			if (!_Rotation.IsEmpty)
			{
				// Rotation is appended after the projected-to-pixel mapping, so it turns the image
				// about its pixel centre.
				_Transform.RotateAt(Convert.ToSingle(_Rotation.DecimalDegrees), new PointF(_PixelExtent.Width * 0.5f, _PixelExtent.Height * 0.5f), MatrixOrder.Append);
				// From here on, ProjectedExtent is the rotated rectangle and
				// UnrotatedProjectedExtent keeps the original.
				_ProjectedExtent = RectangleFHelper.RotateAt(_ProjectedExtent, _Rotation, RectangleFHelper.Center(_ProjectedExtent));
			}

			if (_Rotation.IsEmpty)
				_ReverseTransform = _UnrotatedReverseTransform.Clone();
			else
			{
				_ReverseTransform = _Transform.Clone();
				_ReverseTransform.Invert();
			}

			// Drawing on Graphics in projected coordinates lands on the bitmap through this
			// matrix, rotation included.
			_Graphics.Transform = _Transform.Clone();

			// These conversions go through the unrotated reverse transform, so they must follow
			// its creation. They are redone on every extent change. At 10 pixels per unit, 2
			// pixels become 0.2 projected units.
			_MinimumProjectedSize = ToProjectedSize(_MinimumPixelSize);
			_MinimumProjectedTextSize = ToProjectedSize(_MinimumTextPixelSize);
		}

		/// <summary>
		/// Prepares the graphics context for another paint request.
		/// </summary>
		internal void UnCancel()
		{
			// Clears the flag so the same context can serve another paint request.
			_IsCanceled = false;
		}

		/// <summary>
		/// The back color of the image. This may be transparent. This color is only used if the output is to an image format that supports transparency.
		/// </summary>
		public Color BackColor
		{
			get { return _BackColor; }
		}

		/// <summary>
		/// Indicates whether the Cancel method can be used to stop further work on this GraphicsContext instance.
		/// </summary>
		public bool CanCancel
		{
			get { return _CanCancel; }
		}

		internal static PixelFormat DefaultPixelFormat
		{
			get { return PixelFormat.Format32bppPArgb; }
		}

		/// <summary>
		/// Returns a new geographic extent for the Paint target projected extent.
		/// </summary>
		public GeographicExtent Extent
		{
			// When a rotation is set this is built from the rotated ProjectedExtent.
			get { return new GeographicExtent(_Projection, ProjectedExtent); }
		}

		/// <summary>
		/// The graphics object for the geographic paint request.
		/// </summary>
		public Graphics Graphics
		{
			get { return _Graphics; }
		}

		/// <summary>
		/// Indicates whether a Cancel call was successful in stopping a GeoRender call marked as cancelable.
		/// </summary>
		public bool IsCanceled
		{
			get { return _IsCanceled; }
		}

		/// <summary>
		/// The projected width and height in pixels that is the minimum size of any GeoImage in pixel size.
		/// </summary>
		public static SizeF MinimumPixelSize
		{
			get { return _MinimumPixelSize; }
			set
			{
				// A zero or negative minimum is rejected here, so MinimumProjectedSize is always
				// derived from a positive pixel size.
				if (value.Width <= 0 || value.Height <= 0)
					throw new ArgumentOutOfRangeException("value", "The minimum pixel size of geographic painting arguments must be greater than zero.");
				_MinimumPixelSize = value;
			}
		}

		/// <summary>
		/// The size of the minimum pixel size of a pixel from the Projection of this Paint request.
		/// </summary>
		public SizeF MinimumProjectedSize
		{
			get { return _MinimumProjectedSize; }
		}

		public SizeF MinimumProjectedTextSize
		{
			get { return _MinimumProjectedTextSize; }
		}

		public static SizeF MinimumTextPixelSize
		{
			get { return _MinimumTextPixelSize; }
			set
			{
				if (value.Width <= 0 || value.Height <= 0)
					throw new ArgumentOutOfRangeException("value", "The minimum text pixel size of geographic painting arguments must be greater than zero.");
				_MinimumTextPixelSize = value;
			}
		}

		public PaintReason PaintReason
		{
			get { return _PaintReason; }
		}

		/// <summary>
		/// PixelExtent to Paint.  This only indicates the image dimensions in pixels and has nothing to do with the Extent of the Image on the Geographic data.
		/// </summary>
		public Rectangle PixelExtent
		{
			get { return _PixelExtent; }
		}

		/// <summary>
		/// Transformed Projected extent when the Graphics context was processed.  This is the extent that will be written to the ProjectedImage.
		/// </summary>
		public RectangleF ProjectedExtent
		{
			get { return _ProjectedExtent; }
		}

		/// <summary>
		/// The image containing the output of the paint request being handled.
		/// </summary>
		internal Bitmap ProjectedImage
		{
			get { return _ProjectedImage; }
		}

		public Projection Projection
		{
			get { return _Projection; }
		}

		/// <summary>
		/// The reverse transformation matrix from pixel to projected.
		/// </summary>
		internal Matrix ReverseTransform
		{
			get { return _ReverseTransform; }
		}

		public Angle Rotation
		{
			get { return _Rotation; }
		}

		public Distance ScalePerPixel
		{
			get
			{
				// This is the projected width of one pixel straddling the image centre, read as
				// kilometres. At 10 pixels per unit it is 0.1.
				float dp = 1f;
				float x = _PixelExtent.Width * 0.5f;
				float y = _PixelExtent.Height * 0.5f;
				PointF left = ToProjected(x + dp * 0.5f, y);
				PointF right = ToProjected(x - dp * 0.5f, y);
				return Distance.FromKilometers(Math.Abs(left.X - right.X)).ToLocalUnitType();
			}
		}

		/// <summary>
		/// The settings associated with this GraphicsContext.  Note that the settings are applied to the Graphics surface as soon as the GraphicsContext is created.
		/// </summary>
		public GraphicsSettings Settings
		{
			get { return _Settings; }
		}

		/// <summary>
		/// The projected to pixel transformation matrix.
		/// </summary>
		internal Matrix Transform
		{
			get { return _Transform; }
		}

		/// <summary>
		/// The original projected extent not taking rotation into account.
		/// </summary>
		public RectangleF UnrotatedProjectedExtent
		{
			get { return _UnrotatedProjectedExtent; }
		}

		/// <summary>
		/// The original reverse transform ignoring rotation.
		/// </summary>
		internal Matrix UnrotatedReverseTransform
		{
			get { return _UnrotatedReverseTransform; }
		}

		/// <summary>
		/// The original transformation ignoring rotation.
		/// </summary>
		internal Matrix UnrotatedTransform
		{
			get { return _UnrotatedTransform; }
		}
	}
}
