/*
 * Writes JSON with the same Converter.Settings that DhJsonDeserializer reads with, so both
 * directions stay consistent.
 */
using Milaro.Core.Common;
using Newtonsoft.Json;

namespace MilaRo.Core.Communication;

public static class DhJsonSerializer
{
    public static string ToJson(object value) => JsonConvert.SerializeObject(value, Converter.Settings);
}
