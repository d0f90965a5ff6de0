/*
 * Shared Json.NET settings: metadata properties such as $type get no special handling, date-like
 * strings aren't auto-parsed, and dates without an offset deserialize as UTC.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Globalization;

namespace Milaro.Core.Common;

public static class Converter
{
    public static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
    {
        MetadataPropertyHandling = MetadataPropertyHandling.Ignore,
        DateParseHandling = DateParseHandling.None,
        Converters =
        {
            new IsoDateTimeConverter { DateTimeStyles = DateTimeStyles.AssumeUniversal }
        },
    };
}
