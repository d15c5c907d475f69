/*
 * Fills paths and rectangles with a TextureBrush whose transform is reset to a uniform 0.3 scale
 * each time painting starts. The brush lives in one field that the Brush property guards against
 * null, and both paint overloads use it as is.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Dradetro.TorveLin.Drawing.Styles
{
    public class TextureStyle : Style, ICloneable<TextureStyle>
    {
        private TextureBrush _Brush;

        public TextureStyle(TextureBrush brush)
        {
            Brush = brush;
        }

        public TextureStyle Clone()
        {
            // The copy gets a new brush built from a clone of the brush image, so the two styles
            // do not share one Image object.
            return new TextureStyle(new TextureBrush(Brush.Image.Clone() as Image));
        }

        protected override void OnPaint(GraphicsContext context, GraphicsPath path)
        {
            context.Graphics.FillPath(_Brush, path);
        }

        protected override void OnPaint(GraphicsContext context, RectangleF rectangle)
        {
            context.Graphics.FillRectangle(_Brush, rectangle);
        }

        protected override void OnPaintStarted(GraphicsContext context)
        {
            lock (SyncRoot)
            {
                // Resetting first keeps the scale from compounding: without it, each paint pass
                // would multiply the previous 0.3 by 0.3 again.
                _Brush.ResetTransform();
                _Brush.ScaleTransform(0.3f, 0.3f, MatrixOrder.Append);
            }
        }

        public override string ToString(string format, IFormatProvider formatProvider)
        {
            return "Texture Style";
        }

        public TextureBrush Brush
        {
            get
            {
                return _Brush;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value", "Texture brushes cannot have a null brush.");
                }

                _Brush = value;
            }
        }
    }
}
