// Further small types of the library that were not shipped with it, written from the way its
// own code uses them.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Xml;

namespace Dradetro.TorveLin.Drawing
{
    /// <summary>
    /// Keeps the pens, brushes, fonts and other drawing objects shared by the library's static
    /// styles, and disposes them all when the process ends.
    /// </summary>
    public static class DisposalManager
    {
        private static readonly List<IDisposable> _Items = new List<IDisposable>();

        static DisposalManager()
        {
            AppDomain.CurrentDomain.ProcessExit += (sender, e) => DisposeAll();
        }

        public static object Add(IDisposable item)
        {
            lock (_Items)
            {
                _Items.Add(item);
            }
            return item;
        }

        public static Pen Pen(Color color)
        {
            return (Pen)Add(new Pen(color));
        }

        public static Pen Pen(Color color, float width)
        {
            return (Pen)Add(new Pen(color, width));
        }

        public static Pen Pen(Brush brush, float width)
        {
            return (Pen)Add(new Pen(brush, width));
        }

        public static SolidBrush SolidBrush(Color color)
        {
            return (SolidBrush)Add(new SolidBrush(color));
        }

        public static Font Font(string familyName, float emSize, FontStyle style)
        {
            return (Font)Add(new Font(familyName, emSize, style));
        }

        public static T Image<T>(T image) where T : Image
        {
            return (T)Add(image);
        }

        private static void DisposeAll()
        {
            lock (_Items)
            {
                foreach (IDisposable item in _Items)
                {
                    try
                    {
                        item.Dispose();
                    }
                    catch (Exception)
                    {
                    }
                }
                _Items.Clear();
            }
        }
    }
}

namespace Dradetro.TorveLin.Drawing.Styles
{
    /// <summary>
    /// An image style shared by the library's static styles: its image belongs to the library and
    /// is not disposed with the style.
    /// </summary>
    public class ProtectedImageStyle : ImageStyle
    {
        public ProtectedImageStyle(Image image)
            : base(image)
        {
        }

        protected override void Dispose(bool disposing)
        {
            // The image is shared; only the base Style's own resources are released.
        }
    }
}

namespace Dradetro.TorveLin.Projections
{
    /// <summary>
    /// The kinds of oblique translation of <see cref="ProjectorMath.Translate"/>.
    /// </summary>
    public enum TransTypes
    {
        NormalizerPlus,
        CenterMeridian,
        CylandrilizeAtNormal
    }

    /// <summary>
    /// Thrown when a latitude lies outside the range a projection accepts.
    /// </summary>
    public class LatitudeOutOfRangeException : ProjectionException
    {
        public LatitudeOutOfRangeException()
            : base("The latitude is outside the range the projection accepts.")
        {
        }
    }
}

namespace Dradetro.TorveLin.Geodesy
{
    /// <summary>
    /// Names the EPSG number of a predefined coordinate system field.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class EPSGNumberAttribute : Attribute
    {
        private readonly int _epsgNumber;

        public EPSGNumberAttribute(int epsgNumber)
        {
            _epsgNumber = epsgNumber;
        }

        public int EPSGNumber
        {
            get { return _epsgNumber; }
        }
    }
}

namespace Dradetro.TorveLin.Shapes
{
    using Dradetro.TorveLin.Drawing;
    using Dradetro.TorveLin.Drawing.Styles;

    /// <summary>
    /// Fills the whole visible area with a style, under everything else.
    /// </summary>
    public class Background : GeographicObject
    {
        private Style _Style;
        private int _ZOrder = int.MinValue;

        public Background()
            : this(Styles.Ocean)
        {
        }

        public Background(Style style)
        {
            _Style = style;
            IsProjectedExtentNeeded = true;
        }

        public Style Style
        {
            get { return _Style; }
            set { _Style = value; }
        }

        protected override RectangleF CalculateProjectedExtent()
        {
            return Projection.MaximumProjectedExtent;
        }

        protected override void OnPaint(GraphicsContext context)
        {
            _Style.InvokePaint(context, context.ProjectedExtent);
        }

        public override void Search(PointF projectedLocation, List<GeographicObject> results)
        {
        }

        public override bool IsEmpty
        {
            get { return false; }
        }

        public override int ZOrder
        {
            get { return _ZOrder; }
            set { _ZOrder = value; }
        }
    }

    /// <summary>
    /// Orders default tile names ("level-x-y") by zoom level, then x, then y.
    /// </summary>
    internal sealed class DefaultTileSortComparer : IComparer<string>
    {
        public static readonly DefaultTileSortComparer Default = new DefaultTileSortComparer();

        public int Compare(string left, string right)
        {
            int leftLevel, leftX, leftY, rightLevel, rightX, rightY;
            Tile.ParseTileNameString(left, out leftLevel, out leftX, out leftY);
            Tile.ParseTileNameString(right, out rightLevel, out rightX, out rightY);
            int result = leftLevel.CompareTo(rightLevel);
            if (result == 0)
            {
                result = leftX.CompareTo(rightX);
            }
            if (result == 0)
            {
                result = leftY.CompareTo(rightY);
            }
            return result;
        }
    }
}

namespace Dradetro.TorveLin.Shapes.IO
{
    /// <summary>
    /// Writes geographic objects to a GML feature collection.
    /// </summary>
    public sealed class GmlWriter
    {
        private readonly Stream _stream;
        private readonly List<GeographicObject> _items = new List<GeographicObject>();

        public GmlWriter(Stream stream)
        {
            _stream = stream;
        }

        public void Add(IEnumerable<GeographicObject> items)
        {
            _items.AddRange(items);
        }

        /// <summary>
        /// Writes every added object as a feature member and closes the stream.
        /// </summary>
        public void BeginSave()
        {
            XmlWriterSettings settings = new XmlWriterSettings { Indent = true };
            using (XmlWriter writer = XmlWriter.Create(_stream, settings))
            {
                writer.WriteStartDocument();
                writer.WriteStartElement(GeographicObject.GmlXmlPrefix, "FeatureCollection", GeographicObject.GmlXmlNamespace);
                writer.WriteAttributeString("xmlns", GeographicObject.TorveLinXmlPrefix, null, GeographicObject.TorveLinXmlNamespace);
                foreach (GeographicObject item in _items)
                {
                    writer.WriteStartElement(GeographicObject.GmlXmlPrefix, "featureMember", GeographicObject.GmlXmlNamespace);
                    item.WriteXml(writer);
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
                writer.WriteEndDocument();
            }
            _stream.Close();
        }
    }
}
