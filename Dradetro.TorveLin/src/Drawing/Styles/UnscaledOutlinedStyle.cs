/*
 * Draws shape outlines only, with the stroke kept at a constant width on screen by giving the pen
 * the view's reverse transform when painting starts. Each paint overload draws either in world
 * coordinates under the Graphics transform or, when ScalePerPixel is below PercisionThreshold, in
 * pixel coordinates with the transform reset and then restored to context.Transform, all under
 * SyncRoot.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Xml;

namespace Dradetro.TorveLin.Drawing.Styles
{
    public class UnscaledOutlinedStyle : OutlinedStyle, ICloneable<UnscaledOutlinedStyle>
    {
        public UnscaledOutlinedStyle(Pen pen)
            : base(pen)
        {
        }

        public UnscaledOutlinedStyle(Color outlineColor, Distance width)
            : base(outlineColor, width)
        {
        }

        public UnscaledOutlinedStyle(Color outlineColor, float widthInKilometers)
            : base(outlineColor, widthInKilometers)
        {
        }

        public override bool CanPaint(GraphicsContext context)
        {
            // Reports that it can paint in every context, without consulting the base class.
            return true;
        }

        public UnscaledOutlinedStyle Clone()
        {
            // The clone gets a new pen built from the color and width, not this instance's Pen.
            return new UnscaledOutlinedStyle(OutlineColor, PenWidth);
        }

        protected override void OnPaint(GraphicsContext context, GraphicsPath path)
        {
            lock (SyncRoot)
            {
                if (context.ScalePerPixel < PercisionThreshold)
                {
                    // Only the clone is moved to pixel coordinates, so the caller's path stays in
                    // world units; the clone is disposed after drawing.
                    GraphicsPath pixelGraphicsPath = (GraphicsPath)path.Clone();
                    pixelGraphicsPath.Transform(context.Transform);
                    context.Graphics.ResetTransform();
                    context.Graphics.DrawPath(Pen, pixelGraphicsPath);
                    // Restoring context.Transform keeps later drawing on the shared Graphics in
                    // world coordinates.
                    context.Graphics.Transform = context.Transform;
                    pixelGraphicsPath.Dispose();
                }
                else
                {
                    context.Graphics.DrawPath(Pen, path);
                }
            }
        }

        protected override void OnPaint(GraphicsContext context, RectangleF rectangle)
        {
            lock (SyncRoot)
            {
                if (context.ScalePerPixel < PercisionThreshold)
                {
                    RectangleF pixelRectangle = context.ToPixel(rectangle);
                    context.Graphics.ResetTransform();
                    context.Graphics.DrawRectangle(Pen, pixelRectangle.X, pixelRectangle.Y, pixelRectangle.Width, pixelRectangle.Height);
                    context.Graphics.Transform = context.Transform;
                }
                else
                {
                    context.Graphics.DrawRectangle(Pen, rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height);
                }
            }
        }

        protected override void OnPaintStarted(GraphicsContext context)
        {
            lock (SyncRoot)
            {
                Pen.Transform = context.ReverseTransform;
            }
        }

        public override string ToString(string format, IFormatProvider formatProvider)
        {
            return "Outlined (Unscaled) (" + OutlineColor.ToString() + ")";
        }

        public override void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement(GmlXmlPrefix, "style", GmlXmlNamespace);
            // Writes the stroke entries only: a pen color of 0xFF0000FF gives
            // "stroke:#0000FF;stroke-opacity:#FF;stroke-width:#" followed by the width and a
            // closing semicolon.
            int penArgb = Pen.Color.ToArgb();
            writer.WriteString("stroke:#");
            writer.WriteString((penArgb & 0xFFFFFF).ToString("X6"));
            writer.WriteString(";");
            writer.WriteString("stroke-opacity:#");
            writer.WriteString(((penArgb >> 24) & 0xFF).ToString("X2"));
            writer.WriteString(";");
            writer.WriteString("stroke-width:#");
            writer.WriteString(Pen.Width.ToString("G7", CultureInfo.InvariantCulture));
            writer.WriteString(";");
            writer.WriteEndElement();
        }
    }
}
