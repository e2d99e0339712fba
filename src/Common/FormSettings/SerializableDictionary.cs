/*
 * Converts a generic dictionary to XML and back by writing each entry as an item element. Each
 * item holds a key element and a value element, and each of those is filled by an XmlSerializer
 * built for the key or value type. WriteXml writes only the items, so the caller must write the
 * enclosing element. ReadXml consumes the enclosing element itself, including its end tag.
 */
using System.Collections.Generic;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Xml;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.FormSettings
{
    [XmlRoot("dictionary")]
    public class SerializableDictionary<TKey, TValue>
: Dictionary<TKey, TValue>, IXmlSerializable
    {
        public XmlSchema GetSchema()
        {
            return (null);
        }

        public void ReadXml(XmlReader reader)
        {
            XmlSerializer keySerializer = new XmlSerializer(typeof(TKey));
            XmlSerializer valueSerializer = new XmlSerializer(typeof(TValue));
            // A self-closing dictionary element has no children and no separate end tag, so after
            // the single Read there is nothing left to consume and the method must return before
            // the loop.
            bool wasEmpty = reader.IsEmptyElement;
            reader.Read();

            if (wasEmpty)
                return;

            while (reader.NodeType != System.Xml.XmlNodeType.EndElement)
            {
                reader.ReadStartElement("item");

                reader.ReadStartElement("key");
                TKey key = (TKey)keySerializer.Deserialize(reader);
                reader.ReadEndElement();

                reader.ReadStartElement("value");
                TValue value = (TValue)valueSerializer.Deserialize(reader);
                reader.ReadEndElement();

                // Entries are added to whatever the dictionary already holds, so a key repeated in
                // the XML, or one already present, makes Add throw partway through reading.
                this.Add(key, value);

                reader.ReadEndElement();
                // MoveToContent skips whitespace between items, so the loop test sees either the
                // next item start or the dictionary's end element.
                reader.MoveToContent();
            }
            reader.ReadEndElement();
        }
        public void WriteXml(XmlWriter writer)
        {
            XmlSerializer keySerializer = new XmlSerializer(typeof(TKey));
            XmlSerializer valueSerializer = new XmlSerializer(typeof(TValue));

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
    }
}
