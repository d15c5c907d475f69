/*
 * Keeps an image's drawn pixel size between a minimum and a maximum, whatever the size of the
 * shape it styles. Both OnPaint overloads pass the shape's bounds through MatchCurrentExtent,
 * which returns either the original rectangle or a rectangle of the clamped size centered on the
 * same point, and then hand it to the ImageStyle painting path.
 */
using System;
using System.IO;
using System.Drawing;
using System.Net;

namespace Dradetro.TorveLin.Drawing.Styles
{
	public class ScaledImageStyle
		: ImageStyle, IScaledStyle, ICloneable<ScaledImageStyle>
	{
		private Size _MaximumSize;
		private Size _MinimumSize;

		public ScaledImageStyle(Image image)
			: this(image, image.Size, image.Size)
		{
		}

		/// <summary>
		/// Stream and file constructors set both limits to the image's own size, so it is drawn at
		/// its native pixel size.
		/// </summary>
		public ScaledImageStyle(Stream stream)
			: base(stream)
		{
			_MinimumSize = this.Image.Size;
			_MaximumSize = this.Image.Size;
		}

		public ScaledImageStyle(string filePath)
			: base(filePath)
		{
			_MinimumSize = this.Image.Size;
			_MaximumSize = this.Image.Size;
		}

		public ScaledImageStyle(Image image, Size staticSize)
			: this(image, staticSize, staticSize)
		{
		}

		public ScaledImageStyle(Image image, Size minimumSize, Size maximumSize)
			: base(image)
		{
			_MinimumSize = minimumSize;
			_MaximumSize = maximumSize;
		}

		public new ScaledImageStyle Clone()
		{
			return new ScaledImageStyle(this.Image.Clone() as Image, _MinimumSize, _MaximumSize);
		}

		public static new ScaledImageStyle FromFile(string filePath)
		{
			return new ScaledImageStyle(filePath);
		}

		public static new ScaledImageStyle FromStream(Stream stream)
		{
			return new ScaledImageStyle(stream);
		}

		public static new ScaledImageStyle FromUri(Uri uri)
		{
			WebRequest request = WebRequest.Create(uri);
			Stream stream = request.GetResponse().GetResponseStream();
			return new ScaledImageStyle(stream);
		}

		internal override RectangleF MatchCurrentExtent(GraphicsContext context, RectangleF objectExtent)
		{
			Size objectSize = Size.Round(context.ToPixelSize(objectExtent));

			if (objectSize.Width >= _MinimumSize.Width &&
				objectSize.Height >= _MinimumSize.Height &&
				objectSize.Width <= _MaximumSize.Width &&
				objectSize.Height <= _MaximumSize.Height)
			{
				return objectExtent;
			}
			else
			{
				// Both dimensions are replaced together, and the minimum is checked first. With
				// minimum 16x16 and maximum 32x32, an object of 40x20 pixels becomes 32x32, and
				// one of 10x40 becomes 16x16.
				if (objectSize.Width < _MinimumSize.Width ||
					objectSize.Height < _MinimumSize.Height)
				{
					objectSize = _MinimumSize;
				}
				else if (objectSize.Width > _MaximumSize.Width ||
					objectSize.Height > _MaximumSize.Height)
				{
					objectSize = _MaximumSize;
				}

				// Converts the chosen pixel size back to world units and centers it on the
				// original extent's center.
				SizeF projectedSize = context.ToProjectedSize(objectSize);
				PointF objectCenter = RectangleFHelper.Center(objectExtent);

				return RectangleFHelper.CenterOn(new RectangleF(0, 0, projectedSize.Width, projectedSize.Height), objectCenter);
			}
		}

		protected override void OnPaint(GraphicsContext context, System.Drawing.Drawing2D.GraphicsPath path)
		{
			// Goes through this class's rectangle overload so path bounds are clamped too.
			OnPaint(context, path.GetBounds());
		}

		protected override void OnPaint(GraphicsContext context, RectangleF rectangle)
		{
			base.OnPaint(context, this.MatchCurrentExtent(context, rectangle));
		}

		public Size MaximumSize
		{
			get { return _MaximumSize; }
			set
			{
				// Checks run only when the value changes, whereas MinimumSize checks every
				// assignment.
				if (!_MaximumSize.Equals(value))
				{
					if (value.Width < _MinimumSize.Width)
					{ throw new ArgumentOutOfRangeException("MaximumSize", "The maximum width of an image cannot be less than the minimum width."); }

					if (value.Height < _MinimumSize.Height)
					{ throw new ArgumentOutOfRangeException("MaximumSize", "The maximum height of an image cannot be less than the minimum height."); }

					_MaximumSize = value;
				}
			}
		}

		public Size MinimumSize
		{
			get { return _MinimumSize; }
			set
			{
				if (value.Width > _MaximumSize.Width)
				{ throw new ArgumentOutOfRangeException("MinimumSize", "The minimum width of an image cannot be greater than the maximum width."); }

				if (value.Height > _MaximumSize.Height)
				{ throw new ArgumentOutOfRangeException("MinimumSize", "The minimum height of an image cannot be greater than the maximum height."); }

				_MinimumSize = value;
			}
		}
	}
}
