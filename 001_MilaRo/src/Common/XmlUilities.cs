/*
 * Static helpers that turn an XML string into a typed object via XmlSerializer, or pull one
 * element's text out of it via XPath. Each call builds its own reader or DOM with the XML resolver
 * disabled and catches every exception, returning default(T) or null, so a parse failure looks the
 * same as a missing value.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace MilaRo.Common
{
    public class XmlUilities
    {
        static string TAG = "XmlUilities";

        public static T ReadXml<T>(string xml) where T : new()
        {
            return ReadXml<T>(xml, null);
        }
        /// <summary>
        /// nameSpace becomes the serializer's default namespace; ReadXml&lt;T&gt;(xml) passes null.
        /// </summary>
        public static T ReadXml<T>(string xml, string nameSpace) where T : new()
        {
            XmlTextReader xmlReader = null;
            try
            {
                XmlSerializer xmlSerializer = new XmlSerializer(typeof(T), nameSpace);
                xmlReader = new XmlTextReader(new StringReader(xml));
                // Without a resolver, external DTDs and entities are not fetched.
                xmlReader.XmlResolver = null;
                var dataStruct = (T)xmlSerializer.Deserialize(xmlReader);
                xmlReader.Close();
                return dataStruct;
            }
            catch (Exception)
            {
                return default(T);
            }
            finally
            {
                if (xmlReader != null)
                {
                    xmlReader.Close();
                }
            }
        }

        /// <summary>
        /// Find first compared <src>subnodeKey</src> node's Innertext in <src>xml</src> data content from a specified Node <code>key</code>
        /// </summary>
        public static string FindValue(string xml, string key, string subnodeKey)
        {
            string val = null;
            try
            {
                XmlDocument dom = new XmlDocument();
                dom.XmlResolver = null;
                dom.LoadXml(xml);
                XmlNode node, root = dom.DocumentElement;
                // The root must match key ignoring case; e.g. key release and subnodeKey Version
                // on <Release><Info><Version>2.1</Version></Info></Release> gives 2.1.
                if (String.Compare(root.Name, key, StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    node = root.SelectSingleNode("descendant::" + subnodeKey);
                    if (node != null)
                        val = node.InnerText;
                }
                
                return val;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
