/*
 * Paints paths and rectangles by filling them with a texture brush and then, if CanPaint allows
 * it, outlining them with the inherited pen. Each paint pass starts by resetting the brush
 * transform and then scaling it to one fifth, so the texture scale does not build up from pass to
 * pass.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Dradetro.TorveLin.Drawing.Styles
{
	public class OutlinedTextureStyle : OutlinedStyle, ICloneable<OutlinedTextureStyle>
	{
		private TextureBrush _Brush;

		public OutlinedTextureStyle(Pen pen, TextureBrush brush) :
			base(pen)
		{
			if(brush == null)
				throw new ArgumentNullException("value", "The brush of an outlined textured style cannot be null.");

			_Brush = brush;
		}

		public TextureBrush Brush
		{
			get { return _Brush; }
			set
			{
				if(value == null)
					throw new ArgumentNullException("value", "Texture brushes cannot have a null brush.");

				_Brush = value;
			}
		}

		public OutlinedTextureStyle Clone()
		{
			// Clones the pen and the brush's image, so the copy shares no drawing objects with
			// this style.
			return new OutlinedTextureStyle((Pen)Pen.Clone(), new TextureBrush(Brush.Image.Clone() as Image));
		}

		protected override void OnPaint(GraphicsContext context, GraphicsPath path)
		{
			context.Graphics.FillPath(_Brush, path);

			// Only the outline is drawn under SyncRoot; the fill happens before the lock is taken.
			lock(SyncRoot)
			{
				if(CanPaint(context))
					context.Graphics.DrawPath(Pen, path);
			}
		}

		protected override void OnPaint(GraphicsContext context, RectangleF rectangle)
		{
			context.Graphics.FillRectangle(_Brush, rectangle);

			lock(SyncRoot)
			{
				if(CanPaint(context))
					context.Graphics.DrawRectangle(Pen, rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height);
			}
		}

		protected override void OnPaintStarted(GraphicsContext context)
		{
			base.OnPaintStarted(context);

			_Brush.ResetTransform();
			_Brush.ScaleTransform(0.2f, 0.2f, MatrixOrder.Append);
		}

		public override string ToString(string format, IFormatProvider formatProvider)
		{
			return "Outlined Texture (" + _Brush.Image.Size.ToString() + ")";
		}
	}
}
