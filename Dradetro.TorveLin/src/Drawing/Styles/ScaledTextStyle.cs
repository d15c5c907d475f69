/*
 * Text label style that keeps rendered text height within a pixel range. Each paint or match
 * method measures the text height in pixels through the GraphicsContext and clamps it to
 * MinimumHeight..MaximumHeight. It then converts the clamped height back with ToProjectedSize to
 * get one uniform scale factor, and text already in range keeps its size. The MatchCurrentExtent
 * overloads place the text, or an estimated box for a string, beside or inside an object's extent
 * according to Alignment and return the resulting bounds; the path overloads transform the
 * caller's path in place.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Dradetro.TorveLin.Drawing.Styles
{
	public class ScaledTextStyle : TextStyle, IScaledTextStyle, ICloneable<ScaledTextStyle>
	{
		/// <summary>
		/// Height bounds in pixels, compared against context.ToPixelSize results; a height equal to
		/// a bound counts as in range, because only strictly lower or higher heights are clamped.
		/// </summary>
		private int _MaximumHeight;
		private int _MinimumHeight;

		/// <summary>
		/// Uses the font size, truncated to int, as both bounds, so a size of 9.75 gives bounds of
		/// 9 and 9 and every label is clamped to exactly that height.
		/// </summary>
		public ScaledTextStyle(Font font, SolidBrush solidBrush, LabelAlignment alignment, LabelAlignmentPrecision alignmentPrecision) :
			this(font, solidBrush, alignment, alignmentPrecision, (int)font.Size, (int)font.Size)
		{ }

		public ScaledTextStyle(Font font, SolidBrush solidBrush, LabelAlignment alignment, LabelAlignmentPrecision alignmentPrecision, int staticHeight) :
			this(font, solidBrush, alignment, alignmentPrecision, staticHeight, staticHeight)
		{ }

		/// <summary>
		/// Stores both bounds as given; only the property setters compare them with each other.
		/// </summary>
		public ScaledTextStyle(Font font, SolidBrush solidBrush, LabelAlignment alignment, LabelAlignmentPrecision alignmentPrecision, int minimumHeight, int maximumHeight) :
			base(font, solidBrush, alignment, alignmentPrecision)
		{
			_MinimumHeight = minimumHeight;
			_MaximumHeight = maximumHeight;
		}

		/// <summary>
		/// To move both bounds upward, set MaximumHeight first: going from 10–12 to 20–24 by
		/// setting MinimumHeight first throws, since 20 exceeds the old maximum of 12. Moving them
		/// downward needs the opposite order.
		/// </summary>
		public int MaximumHeight
		{
			get { return _MaximumHeight; }
			set
			{
				if(!_MaximumHeight.Equals(value))
				{
					// Equal bounds are accepted and pin the clamped height to a single value.
					if(value < _MinimumHeight)
						throw new ArgumentOutOfRangeException("MaximumSize", "The maximum width of an image cannot be less than the minimum width.");

					_MaximumHeight = value;
				}
			}
		}

		public int MinimumHeight
		{
			get { return _MinimumHeight; }
			set
			{
				if(value > _MaximumHeight)
					throw new ArgumentOutOfRangeException("MinimumSize", "The minimum width of an image cannot be greater than the maximum width.");

				_MinimumHeight = value;
			}
		}

		/// <summary>
		/// Accepts every context unconditionally, so painting is never declined on context grounds.
		/// </summary>
		public override bool CanPaint(GraphicsContext context)
		{
			return true;
		}

		public ScaledTextStyle Clone()
		{
			// Builds a new font and a new brush of the same color instead of sharing this style's
			// objects, then applies CopySettingsTo to the new instance.
			return CopySettingsTo(new ScaledTextStyle((Font)Font.Clone(), new SolidBrush(Brush.Color), Alignment, AlignmentPrecision, _MinimumHeight, _MaximumHeight));
		}

		internal override RectangleF MatchCurrentExtent(RectangleF objectExtent, GraphicsPath text)
		{
			// Takes the path's current bounds so that the first translation can move its top-left
			// corner to the origin before the alignment offset is added.
			RectangleF matchingExtent = text.GetBounds();
			Matrix matrix = new Matrix();
			matrix.Translate(-matchingExtent.Left, -matchingExtent.Top, MatrixOrder.Append);

			// Offsets place the text outside the extent on the named side: for an extent at
			// (10,20) sized 100 by 40 and text bounds at (3,5) sized 30 by 8, TopCenter translates
			// by (-3,-5) and then by (45,12). That gives bounds (45,12,30,8), directly above the
			// extent and centred on it. Alignment values not listed leave the text at the origin.
			switch(Alignment)
			{
				case LabelAlignment.TopLeft: matrix.Translate(objectExtent.Left - matchingExtent.Width, objectExtent.Top - matchingExtent.Height, MatrixOrder.Append); break;
				case LabelAlignment.TopCenter: matrix.Translate((objectExtent.Left + (objectExtent.Width * 0.5f)) - (matchingExtent.Width * 0.5f), objectExtent.Top - matchingExtent.Height, MatrixOrder.Append); break;
				case LabelAlignment.TopRight: matrix.Translate(objectExtent.Right, objectExtent.Top - matchingExtent.Height, MatrixOrder.Append); break;
				case LabelAlignment.MiddleLeft: matrix.Translate(objectExtent.Left - matchingExtent.Width, (objectExtent.Top + (objectExtent.Height * 0.5f)) - (matchingExtent.Height * 0.5f), MatrixOrder.Append); break;
				case LabelAlignment.MiddleCenter:
				case LabelAlignment.Centroid: matrix.Translate((objectExtent.Left + (objectExtent.Width * 0.5f)) - (matchingExtent.Width * 0.5f), (objectExtent.Top + (objectExtent.Height * 0.5f)) - (matchingExtent.Height * 0.5f), MatrixOrder.Append); break;
				case LabelAlignment.MiddleRight: matrix.Translate(objectExtent.Left + objectExtent.Width, (objectExtent.Top + (objectExtent.Height * 0.5f)) - (matchingExtent.Height * 0.5f), MatrixOrder.Append); break;
				case LabelAlignment.BottomLeft: matrix.Translate(objectExtent.Left - matchingExtent.Width, objectExtent.Bottom, MatrixOrder.Append); break;
				case LabelAlignment.BottomCenter: matrix.Translate((objectExtent.Left + (objectExtent.Width * 0.5f)) - (matchingExtent.Width * 0.5f), objectExtent.Bottom, MatrixOrder.Append); break;
				case LabelAlignment.BottomRight: matrix.Translate(objectExtent.Right, objectExtent.Bottom, MatrixOrder.Append); break;
			}

			// Transforms the caller's path in place; the returned rectangle is its new bounds.
			text.Transform(matrix);
			matrix.Dispose();
			return text.GetBounds();
		}

		internal override RectangleF MatchCurrentExtent(RectangleF objectExtent, string text)
		{
			// Null or empty text keeps the object's extent unchanged as its label box.
			if(String.IsNullOrEmpty(text))
				return objectExtent;

			// Estimates the label box without measuring glyphs: width grows with character count,
			// so a HalfFontSize of 5 and four characters give a width of 20, and the height is
			// HalfFontHeight.
			SizeF matchingExtent = new SizeF(HalfFontSize * text.Length, HalfFontHeight);
			PointF matchingLocation = PointF.Empty;
			switch(Alignment)
			{
				case LabelAlignment.TopLeft:
					matchingLocation = new PointF(objectExtent.Left - matchingExtent.Width, objectExtent.Top - matchingExtent.Height);
					break;
				case LabelAlignment.TopCenter:
					matchingLocation = new PointF((objectExtent.Left + (objectExtent.Width * 0.5f)) - (matchingExtent.Width * 0.5f), objectExtent.Top - matchingExtent.Height);
					break;
				case LabelAlignment.TopRight:
					matchingLocation = new PointF(objectExtent.Right, objectExtent.Top - matchingExtent.Height);
					break;
				case LabelAlignment.MiddleLeft:
					matchingLocation = new PointF(objectExtent.Left - matchingExtent.Width, (objectExtent.Top + (objectExtent.Height * 0.5f)) - (matchingExtent.Height * 0.5f));
					break;
				case LabelAlignment.MiddleCenter:
				case LabelAlignment.Centroid:
					matchingLocation = new PointF((objectExtent.Left + (objectExtent.Width * 0.5f)) - (matchingExtent.Width * 0.5f), (objectExtent.Top + (objectExtent.Height * 0.5f)) - (matchingExtent.Height * 0.5f));
					break;
				case LabelAlignment.MiddleRight:
					matchingLocation = new PointF(objectExtent.Left + objectExtent.Width, (objectExtent.Top + (objectExtent.Height * 0.5f)) - (matchingExtent.Height * 0.5f));
					break;
				case LabelAlignment.BottomLeft:
					matchingLocation = new PointF(objectExtent.Left - matchingExtent.Width, objectExtent.Bottom);
					break;
				case LabelAlignment.BottomCenter:
					matchingLocation = new PointF((objectExtent.Left + (objectExtent.Width * 0.5f)) - (matchingExtent.Width * 0.5f), objectExtent.Bottom);
					break;
				case LabelAlignment.BottomRight:
					matchingLocation = new PointF(objectExtent.Right, objectExtent.Bottom);
					break;
				// An unlisted alignment puts the box at (0,0) with the estimated size.
				default: matchingLocation = PointF.Empty; break;

			}

			return new RectangleF(matchingLocation.X, matchingLocation.Y, matchingExtent.Width, matchingExtent.Height);
		}

		internal RectangleF MatchCurrentExtent(GraphicsContext context, RectangleF objectExtent, GraphicsPath text)
		{
			// Scale stays 0 when the pixel height is already in range, which marks that no scaling
			// is needed.
			RectangleF matchingExtent = text.GetBounds();
			float scale = 0.0f;
			SizeF currentPixelSize = context.ToPixelSize(matchingExtent);
			// Example: a path 8 units tall that measures 4 pixels with MinimumHeight 10 is clamped
			// to 10 pixels; if ToProjectedSize maps that to 20 units, scale is 20 / 8 = 2.5.
			if(currentPixelSize.Height < _MinimumHeight || currentPixelSize.Height > _MaximumHeight)
			{
				if(currentPixelSize.Height < _MinimumHeight)
					currentPixelSize.Height = _MinimumHeight;
				else currentPixelSize.Height = _MaximumHeight;

				scale = context.ToProjectedSize(currentPixelSize).Height / matchingExtent.Height;
			}

			Matrix matrix = new Matrix();
			if(scale != 0.0f)
			{
				// The bounds are scaled about the origin, just as matrix.Scale scales the path, so
				// the translation below still moves the scaled path's top-left corner to the
				// origin.
				matchingExtent.X *= scale;
				matchingExtent.Y *= scale;
				matchingExtent.Height *= scale;
				matchingExtent.Width *= scale;
				matrix.Scale(scale, scale);
			}

			// Append order makes the scale act first and the translations after it.
			matrix.Translate(-matchingExtent.Left, -matchingExtent.Top, MatrixOrder.Append);
			
			switch(Alignment)
			{
				case LabelAlignment.TopLeft: matrix.Translate(objectExtent.Left - matchingExtent.Width, objectExtent.Top - matchingExtent.Height, MatrixOrder.Append); break;
				case LabelAlignment.TopCenter: matrix.Translate((objectExtent.Left + (objectExtent.Width * 0.5f)) - (matchingExtent.Width * 0.5f), objectExtent.Top - matchingExtent.Height, MatrixOrder.Append); break;
				case LabelAlignment.TopRight: matrix.Translate(objectExtent.Right, objectExtent.Top - matchingExtent.Height, MatrixOrder.Append); break;
				case LabelAlignment.MiddleLeft: matrix.Translate(objectExtent.Left - matchingExtent.Width, (objectExtent.Top + (objectExtent.Height * 0.5f)) - (matchingExtent.Height * 0.5f), MatrixOrder.Append); break;
				case LabelAlignment.MiddleCenter:
				case LabelAlignment.Centroid: matrix.Translate((objectExtent.Left + (objectExtent.Width * 0.5f)) - (matchingExtent.Width * 0.5f), (objectExtent.Top + (objectExtent.Height * 0.5f)) - (matchingExtent.Height * 0.5f), MatrixOrder.Append); break;
				case LabelAlignment.MiddleRight: matrix.Translate(objectExtent.Left + objectExtent.Width, (objectExtent.Top + (objectExtent.Height * 0.5f)) - (matchingExtent.Height * 0.5f), MatrixOrder.Append); break;
				case LabelAlignment.BottomLeft: matrix.Translate(objectExtent.Left - matchingExtent.Width, objectExtent.Bottom, MatrixOrder.Append); break;
				case LabelAlignment.BottomCenter: matrix.Translate((objectExtent.Left + (objectExtent.Width * 0.5f)) - (matchingExtent.Width * 0.5f), objectExtent.Bottom, MatrixOrder.Append); break;
				case LabelAlignment.BottomRight: matrix.Translate(objectExtent.Right, objectExtent.Bottom, MatrixOrder.Append); break;
			}

			text.Transform(matrix);
			matrix.Dispose();
			return text.GetBounds();
		}

		internal RectangleF MatchCurrentExtent(GraphicsContext context, RectangleF objectExtent, string text)
		{
			if(String.IsNullOrEmpty(text))
				return objectExtent;

			// Uses the same character-count estimate as the overload without a context, then
			// scales that box.
			SizeF matchingExtent = new SizeF(HalfFontSize * text.Length, HalfFontHeight);
			PointF matchingLocation = PointF.Empty;
			float scale = 0.0f;
			SizeF currentPixelSize = context.ToPixelSize(matchingExtent);
			if(currentPixelSize.Height < _MinimumHeight || currentPixelSize.Height > _MaximumHeight)
			{
				if(currentPixelSize.Height < _MinimumHeight)
					currentPixelSize.Height = _MinimumHeight;
				else currentPixelSize.Height = _MaximumHeight;

				scale = context.ToProjectedSize(currentPixelSize).Height / matchingExtent.Height;
			}

			// Only a positive scale is applied; 0 means the estimate was already inside the height
			// bounds.
			if(scale > 0.0f)
			{
				matchingLocation.X *= scale;
				matchingLocation.Y *= scale;
				matchingExtent.Height *= scale;
				matchingExtent.Width *= scale;
			}
			
			switch(Alignment)
			{
				case LabelAlignment.TopLeft:
					matchingLocation = new PointF(objectExtent.Left - matchingExtent.Width, objectExtent.Top - matchingExtent.Height);
					break;
				case LabelAlignment.TopCenter:
					matchingLocation = new PointF((objectExtent.Left + (objectExtent.Width * 0.5f)) - (matchingExtent.Width * 0.5f), objectExtent.Top - matchingExtent.Height);
					break;
				case LabelAlignment.TopRight:
					matchingLocation = new PointF(objectExtent.Right, objectExtent.Top - matchingExtent.Height);
					break;
				case LabelAlignment.MiddleLeft:
					matchingLocation = new PointF(objectExtent.Left - matchingExtent.Width, (objectExtent.Top + (objectExtent.Height * 0.5f)) - (matchingExtent.Height * 0.5f));
					break;
				case LabelAlignment.MiddleCenter:
				case LabelAlignment.Centroid:
					matchingLocation = new PointF((objectExtent.Left + (objectExtent.Width * 0.5f)) - (matchingExtent.Width * 0.5f), (objectExtent.Top + (objectExtent.Height * 0.5f)) - (matchingExtent.Height * 0.5f));
					break;
				case LabelAlignment.MiddleRight:
					matchingLocation = new PointF(objectExtent.Left + objectExtent.Width, (objectExtent.Top + (objectExtent.Height * 0.5f)) - (matchingExtent.Height * 0.5f));
					break;
				case LabelAlignment.BottomLeft:
					matchingLocation = new PointF(objectExtent.Left - matchingExtent.Width, objectExtent.Bottom);
					break;
				case LabelAlignment.BottomCenter:
					matchingLocation = new PointF((objectExtent.Left + (objectExtent.Width * 0.5f)) - (matchingExtent.Width * 0.5f), objectExtent.Bottom);
					break;
				case LabelAlignment.BottomRight:
					matchingLocation = new PointF(objectExtent.Right, objectExtent.Bottom);
					break;
				default: matchingLocation = PointF.Empty; break;

			}

			return new RectangleF(matchingLocation.X, matchingLocation.Y, matchingExtent.Width, matchingExtent.Height);
		}

		protected override void OnPaint(GraphicsContext context, GraphicsPath path)
		{
			// Measures the whole path's bounds in pixels and rounds them to whole pixels before
			// comparing with the bounds.
			RectangleF graphicsPathBoundingExtent = path.GetBounds();
			Size pixelSize = Size.Round(context.ToPixelSize(graphicsPathBoundingExtent));

			if(pixelSize.Height < _MinimumHeight || pixelSize.Height > _MaximumHeight)
			{
				if(pixelSize.Height < _MinimumHeight)
					pixelSize.Height = _MinimumHeight;
				else pixelSize.Height = _MaximumHeight;

				// A path of zero height has nothing to scale and keeps its size.
				float scale = graphicsPathBoundingExtent.Height != 0.0f ? context.ToProjectedSize(pixelSize).Height / graphicsPathBoundingExtent.Height : 1.0f;
				// The scale acts about the coordinate origin, so the clone's position changes
				// along with its size.
				Matrix matrix = new Matrix();
				matrix.Scale(scale, scale);

				// Scales a clone so the caller's path keeps its geometry; the clone is disposed
				// once the base class has painted it.
				GraphicsPath matchingPath = path.Clone() as GraphicsPath;
				matchingPath.Transform(matrix);

				base.OnPaint(context, matchingPath);
				matchingPath.Dispose();
			}
			else base.OnPaint(context, path);
		}

		public override void OnPaint(GraphicsContext context, string text, Angle alignment, PointF location)
		{
			// Turns the point into a zero-size rectangle and reuses the rectangle overload.
			OnPaint(context, text, alignment, new RectangleF(location.X, location.Y, 0, 0));
		}

		public override void OnPaint(GraphicsContext context, string text, Angle alignment, RectangleF rectangle)
		{
			// Here the layout rectangle, not the text itself, is measured in pixels.
			Size pixelSize = Size.Round(context.ToPixelSize(rectangle));

			if(pixelSize.Height < _MinimumHeight || pixelSize.Height > _MaximumHeight)
			{
				if(pixelSize.Height < _MinimumHeight)
					pixelSize.Height = _MinimumHeight;
				else pixelSize.Height = _MaximumHeight;

				// A rectangle of zero height has nothing to scale and keeps its size.
				float scale = rectangle.Height != 0.0f ? context.ToProjectedSize(pixelSize).Height / rectangle.Height : 1.0f;

				// Resizes the rectangle about its own centre, so (0,0,40,10) with scale 2 becomes
				// (-20,-5,80,20); the font passed to DrawString stays the style's own.
				PointF rectangleCenter = RectangleFHelper.Center(rectangle);
				rectangle.Width *= scale;
				rectangle.Height *= scale;
				rectangle = RectangleFHelper.CenterOn(rectangle, rectangleCenter);

				if(!alignment.IsEmpty)
				{
					// Rotates by the alignment angle about the centre of the pixel extent, on a
					// copy of the context transform, and restores context.Transform afterwards so
					// that later drawing is not rotated.
					Matrix alignmentMatrix = context.Transform.Clone();
					alignmentMatrix.RotateAt((float)alignment.DecimalDegrees, RectangleFHelper.Center(context.PixelExtent));
					context.Graphics.Transform = alignmentMatrix;
					context.Graphics.DrawString(text, Font, Brush, rectangle);
					context.Graphics.Transform = context.Transform;
				}
				else context.Graphics.DrawString(text, Font, Brush, rectangle);
			}
			else base.OnPaint(context, text, alignment, rectangle);
		}
	}
}
