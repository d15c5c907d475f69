/*
 * Paints shapes with a solid fill and an outline whose stroke width does not follow the view's
 * scale. When painting starts, OnPaintStarted gives the pen the context's reverse transform. Each
 * paint overload then either draws in world coordinates under the Graphics transform, or, when
 * ScalePerPixel is below PercisionThreshold, converts the geometry to pixels, draws with the
 * transform reset and restores context.Transform. Drawing and pen changes happen under SyncRoot,
 * and WriteXml saves colors, alpha values and pen width as one style string.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Xml;

namespace Dradetro.TorveLin.Drawing.Styles
{
    public class UnscaledOutlinedFilledStyle : OutlinedFilledStyle, ICloneable<UnscaledOutlinedFilledStyle>
    {
        public UnscaledOutlinedFilledStyle(Pen pen, SolidBrush brush)
            : base(pen, brush)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UnscaledOutlinedFilledStyle"/> class.
        /// </summary>
        /// <param name="outlineColor">used for <see cref="Pen"/> creation.</param>
        /// <param name="outlineWidth">in kilometers. used for <see cref="Pen"/> creation.</param>
        /// <param name="fillColor">used for <see cref="Brush"/> creation.</param>
        public UnscaledOutlinedFilledStyle(Color outlineColor, float outlineWidth, Color fillColor)
            : base(outlineColor, Distance.FromKilometers(outlineWidth), fillColor)
        { }

        public UnscaledOutlinedFilledStyle Clone()
        {
            // Builds a fresh pen and brush from the stored colors and width instead of sharing
            // this instance's Pen and Brush objects.
            return new UnscaledOutlinedFilledStyle(OutlineColor, PenWidth, FillColor);
        }

        protected override void OnPaint(GraphicsContext context, GraphicsPath path)
        {
            lock (SyncRoot)
            {
                if (context.ScalePerPixel < PercisionThreshold)
                {
                    // The path is cloned so that moving it to pixel coordinates leaves the
                    // caller's world-coordinate path unchanged; the clone is disposed once drawn.
                    GraphicsPath pixelGraphicsPath = (GraphicsPath)path.Clone();
                    pixelGraphicsPath.Transform(context.Transform);
                    // With the transform reset, the pixel path is drawn as is; Graphics.Transform
                    // must be set back to context.Transform afterwards, or shapes painted later on
                    // the same Graphics would land in pixel space.
                    context.Graphics.ResetTransform();
                    // The fill is drawn before the outline so the outline lies on top of it.
                    context.Graphics.FillPath(Brush, pixelGraphicsPath);
                    lock (SyncRoot)
                    {
                        context.Graphics.DrawPath(Pen, pixelGraphicsPath);
                    }
                    context.Graphics.Transform = context.Transform;
                    pixelGraphicsPath.Dispose();
                }
                else
                {
                    context.Graphics.FillPath(Brush, path);
                    lock (SyncRoot)
                    {
                        context.Graphics.DrawPath(Pen, path);
                    }
                }
            }
        }

        protected override void OnPaint(GraphicsContext context, RectangleF rectangle)
        {
            lock (SyncRoot)
            {
                if (context.ScalePerPixel < PercisionThreshold)
                {
                    // ToPixel maps the world rectangle to pixel space, and the same reset, draw,
                    // restore order as the path overload follows.
                    RectangleF pixelRectangle = context.ToPixel(rectangle);
                    context.Graphics.ResetTransform();
                    context.Graphics.FillRectangle(Brush, pixelRectangle.X, pixelRectangle.Y, pixelRectangle.Width, pixelRectangle.Height);
                    lock (SyncRoot)
                    {
                        context.Graphics.DrawRectangle(Pen, pixelRectangle.X, pixelRectangle.Y, pixelRectangle.Width, pixelRectangle.Height);
                    }
                    context.Graphics.Transform = context.Transform;
                }
                else
                {
                    context.Graphics.FillRectangle(Brush, rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height);
                    lock (SyncRoot)
                    {
                        context.Graphics.DrawRectangle(Pen, rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height);
                    }
                }
            }
        }

        protected override void OnPaintStarted(GraphicsContext context)
        {
            lock (SyncRoot)
            {
                // With the pen carrying the inverse of the view transform, the two cancel for the
                // stroke while the Graphics holds context.Transform, so the outline keeps the same
                // width on screen at any zoom.
                Pen.Transform = context.ReverseTransform;
            }
        }

        public override string ToString(string format, IFormatProvider formatProvider)
        {
            return "Outlined (Unscaled) and Filled (" + OutlineColor.ToString() + ", " + FillColor.ToString() + ")";
        }

        public override void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement(GmlXmlPrefix, "style", GmlXmlNamespace);
            // ToArgb packs alpha in the top byte: a pen color of 0x80FF0000 gives stroke FF0000
            // and opacity 80. The shift keeps the sign when alpha is 0x80 or more, so the 0xFF
            // mask is needed to get a value from 0 to 255.
            int penArgb = Pen.Color.ToArgb();
            writer.WriteString("stroke:#");
            writer.WriteString((penArgb & 0xFFFFFF).ToString("X6"));
            writer.WriteString(";");
            writer.WriteString("stroke-opacity:#");
            writer.WriteString(((penArgb >> 24) & 0xFF).ToString("X2"));
            writer.WriteString(";");
            writer.WriteString("stroke-width:#");
            // G7 with the invariant culture writes the width with a dot as decimal separator
            // whatever the current culture is.
            writer.WriteString(Pen.Width.ToString("G7", CultureInfo.InvariantCulture));
            writer.WriteString(";");
            int brushArgb = Brush.Color.ToArgb();
            writer.WriteString("fill:#");
            writer.WriteString((brushArgb & 0xFFFFFF).ToString("X6"));
            writer.WriteString(";");
            writer.WriteString("fill-opacity:#");
            writer.WriteString(((brushArgb >> 24) & 0xFF).ToString("X2"));
            writer.WriteString(";");
            writer.WriteEndElement();
        }
    }
}
