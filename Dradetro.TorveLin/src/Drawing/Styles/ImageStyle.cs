/*
 * Paints a bitmap into the bounds of a shape, caching one rescaled copy per pixel size so repeated
 * draws at the same zoom reuse it. OnPaintStarted must run before either OnPaint overload, because
 * it chooses the delegate they call: OnPaintRegular when the context has no rotation, otherwise
 * OnPaintUp, which moves the rectangle to its rotated position and then calls OnPaintRegular. The
 * source image and the cache are shared by every paint call on the instance.
 */
using System;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.Web;
using System.Net;

namespace Dradetro.TorveLin.Drawing.Styles
{
	public class ImageStyle : Drawing.Styles.Style, ICloneable<ImageStyle>
	{
		private Image _Image;
		/// <summary>
		/// True only when a constructor built the bitmap itself from a stream or file; Dispose
		/// releases _Image only in that case and leaves caller-supplied images alone.
		/// </summary>
		private bool _IsImagePwned;
		private Dictionary<Size, Image> _ScaledImages;

		private delegate void OnPaintDelegate(GraphicsContext context, RectangleF rectangle);
		private OnPaintDelegate OnPaintPrivate;

		public ImageStyle(Image image)
		{
			_ScaledImages = new Dictionary<Size, Image>(16);

			if (image == null)
			{ throw new ArgumentNullException("image", "The image of an ImageStyle cannot be null."); }

			_Image = image;
		}

		public ImageStyle(Stream stream)
		{
			_ScaledImages = new Dictionary<Size, Image>(16);

			if (stream == null)
			{ throw new ArgumentNullException("image", "The image of an ImageStyle cannot be null."); }

			_Image = new Bitmap(stream);
			_IsImagePwned = true;
		}

		public ImageStyle(string fileName)
		{
			_ScaledImages = new Dictionary<Size, Image>(16);

			_Image = new Bitmap(fileName);
			_IsImagePwned = true;
		}

		public ImageStyle Clone()
		{
			return new ImageStyle(_Image.Clone() as Image);
		}

		protected override void Dispose(bool disposing)
		{
			if (_IsImagePwned && _Image != null)
			{
				try
				{
					try
					{
						_Image.Dispose();
					}
					catch { }
				}
				finally
				{ _Image = null; }
			}

			if (disposing && _ScaledImages != null)
			{
				try
				{
					try
					{
						_ScaledImages.Clear();
					}
					catch { }
				}
				finally
				{ _ScaledImages = null; }
			}

			base.Dispose(disposing);
		}

		public static ImageStyle FromFile(string filePath)
		{
			return new ImageStyle(filePath);
		}

		public static ImageStyle FromStream(Stream stream)
		{
			return new ImageStyle(stream);
		}

		public static ImageStyle FromUri(Uri uri)
		{
			WebRequest request = WebRequest.Create(uri);
			Stream stream = request.GetResponse().GetResponseStream();
			return new ImageStyle(stream);
		}

		protected override void OnPaint(GraphicsContext context, System.Drawing.Drawing2D.GraphicsPath path)
		{
			OnPaintPrivate(context, path.GetBounds());
		}

		protected override void OnPaint(GraphicsContext context, RectangleF rectangle)
		{
			OnPaintPrivate(context, rectangle);
		}

		protected void OnPaintRegular(GraphicsContext context, RectangleF rectangle)
		{
			// Rectangles shorter than the context's MinimumProjectedSize height are not drawn at
			// all.
			if (rectangle.Height >= context.MinimumProjectedSize.Height)
			{
				// ToSize truncates, so a rectangle of 0.8 by 12.5 pixels becomes 0 by 12 and the
				// next check skips it.
				Size size = context.ToPixelSize(rectangle).ToSize();
				if (size.Width <= 0 || size.Height <= 0)
				{ return; }
				
				Image image;

				// A miss leaves image null, which selects the rescale branch below.
				_ScaledImages.TryGetValue(size, out image);

				if (image != null)
				{
					context.Graphics.DrawImage(image, rectangle);
				}
				else
				{
					Image temp = _Image;

					image = new Bitmap(size.Width, size.Height, GraphicsContext.DefaultPixelFormat);
					Graphics graphics = Graphics.FromImage(image);
					GraphicsSettings.HighQuality.Apply(graphics);
					graphics.DrawImage(temp, Rectangle.FromLTRB(0, 0, size.Width, size.Height), Rectangle.FromLTRB(0, 0, temp.Width, temp.Height), System.Drawing.GraphicsUnit.Pixel);
					graphics.Dispose();

					// Bounds the cache: once it holds more than 100 sizes, every cached bitmap is
					// disposed and the cache emptied before the new one is added, so with 101
					// entries the next miss leaves just one.
					if (_ScaledImages.Count > 100)
					{
						foreach (Image cached in _ScaledImages.Values)
						{ cached.Dispose(); }
						_ScaledImages.Clear();
					}

					_ScaledImages.Add(size, image);
					context.Graphics.DrawImage(image, rectangle);
				}
			}
		}

		protected override void OnPaintStarted(GraphicsContext context)
		{
			if (context.Rotation.IsEmpty)
			{
				this.OnPaintPrivate = new OnPaintDelegate(OnPaintRegular);
			}
			else
			{
				this.OnPaintPrivate = new OnPaintDelegate(OnPaintUp);
			}
		}

		protected void OnPaintUp(GraphicsContext context, RectangleF rectangle)
		{
			context.Graphics.Transform = context.UnrotatedTransform;

			// Rotates the rectangle's center about the center of the unrotated extent and
			// recenters the rectangle there, so the image lands where the rotated shape is but is
			// drawn upright under the unrotated transform.
			float angle = (float)context.Rotation.DecimalDegrees;
			PointF rotatedCenter = RectangleFHelper.RotatePointF(RectangleFHelper.Center(rectangle), angle, RectangleFHelper.Center(context.UnrotatedProjectedExtent));

			rectangle = RectangleFHelper.CenterOn(rectangle, rotatedCenter);

			OnPaintRegular(context, rectangle);

			// Puts back the rotated transform for whatever the context draws next.
			context.Graphics.Transform = context.Transform;
		}

		public override string ToString(string format, IFormatProvider formatProvider)
		{
			return "Image";
		}

		protected Image Image
		{
			get { return _Image; }
		}
	}
}
