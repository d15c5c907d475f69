/*
 * Lets a generic dictionary go through XmlSerializer. Each entry is written as an item element
 * that holds a key element and a value element. Each of those is filled by its own XmlSerializer,
 * one for TKey and one for TValue. ReadXml expects exactly that layout and calls Add for every
 * entry, so it appends to whatever the dictionary already holds. The protected constructor passes
 * binary serialization data on to the base dictionary.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace LanvoLor.BusinessLogic.Generic
{
    /// <summary>
    /// Serializable generic dictionary
    /// </summary>
    [Serializable]
    [XmlRoot("dictionary")]
    public class SerializableDictionary<TKey, TValue>
        : Dictionary<TKey, TValue>, IXmlSerializable
    {
        #region Constructors
        public SerializableDictionary()
        {
        }

        protected SerializableDictionary(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
        #endregion

        #region IXmlSerializable Members
        public System.Xml.Schema.XmlSchema GetSchema()
        {
            // Null means no schema is supplied, which is what XmlSerializer accepts from
            // IXmlSerializable types.
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
            var keySerializer = new XmlSerializer(typeof(TKey));
            var valueSerializer = new XmlSerializer(typeof(TValue));

            // An empty dictionary element has no end tag, so emptiness must be checked before Read
            // moves past it. Otherwise the loop and the final ReadEndElement would consume the
            // parent's nodes.
            bool wasEmpty = reader.IsEmptyElement;
            reader.Read();

            if (wasEmpty)
                return;

            while (reader.NodeType != XmlNodeType.EndElement)
            {
                reader.ReadStartElement("item");

                reader.ReadStartElement("key");
                var key = (TKey)keySerializer.Deserialize(reader);
                reader.ReadEndElement();

                reader.ReadStartElement("value");
                var value = (TValue)valueSerializer.Deserialize(reader);
                reader.ReadEndElement();

                // Add throws on a duplicate key, so a document that repeats a key fails partway
                // through, with the earlier entries already added.
                Add(key, value);

                reader.ReadEndElement();
                // Skips whitespace between items so the loop test sees either the next item or the
                // closing element.
                reader.MoveToContent();
            }
            // Consumes the dictionary's own end tag, which leaves the reader positioned after it.
            reader.ReadEndElement();
        }

        public void WriteXml(XmlWriter writer)
        {
            var keySerializer = new XmlSerializer(typeof(TKey));
            var valueSerializer = new XmlSerializer(typeof(TValue));

            // Only the item elements are written here; the enclosing element is written by the
            // caller.
            foreach (TKey key in Keys)
            {
                writer.WriteStartElement("item");

                writer.WriteStartElement("key");
                keySerializer.Serialize(writer, key);
                writer.WriteEndElement();

                writer.WriteStartElement("value");

                TValue value = this[key];
                valueSerializer.Serialize(writer, value);
                writer.WriteEndElement();

                writer.WriteEndElement();
            }
        }
        #endregion
    }
}
