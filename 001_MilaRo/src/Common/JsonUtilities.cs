using System;

namespace MilaRo.Common
{
    using System.IO;
    using System.Net;
    using System.Text;
    using System.Collections.Generic;
    using System.Text.RegularExpressions;
    using System.Runtime.Serialization.Json;
    using System.Runtime.Serialization.Formatters;

    using MilaRo.Common.Diagnostics;

    /// <summary>
    /// !WARNING:
    /// Json library can't support 'null' filed, and any document contain 'null' can't be deserialized sucessfully.
    /// So need RemoveJsonNullFields
    /// </summary>
    public class JsonUtilities
    {
        static string TAG = "JsonUtilities";

        /// <summary>
        ///  get json string of an object
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static string GetJson(object obj)
        {
            // Uses the runtime type, so members of a derived class are written. A null obj throws
            // here.
            DataContractJsonSerializer serializer = new DataContractJsonSerializer(obj.GetType());

            string result = "";
            using (MemoryStream stream = new MemoryStream())
            {
                serializer.WriteObject(stream, obj);
                result = Encoding.UTF8.GetString(stream.ToArray());
            }
            return result;
        }

        /// <summary>
        ///  get json bytes of an object
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static byte[] GetJsonBytes<T>(T obj)
        {
            // Uses the static type T rather than the runtime type that GetJson uses.
            DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(T));
            using (MemoryStream stream = new MemoryStream())
            {
                serializer.WriteObject(stream, obj);
                return stream.ToArray();
            }
        }
        /// <summary>
        /// Read object typed T from Json string with all kinds of types
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="json"></param>
        /// <returns></returns>
        public static T ReadJson<T>(string json) where T : new()
        {
            List<Type> types = new List<Type>();

            return ReadJson<T>(json, types);
        }

        /// <typeparam name="T"></typeparam>
        /// <param name="json"></param>
        /// <param name="types">appended type dict</param>
        /// <returns></returns>
        public static T ReadJson<T>(string json, List<Type> types) where T : new()
        {
            try
            {
                // Any failure, including null json or malformed text, is logged and returns
                // default(T).
                using (MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(json)))
                {
                    // types adds known types for polymorphic members. An empty list leaves only T
                    // and its declared known types.
                    DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(T), types);

                    return (T)serializer.ReadObject(stream);
                }
            }
            catch (Exception e)
            {
                Logger.W(TAG, "Error to serializer json " + e);
                return default(T);
            }
        }

        public static string RemoveJsonNullFields(string json)
        {
            // Removes "name":null, or ,"name":null pieces, allowing spaces before null. For
            // example, {"a":1,"b":null,"c":2} becomes {"a":1,"c":2} and {"a":1,"b":null} becomes
            // {"a":1}. A lone {"b":null} has no comma on either side and stays unchanged. The
            // match works on raw text, not on parsed JSON.
            string regex_null = "(((\"\\w+\":)+?)[' ']*?null,)|(((,\"\\w+\":)+?)[' ']*?null)";
            Regex r = new Regex(regex_null, RegexOptions.None);
            return r.Replace(json, string.Empty);
        }

        /// <summary>
        /// Remove null fields and '__type' type hints, and unquote single word field names
        /// </summary>
        /// <param name="json"></param>
        /// <returns></returns>
        public static string ConvertDotNetJsonToLePhone(string json)
        {
            string unwrappedJson = RemoveJsonNullFields(json);

            // Strips type hints together with a trailing comma when one follows, e.g.
            // {"__type":"Foo:#Bar","x":1} becomes {"x":1}. This must run before unquoting, because
            // that step would turn the hint name into __type: and this pattern would no longer
            // match.
            string regex__type = "\"__type\":\"[\\w\\/#.:]+\",?";
            Regex r = new Regex(regex__type, RegexOptions.None);
            unwrappedJson = r.Replace(unwrappedJson, string.Empty);

            //Single Word filed
            string regex_singleword_field = "\\B[\\{,]{0}\\\"\\w+\\\":\\b?";
            r = new Regex(regex_singleword_field, RegexOptions.None);
            unwrappedJson = r.Replace(unwrappedJson, new MatchEvaluator(RemoveQuotation));
            return unwrappedJson;

        }

        public static string ConvertLePhoneToDotNetJson(string json)
        {
            string result = string.Empty;
            // Quotes a bare word name that directly follows { or , and precedes a colon, e.g.
            // {x:1,y:"z"} becomes {"x":1,"y":"z"}. Names already in quotes are skipped because the
            // lookbehind needs { or , right before the word, so a space after the comma also
            // prevents a match.
            string regular_no_space = "\\b(?<=[\\{,]{1})(\\w+)(?=:)\\b?";
            Regex r = new Regex(regular_no_space, RegexOptions.None);
            result = r.Replace(json, new MatchEvaluator(AddQuotation));

            // Turns escaped \/ back into a plain /, e.g. "a\/b" becomes "a/b".
            r = new Regex("\\\\/", RegexOptions.None);
            result = r.Replace(result, "/");

            return result;
        }

        static string AddQuotation(Match m)
        {
            return string.Format("\"{0}\"", m.Value);
        }

        static string RemoveQuotation(Match m)
        {
            return m.Value.Replace("\"", string.Empty);
        }
    }
}
