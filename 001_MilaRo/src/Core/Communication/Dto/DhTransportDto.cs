/*
 * Parses a raw websocket frame in two stages. The JSON is first read into a DhWebsocketTransport
 * envelope. Its body is then deserialized according to the envelope's message type and paired with
 * the envelope's transport id.
 */
using System;
using Milaro.Core.Common.Exceptions;
using Milaro.Core.Common;
using Milaro.Core.Model;
using LanguageExt;
using static LanguageExt.Prelude;
using LanguageExt.Common;
using Newtonsoft.Json;

namespace MilaRo.Core.Communication.Dto;

public class DhTransportDto
{
    public TransportId TransportId { get; }
    public IDhMessageDto MessageDto { get; }

    public DhTransportDto(TransportId transportId, IDhMessageDto messageDto)
    {
        TransportId = transportId;
        MessageDto = messageDto;
    }

    public static Try<DhTransportDto> From(string json)
    {
        // On success the envelope continues into ToWebsocketMessage. A JSON reader failure is
        // rethrown as DhBadTransportException that quotes the input, and any other failure is
        // rethrown unchanged.
        return DhWebsocketTransport.From(json).BiBind(ToWebsocketMessage, ex => ex
            .Match<Try<DhTransportDto>>()
            .With<JsonReaderException>(_ =>
            {
                throw new DhBadTransportException(
                    $"Impossible to parse input {json} to {nameof(DhWebsocketTransport)}. Reason: {ex.Message}", ex);
            })
            .OtherwiseReThrow()
        );
    }

    private static Try<DhTransportDto> ToWebsocketMessage(DhWebsocketTransport transport)
    {
        return DhJsonDeserializer.Deserialize(transport.BodyStr, transport.Type)
            .Map(messageDto => new DhTransportDto(new TransportId(transport.TransportId), messageDto));
    }
}
