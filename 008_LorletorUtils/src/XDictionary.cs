/*
 * Lets a Dictionary round-trip through XmlSerializer: WriteXml writes only the items inside the
 * wrapper the serializer opened, while ReadXml consumes that wrapper itself, start tag to end tag.
 * Each call builds its own key and value serializers.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Lorletor.Utils
{
    /// <summary>
    /// A Dictionary that XmlSerializer can write and read: each pair is an item element holding a
    /// key and a value element, each serialised with its own type's serializer.
    /// </summary>
    public class XDictionary<TKey, TValue> : Dictionary<TKey, TValue>, IXmlSerializable
    {
        private const string ITEM = "item";
        private const string KEY = "key";
        private const string VALUE = "value";

        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
            var keySerializer = new XmlSerializer(typeof(TKey), new XmlRootAttribute(KEY));
            var valueSerializer = new XmlSerializer(typeof(TValue), new XmlRootAttribute(VALUE));

            // Checked before ReadStartElement moves past it: a self-closing wrapper has no end
            // tag, so the loop and the final ReadEndElement would otherwise run past it.
            bool empty = reader.IsEmptyElement;
            reader.ReadStartElement();
            if (empty)
                return;

            reader.MoveToContent();
            // MoveToContent skips whitespace, so only item start tags or the wrapper's end tag
            // remain here.
            while (reader.NodeType != XmlNodeType.EndElement)
            {
                reader.ReadStartElement(ITEM);
                reader.MoveToContent();
                TKey key = (TKey)keySerializer.Deserialize(reader);
                reader.MoveToContent();
                TValue value = (TValue)valueSerializer.Deserialize(reader);
                reader.MoveToContent();
                reader.ReadEndElement();
                reader.MoveToContent();
                // The indexer lets a repeated key keep its last value instead of throwing as Add
                // would.
                this[key] = value;
            }
            reader.ReadEndElement();
        }

        public void WriteXml(XmlWriter writer)
        {
            var keySerializer = new XmlSerializer(typeof(TKey), new XmlRootAttribute(KEY));
            var valueSerializer = new XmlSerializer(typeof(TValue), new XmlRootAttribute(VALUE));
            var ns = new XmlSerializerNamespaces();
            // An empty prefix for the empty namespace keeps xsi and xsd declarations off each key
            // and value element.
            ns.Add(string.Empty, string.Empty);

            foreach (KeyValuePair<TKey, TValue> kvp in this)
            {
                writer.WriteStartElement(ITEM);
                keySerializer.Serialize(writer, kvp.Key, ns);
                valueSerializer.Serialize(writer, kvp.Value, ns);
                writer.WriteEndElement();
            }
        }
    }
}
