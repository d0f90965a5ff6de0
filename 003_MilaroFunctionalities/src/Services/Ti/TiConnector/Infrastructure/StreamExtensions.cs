/*
 * Deserializes an XML stream into T with XmlSerializer, reading through an XmlTextReader that
 * refuses DTDs.
 */
using System.Xml;
using System.Xml.Serialization;

namespace Milaro.Functionalities.Services.Ti.TiConnector.Infrastructure;

public static class StreamExtensions
{
    public static T? DeserializeXml<T>(this Stream stream)
    {
        using (var reader = new XmlTextReader(stream))
        {
            // With Prohibit, a document that contains a DTD throws rather than being parsed.
            reader.DtdProcessing = DtdProcessing.Prohibit;
            var serializer = new XmlSerializer(typeof(T));
            return (T?) serializer.Deserialize(reader);
        }
    }
}
