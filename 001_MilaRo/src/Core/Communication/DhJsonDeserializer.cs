/*
 * Picks the DTO class from the transport type and reads the body with the shared
 * Converter.Settings, inside a deferred LanguageExt Try.
 */
using System;
using Milaro.Core.Common;
using Milaro.Core.Common.Exceptions;
using MilaRo.Core.Communication.Dto;
using MilaRo.Core.Communication.Dto.Forward;
using LanguageExt;
using Newtonsoft.Json;

namespace MilaRo.Core.Communication;

/// <summary>
/// Reads a transport body by the transport's type. A body that does not fit its type gives
/// DhBadMessageBodyException; a type with no body class gives DhUnhandledResponseException.
/// </summary>
public static class DhJsonDeserializer
{
    /// <summary>
    /// Because the result is a lambda, nothing is parsed until the Try runs, and exceptions thrown
    /// inside it become Fail results. Subscribe, Describe and PublishCommand fall through to the
    /// default case.
    /// </summary>
    public static Try<IDhMessageDto> Deserialize(string body, DhMessageTypeEnum type) => () =>
        type switch
        {
            DhMessageTypeEnum.Forward => Read<ForwardMessageDto>(body, type),
            DhMessageTypeEnum.Ack => Read<AckResponseDto>(body, type),
            DhMessageTypeEnum.Nack => Read<NackResponseDto>(body, type),
            _ => throw new DhUnhandledResponseException($"Messages of type {type} are not handled")
        };

    /// <summary>
    /// Forward is rejected here too, so only Ack and Nack are accepted.
    /// </summary>
    public static Try<IDhResponseDto> DeserializeResponse(string body, DhMessageTypeEnum type) => () =>
        type switch
        {
            DhMessageTypeEnum.Ack => Read<AckResponseDto>(body, type),
            DhMessageTypeEnum.Nack => Read<NackResponseDto>(body, type),
            _ => throw new DhUnhandledResponseException($"Responses of type {type} are not handled")
        };

    private static T Read<T>(string body, DhMessageTypeEnum type)
    {
        try
        {
            // DeserializeObject returns null for the body "null" or an empty body. Turning that
            // into an exception sends it to the catch below, so it surfaces as
            // DhBadMessageBodyException.
            return JsonConvert.DeserializeObject<T>(body, Converter.Settings)
                   ?? throw new JsonSerializationException("The body is empty");
        }
        catch (JsonException e)
        {
            throw new DhBadMessageBodyException($"Impossible to read the body {body} as {type}: {e.Message}", e);
        }
    }
}
