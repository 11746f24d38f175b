using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace BrivaRel.GarvaNor
{
    /// <summary>
    /// Turns the add-in's settings objects into text and back: XML (XmlSerializer, public
    /// read/write properties) for what is stored or encrypted, JSON for what is sent to web services.
    /// </summary>
    public static class Serializing
    {
        /// <summary>
        /// XML of the object, indented, with its declaration (as written to the settings files).
        /// </summary>
        public static string SerializeToXMLString(object obj)
        {
            XmlSerializer serializer = new XmlSerializer(obj.GetType());
            using (StringWriter writer = new StringWriter())
            {
                using (XmlWriter xmlWriter = XmlWriter.Create(writer, new XmlWriterSettings { Indent = true }))
                {
                    serializer.Serialize(xmlWriter, obj);
                }
                return writer.ToString();
            }
        }

        public static T DeserializeFromXMLString<T>(string xml)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            using (StringReader reader = new StringReader(xml))
            {
                return (T)serializer.Deserialize(reader);
            }
        }

        /// <summary>
        /// XML of the object on one line, without declaration (for text that is encrypted or copied).
        /// </summary>
        public static string SerializeToString(object obj)
        {
            XmlSerializer serializer = new XmlSerializer(obj.GetType());
            StringBuilder sb = new StringBuilder();
            using (XmlWriter xmlWriter = XmlWriter.Create(sb, new XmlWriterSettings { OmitXmlDeclaration = true }))
            {
                serializer.Serialize(xmlWriter, obj);
            }
            return sb.ToString();
        }

        public static T DeserializeFromString<T>(string text)
        {
            return DeserializeFromXMLString<T>(text);
        }

        /// <summary>
        /// JSON of the object's public properties.
        /// </summary>
        public static string SerializeToJSONString(object obj)
        {
            return System.Text.Json.JsonSerializer.Serialize(obj, obj.GetType());
        }
    }
}
