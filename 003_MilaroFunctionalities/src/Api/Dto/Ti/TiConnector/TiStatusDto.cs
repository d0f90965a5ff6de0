/*
 * Status report serialized with lowercase JSON names; the enum is written as its name string
 * rather than a number.
 */
using Newtonsoft.Json;

namespace Milaro.Functionalities.Api.Dto.Ti.TiConnector;

public class TiStatusDto
{
    [JsonProperty("status")]
    [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    public TiStatusEnumDto Status { get; set; }

    [JsonProperty("description")]
    public string Description { get; set; }

    /// <summary>
    /// Newtonsoft writes each KeyValuePair as an object with Key and Value fields.
    /// </summary>
    [JsonProperty("properties")]
    public IList<KeyValuePair<string, string>> Properties { get; set; }
}
