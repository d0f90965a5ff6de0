/*
 * Wraps the Dictionary<string, object> that JavaScriptSerializer produces for a JSON object. On
 * every read the indexer turns the stored raw value into a new JsonObject, JsonArray or JsonValue,
 * and on write it stores the wrapper's raw value, so wrappers share the underlying dictionaries
 * and arrays. The typed getters build on the indexer and map a missing key or JSON null to 0, 0.0
 * or null. ToString hands the whole tree to JsonWriter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web.Script.Serialization;

namespace MilaRo.Common
{
    public class JsonObject : JsonElement
    {
        /// <summary>
        /// Nested wrappers made by the indexer hold this same dictionary, so a change made through
        /// a child object shows in its parent.
        /// </summary>
        internal Dictionary<string, object> _properties;

        public string[] Keys
        {
            get { return _properties.Keys.ToArray(); }
        }

        public static JsonObject Parse(string json)
        {
            var serializer = new JavaScriptSerializer();
            // Only a JSON object yields a dictionary; for an array or scalar the cast gives null,
            // and any later member access throws NullReferenceException.
            return new JsonObject(serializer.DeserializeObject(json) as Dictionary<string, object>);
        }

        internal JsonObject(Dictionary<string, object> properties)
        {
            _properties = properties;
        }

        public JsonObject()
        {
            _properties = new Dictionary<string, object>();
        }

        public JsonElement this[string name]
        {
            get
            {
                // A missing key and a key present with a JSON null value both yield null.
                if (!_properties.ContainsKey(name) || _properties[name] == null)
                {
                    return null;
                }
                var value = _properties[name];
                // Exact type checks match what JavaScriptSerializer emits: Dictionary<string,
                // object> for objects and object[] for arrays. Anything else, such as a string or
                // number, becomes a JsonValue.
                if (value.GetType() == typeof(Dictionary<string, object>))
                {
                    return new JsonObject(value as Dictionary<string, object>);
                }
                if (value.GetType() == typeof(object[]))
                {
                    return new JsonArray(value as object[]);
                }
                return new JsonValue(value);
            }
            set
            {
                if (value is JsonObject)
                {
                    _properties[name] = (value as JsonObject)._properties;
                    return;
                }
                if (value is JsonArray)
                {
                    _properties[name] = (value as JsonArray)._items;
                    return;
                }
                if (value is JsonValue)
                {
                    _properties[name] = (value as JsonValue)._o;
                    return;
                }
                // Reached for null and for any JsonElement that is none of the three known kinds,
                // so a key cannot be set to null through the indexer.
                throw new ArgumentException();
            }
        }

        public bool IsInt(string name)
        {
            var element = this[name];
            // A missing key or a JSON null gives false.
            return element != null && element is JsonValue && ((JsonValue)element).IsInt;
        }

        public bool IsDouble(string name)
        {
            var element = this[name];
            return element != null && element is JsonValue && ((JsonValue)element).IsDouble;
        }

        public bool IsString(string name)
        {
            var element = this[name];
            return element != null && element is JsonValue && ((JsonValue)element).IsString;
        }

        public bool IsArray(string name)
        {
            var element = this[name];
            return element != null && element is JsonArray;
        }

        public bool IsObject(string name)
        {
            var element = this[name];
            return element != null && element is JsonObject;
        }

        /// <summary>
        /// A missing key or a JSON null gives 0. A key holding a non-value (object or array) throws
        /// InvalidCastException.
        /// </summary>
        public long GetInt(string name)
        {
            if (this[name] == null)
            {
                return 0;
            }
            return ((JsonValue)this[name]).GetInt();
        }

        public double GetDouble(string name)
        {
            if (this[name] == null)
            {
                return 0;
            }
            return ((JsonValue)this[name]).GetDouble();
        }

        /// <summary>
        /// A missing key or a JSON null gives null, which is different from an empty string.
        /// </summary>
        public string GetString(string name)
        {
            if (this[name] == null)
            {
                return null;
            }
            return ((JsonValue)this[name]).GetString();
        }

        public JsonArray GetArray(string name)
        {
            // Checks presence only: a key holding null still returns null through the indexer, and
            // a key holding another kind throws InvalidCastException.
            if (!_properties.ContainsKey(name))
            {
                return null;
            }
            return (JsonArray)this[name];
        }

        public JsonObject GetObject(string name)
        {
            if (!_properties.ContainsKey(name))
            {
                return null;
            }
            return (JsonObject)this[name];
        }

        [System.Diagnostics.DebuggerStepThrough]
        public override string ToString()
        {
            return JsonWriter.ToString(this, false);
        }

        public byte[] ToBytes()
        {
            var json = ToString();
            // Encodes as UTF-8; a null from ToString yields an empty array.
            return Encoding.UTF8.GetBytes(json ?? string.Empty);
        }
    }
}
