/*
 * Envelope that Newtonsoft JSON maps to and from: a message type, a transport id and an untyped
 * body.
 */
using MilaRo.Core.Communication.Dto.Forward;
using Milaro.Core.Common;
using LanguageExt;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace MilaRo.Core.Communication.Dto;

public class DhWebsocketTransport
{
    /// <summary>
    /// The enum is read and written by member name rather than by number.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public DhMessageTypeEnum Type { get; protected set; }
    public string TransportId { get; set; }
    public object Body { get; set; }

    /// <summary>
    /// Hands the body's text to the second parsing stage; it is kept out of the JSON and throws if
    /// Body is null.
    /// </summary>
    [JsonIgnore]
    public string BodyStr => Body.ToString();

    public DhWebsocketTransport(string transportId, DhMessageTypeEnum type, object body)
    {
        this.TransportId = transportId;
        this.Type = type;
        this.Body = body;
    }

    /// <summary>
    /// Deserialization is deferred until the Try is invoked, so parse errors come out as a failed
    /// result.
    /// </summary>
    public static Try<DhWebsocketTransport> From(string json)
    {
        return () =>
        {
            return JsonConvert.DeserializeObject<DhWebsocketTransport>(json, Converter.Settings);
        };
    }
}
