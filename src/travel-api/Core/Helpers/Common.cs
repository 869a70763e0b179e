/*
 * Convert objects to XML text and back with XmlSerializer; Serialize uses the value's runtime
 * type, so a null value throws, and Deserialize throws when the text's root element does not fit
 * T.
 */
using System.IO;
using System.Xml.Serialization;

namespace Core
{
    public class Common
    {
        public static string Serialize(object value)
        {
            XmlSerializer serializer = new XmlSerializer(value.GetType());
            using (StringWriter writer = new StringWriter())
            {
                serializer.Serialize(writer, value);
                return writer.ToString();
            }
        }

        public static T Deserialize<T>(string xml)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            using (StringReader reader = new StringReader(xml))
            {
                return (T)serializer.Deserialize(reader);
            }
        }
    }
}
