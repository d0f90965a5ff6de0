/*
 * Models a service reply as a JsonObject with an integer "result" code and an "error" text. SUCC
 * is 0, codes 100 to 109 name specific failures, and 999 an unknown one.
 */
using System;
using System.Collections.Generic;
using System.Web.Script.Serialization;
using MilaRo.Common;

namespace MilaRo
{
    public class JsonResult : JsonObject
    {
        public const int SUCC = 0;
        public const int INVALID_ARGUMENT = 100;
        public const int CANCELLED = 101;
        public const int CHANGED = 102;
        public const int NO_ENOUGH_RESOURCE = 103;
        public const int NOT_FOUND = 104;
        public const int EXISTS = 105;
        public const int NOT_SUPPORTED = 106;
        public const int ACCESS_VIOLATION = 107;
        public const int UNAUTHORIZED = 108;
        public const int FORBIDDEN = 109;
        public const int UNKNOWN_ERROR = 999;

        public JsonResult()
        {
        }

        internal JsonResult(Dictionary<string, object> properties)
            : base(properties)
        {
        }

        public static JsonResult Create()
        {
            // Sets only result 0, so no error key exists and Error reads as "".
            var json = new JsonResult();
            json["result"] = new JsonValue(0L);
            return json;
        }

        public static JsonResult Create(int result, string error = null)
        {
            var json = new JsonResult();
            json["result"] = new JsonValue((long)result);
            json["error"] = new JsonValue(error ?? "");
            return json;
        }

        /// <summary>
        /// Hides JsonObject.Parse to return a JsonResult; a non-object reply gives one with no
        /// dictionary, and reading its Result throws.
        /// </summary>
        public static new JsonResult Parse(string json)
        {
            var serializer = new JavaScriptSerializer();
            return new JsonResult(serializer.DeserializeObject(json) as Dictionary<string, object>);
        }

        public int Result
        {
            // A missing result reads as 0, that is SUCC; a value outside the int range throws
            // OverflowException.
            get { return Convert.ToInt32(GetInt("result")); }
            set { this["result"] = new JsonValue((long)value); }
        }

        public string Error
        {
            get { return GetString("error") ?? string.Empty; }
            set { this["error"] = new JsonValue(value); }
        }
    }
}
