// A small type of the library that was not shipped with it, written from the way its own code
// uses it.
using System.Collections.Generic;
using System.IO;
using System.Xml;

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
