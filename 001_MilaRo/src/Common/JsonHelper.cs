/*
 * Wraps the nested dictionaries, arrays, lists and primitive values of a JSON tree, and writes
 * such a tree back to text. JsonValue and JsonArray, like the JsonObject they build, hold the raw
 * objects of the tree. The array indexer builds a new wrapper around the stored item on every
 * read, and Add unwraps an element back to its raw storage. JsonWriter walks the same raw shapes
 * recursively and picks object, array or value output by the stored type. JsonHelperTest runs a
 * read, reserialize and build round trip against files.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web.Script.Serialization;

namespace MilaRo.Common
{
    /// <summary>
    /// Holds one scalar as a boxed long, double or string. The internal constructor accepts
    /// whatever raw object a tree holds, including null, which the writer prints as null.
    /// </summary>
    public class JsonValue : JsonElement
    {
        internal object _o;

        public JsonValue(long value)
        {
            _o = value;
        }

        public JsonValue(double value)
        {
            _o = value;
        }

        public JsonValue(string value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("we don't support null string");
            }
            _o = value;
        }

        internal JsonValue(object o)
        {
            _o = o;
        }

        /// <summary>
        /// Int32 and Int64 both count as integers. GetInt and GetDouble reparse the text form of
        /// the stored value, so GetInt on a stored 3.5 throws, while GetDouble on a stored 7
        /// returns 7.0.
        /// </summary>
        public bool IsInt { get { return _o.GetType() == typeof(Int32) || _o.GetType() == typeof(Int64); } }
        public bool IsDouble { get { return _o.GetType() == typeof(double); } }
        public bool IsString { get { return _o.GetType() == typeof(string); } }

        public long GetInt()
        {
            return long.Parse(_o.ToString());
        }

        public double GetDouble()
        {
            return double.Parse(_o.ToString());
        }

        /// <summary>
        /// Returns null rather than converting when the stored value is not a string.
        /// </summary>
        public string GetString()
        {
            return _o as string;
        }
    }

    /// <summary>
    /// Backed by a List&lt;object&gt; of raw items. A list passed in is shared, but an object[] is
    /// copied into a new list, so changes made through a wrapper over an object[] item do not reach
    /// the parent.
    /// </summary>
    public class JsonArray : JsonElement, System.Collections.IEnumerable
    {
        internal List<object> _items;

        internal JsonArray(List<object> items)
        {
            _items = items;
        }

        internal JsonArray(object[] items)
        {
            _items = new List<object>(items);
        }

        public JsonArray()
        {
            _items = new List<object>();
        }

        public int Length
        {
            get
            {
                return _items.Count;
            }
        }

        /// <summary>
        /// Out-of-range indices give null. Otherwise a Dictionary&lt;string, object&gt; item
        /// becomes a JsonObject, an object[] or List&lt;object&gt; becomes a JsonArray, and
        /// anything else becomes a JsonValue, each one a new wrapper per call.
        /// </summary>
        public JsonElement this[int index]
        {
            get
            {
                if (index < 0 || index >= _items.Count) return null;
                var o = _items[index];
                if (o.GetType() == typeof(Dictionary<string, object>))
                    return new JsonObject(o as Dictionary<string, object>);
                if (o.GetType() == typeof(object[]))
                    return new JsonArray(o as object[]);
                if (o.GetType() == typeof(List<object>))
                    return new JsonArray(o as List<object>);
                return new JsonValue(o);
            }
        }

        /// <summary>
        /// Stores the wrapped raw object, so an added JsonArray keeps sharing its list with the
        /// parent: adding to it afterward also changes the parent. Other JsonElement kinds throw
        /// ArgumentException.
        /// </summary>
        public void Add(JsonElement value)
        {
            if (value is JsonValue)
            {
                _items.Add((value as JsonValue)._o);
                return;
            }
            if (value is JsonObject)
            {
                _items.Add((value as JsonObject)._properties);
                return;
            }
            if (value is JsonArray)
            {
                _items.Add((value as JsonArray)._items);
                return;
            }
            throw new ArgumentException();
        }

        /// <summary>
        /// These type tests return false for out-of-range indices as well as for mismatched types,
        /// so they can guard the Get methods.
        /// </summary>
        public bool IsInt(int index)
        {
            var o = this[index];
            if (o == null || !(o is JsonValue)) return false;
            return (o as JsonValue).IsInt;
        }

        public bool IsDouble(int index)
        {
            var o = this[index];
            if (o == null || !(o is JsonValue)) return false;
            return (o as JsonValue).IsDouble;
        }

        public bool IsString(int index)
        {
            var o = this[index];
            if (o == null || !(o is JsonValue)) return false;
            return (o as JsonValue).IsString;
        }

        public bool IsArray(int index)
        {
            var o = this[index];
            return (o != null && o is JsonArray);
        }

        public bool IsObject(int index)
        {
            var o = this[index];
            return (o != null && o is JsonObject);
        }

        /// <summary>
        /// Out-of-range indices return 0 here and in GetDouble, and null in GetString, GetObject
        /// and GetArray, instead of throwing.
        /// </summary>
        public long GetInt(int index)
        {
            if (index < 0 || index >= _items.Count) return 0;
            return (this[index] as JsonValue).GetInt();
        }

        public double GetDouble(int index)
        {
            if (index < 0 || index >= _items.Count) return 0;
            return (this[index] as JsonValue).GetDouble();
        }

        public string GetString(int index)
        {
            if (index < 0 || index >= _items.Count) return null;
            return (this[index] as JsonValue).GetString();
        }

        public JsonObject GetObject(int index)
        {
            if (index < 0 || index >= _items.Count) return null;
            return this[index] as JsonObject;
        }

        public JsonArray GetArray(int index)
        {
            if (index < 0 || index >= _items.Count) return null;
            return this[index] as JsonArray;
        }

        /// <summary>
        /// Enumerates the raw stored items, not wrappers, so callers see dictionaries, arrays,
        /// lists and boxed values directly.
        /// </summary>
        public System.Collections.IEnumerator GetEnumerator()
        {
            return _items.GetEnumerator();
        }
    }

    /// <summary>
    /// Serializes a tree in compact or indented form. A null indent means compact, and because
    /// appending null adds nothing, the same code then emits no spaces or line breaks.
    /// </summary>
    class JsonWriter
    {
        public const string IDENT = "  ";

        /// <summary>
        /// With useFriendlyFormat the root starts at an empty indent, which turns on CRLF line
        /// breaks and two-space nesting; otherwise {"a":1,"b":[2]} comes out with no whitespace.
        /// </summary>
        public static string ToString(JsonObject jo, bool useFriendlyFormat = false)
        {
            StringBuilder sb = new StringBuilder();
            ToString(jo, sb, useFriendlyFormat ? "" : null);
            return sb.ToString();
        }

        static void ToString(JsonObject jo, StringBuilder sb, string ident = null)
        {
            var sident = ident != null ? (ident + IDENT) : null;
            var newline = ident != null ? "\r\n" : null;
            sb.Append(ident + "{" + newline);
            var count = 0;
            // The count comparison puts a comma after every member but the last; an empty object
            // prints as {} in compact form.
            foreach (var kvp in jo._properties)
            {
                count++;
                sb.Append(sident + "\"" + kvp.Key + "\":");
                if (kvp.Value is Dictionary<string, object>)
                {
                    ToString(new JsonObject(kvp.Value as Dictionary<string, object>), sb, sident);
                }
                else if (kvp.Value is object[])
                {
                    ToString(new JsonArray(kvp.Value as object[]), sb, sident);
                }
                else if (kvp.Value is List<object>)
                {
                    ToString(new JsonArray(kvp.Value as List<object>), sb, sident);
                }
                else
                {
                    // Scalars are written without indentation, right after the key's colon.
                    ToString(new JsonValue(kvp.Value), sb);
                }
                if (count < jo._properties.Count)
                {
                    sb.Append("," + newline);
                }
            }
            sb.Append(newline + ident + "}");
        }

        static void ToString(JsonArray ja, StringBuilder sb, string ident = null)
        {
            var sident = ident != null ? (ident + IDENT) : null;
            var newline = ident != null ? "\r\n" : null;
            // Mirrors the object writer, with bare items in place of key and value pairs.
            sb.Append(ident + "[" + newline);
            var count = 0;
            foreach (var o in ja._items)
            {
                count++;
                if (o is Dictionary<string, object>)
                {
                    ToString(new JsonObject(o as Dictionary<string, object>), sb, sident);
                }
                else if (o is object[])
                {
                    ToString(new JsonArray(o as object[]), sb, sident);
                }
                else if (o is List<object>)
                {
                    ToString(new JsonArray(o as List<object>), sb, sident);
                }
                else
                {
                    ToString(new JsonValue(o), sb);
                }
                if (count < ja._items.Count)
                {
                    sb.Append("," + newline);
                }
            }
            sb.Append(newline + ident + "]");
        }

        static void ToString(JsonValue jv, StringBuilder sb)
        {
            // A null raw value prints as null. Integers go through GetInt, and doubles use
            // invariant formatting, so the separator is always a period (2.5, never 2,5). Anything
            // else takes the string branch.
            if (jv._o == null)
            {
                sb.Append("null");
            }
            else if (jv.IsInt)
            {
                sb.Append(jv.GetInt().ToString());
            }
            else if (jv.IsDouble)
            {
                sb.Append(jv.GetDouble().ToString(System.Globalization.NumberFormatInfo.InvariantInfo));
            }
            else
            {
                sb.Append("\"");
                sb.Append(Escape(jv.GetString()));
                sb.Append("\"");
            }
        }

        static string Escape(string s)
        {
            StringBuilder sb = new StringBuilder();
            int safe_part_start = -1;
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];

                // Don't escape basic text characters
                if (c >= ' ' && c < 128 && c != '\"' && c != '\\')
                {
                    sb.Append(c);
                    continue;
                }

                // Break out the string here!
                if (safe_part_start != -1)
                {
                    sb.Append(s, safe_part_start, i - safe_part_start);
                    safe_part_start = -1;
                }

                switch (c)
                {
                    case '\t': sb.Append("\\t"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\\':
                    case '\"':
                        sb.Append('\\');
                        sb.Append(c);
                        break;
                    default:
                        // Escape the code point
                        sb.Append("\\u");
                        sb.Append(((int)c).ToString("X4", System.Globalization.NumberFormatInfo.InvariantInfo));
                        break;
                }
            }

            if (safe_part_start != -1)
            {
                sb.Append(s, safe_part_start, s.Length - safe_part_start);
            }
            return sb.ToString();
        }
    }

    /// <summary>
    /// Reads a sample document from a fixed path and pulls typed fields in both the
    /// indexer-and-cast style and the Get accessor style. It writes the document back in compact
    /// form, then builds a new tree by hand and writes its text to a second file.
    /// </summary>
    public class JsonHelperTest
    {
        public static void Test()
        {
            System.IO.StreamReader sr = new System.IO.StreamReader(@"D:\json.test.txt");
            string body = sr.ReadToEnd();

            var jo = JsonObject.Parse(body);

            var result = (jo["result"] as JsonValue).GetInt();
            var total_containers_count = jo.GetInt("total_containers_count");
            var total_items_count = jo.GetInt("total_items_count");
            var containers = jo["containers"] as JsonArray;
            var items = jo.GetArray("items");

            var container1 = containers[0] as JsonObject;
            var item1 = items.GetObject(0);

            var container1_id = (container1["id"] as JsonValue).GetString();
            var item1_id = item1.GetString("id");

            System.IO.StreamWriter sw = new System.IO.StreamWriter(@"D:\json.test.shadow.txt");
            sw.Write(JsonWriter.ToString(jo));
            sw.Close();

            /////////////////////////// to json ///////////////////////////
            var jo2 = new JsonObject();
            jo2["result"] = new JsonValue(0);
            jo2["total_containers_count"] = new JsonValue(500);
            jo2["total_items_count"] = new JsonValue(100);
            var jarr1 = new JsonArray();
            var cc1 = new JsonObject();
            cc1["id"] = new JsonValue("1");
            // The title is chosen to need escaping: it contains a quote, a backslash and non-ASCII
            // characters.
            cc1["title"] = new JsonValue("\"\\X-X我是谁");
            jarr1.Add(cc1);
            var cc2 = new JsonObject();
            cc2["id"] = new JsonValue("2");
            cc2["title"] = new JsonValue("XXX2");
            jarr1.Add(cc2);
            var jarr2 = new JsonArray();

            jo2["containers"] = jarr1;
            jo2["items"] = jarr2;

            var s = jo2.ToString();
            System.IO.StreamWriter sww = new System.IO.StreamWriter(@"D:\json.test.writer.txt");
            sww.Write(s);
            sww.Close();
        }
    }
}
