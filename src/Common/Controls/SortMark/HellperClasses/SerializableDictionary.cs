/*
 * A generic dictionary that serializes itself to XML. WriteXml writes one item element per entry,
 * with key and value child elements. Each child wraps the output of an XmlSerializer built for
 * TKey or TValue. ReadXml reads that same layout back and adds entries in document order. The
 * enclosing dictionary element is written by the caller, but ReadXml consumes it itself.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.SortMark.HellperClasses
{
    [XmlRoot("dictionary")]
    public class SerializableDictionary<TKey, TValue> 
        : Dictionary<TKey, TValue>, IXmlSerializable
    {
        #region IXmlSerializable Members
        public System.Xml.Schema.XmlSchema GetSchema()
        {
            // IXmlSerializable expects null here; no schema is described.
            return null;
        }

        public void ReadXml(System.Xml.XmlReader reader)
        {
            XmlSerializer keySerializer = new XmlSerializer(typeof(TKey));
            XmlSerializer valueSerializer = new XmlSerializer(typeof(TValue));

            // An empty element such as <dictionary/> has no end tag. It is consumed by the Read
            // call, and the method then returns before the loop could look for one.
            bool wasEmpty = reader.IsEmptyElement;
            reader.Read();

            if (wasEmpty)
                return;

            // Each pass consumes exactly one item element, key then value, ending on the next item
            // or on the wrapper's end tag.
            while (reader.NodeType != System.Xml.XmlNodeType.EndElement)
            {
                reader.ReadStartElement("item");

                reader.ReadStartElement("key");
                TKey key = (TKey)keySerializer.Deserialize(reader);
                reader.ReadEndElement();

                reader.ReadStartElement("value");
                TValue value = (TValue)valueSerializer.Deserialize(reader);
                reader.ReadEndElement();

                // Add throws on a duplicate key, so a document that repeats a key fails to load.
                this.Add(key, value);

                reader.ReadEndElement();
                // MoveToContent skips whitespace between items, so the loop test sees the next
                // element or the end tag.
                reader.MoveToContent();
            }
            // Consumes the wrapper's end tag, leaving the reader after the dictionary.
            reader.ReadEndElement();
        }

        public void WriteXml(System.Xml.XmlWriter writer)
        {
            XmlSerializer keySerializer = new XmlSerializer(typeof(TKey));
            XmlSerializer valueSerializer = new XmlSerializer(typeof(TValue));

            // Entries are written in the order the Keys collection enumerates them.
            foreach (TKey key in this.Keys)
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
