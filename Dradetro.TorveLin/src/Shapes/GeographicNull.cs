/*
 * Provides one shared placeholder that stands in for a geographic object but contributes nothing:
 * it never paints, matches no search, reports an empty projected extent and the lowest z-order,
 * and serializes as an empty GML null element.
 */
using System.Collections.Generic;
using System.Drawing;
using Dradetro.TorveLin.Drawing;
using Dradetro.TorveLin.Drawing.Styles;
using System.Xml;

namespace Dradetro.TorveLin.Shapes
{
    public sealed class GeographicNull : GeographicObject
    {
        /// <summary>
        /// The only instance, since the constructor is private; callers can compare against it by
        /// reference.
        /// </summary>
        public static readonly GeographicNull Default = new GeographicNull();

        private GeographicNull()
        {
            // Cleared at construction because the extent is always RectangleF.Empty and never
            // needs computing.
            IsProjectedExtentNeeded = false;
        }

        protected override RectangleF CalculateProjectedExtent()
        {
            return RectangleF.Empty;
        }

        public override bool CanPaint(GraphicsContext context)
        {
            return false;
        }

        protected override void OnPaint(GraphicsContext context)
        {
        }
        public override void Search(System.Drawing.PointF projectedPoint, List<GeographicObject> results)
        {
        }

        public override void WriteXml(XmlWriter writer)
        {
            // Writes an empty element with no attributes or content, in the GML namespace.
            writer.WriteStartElement(GmlXmlPrefix, "null", GmlXmlNamespace);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Always returns true
        /// </summary>
        public override bool IsEmpty
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Always returns int.MinValue; setting a value has no effect.
        /// </summary>
        public override int ZOrder
        {
            get
            {
                return int.MinValue;
            }
            set
            {
            }
        }
    }
}
