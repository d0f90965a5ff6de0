/*
 * Parses response JSON in two steps: first the envelope into a DhWebsocketTransport, then its
 * body, by the declared type, into a response DTO. Failures from either step come back as Error
 * values instead of exceptions.
 */
using System;
using MilaRo.Core.Communication.Dto;
using Milaro.Core.Common;
using Milaro.Core.Common.Exceptions;
using Milaro.Core.Models;
using LanguageExt;


namespace MilaRo.Core.Communication;

public static class DhResponseDto
{
    public static Either<Error, IDhResponseDto> From(string json)
    {
        // An envelope parse failure maps to BadTransport, and the description quotes both the
        // input and the reason.
        return DhWebsocketTransport.From(json)
            .Match(ToWebsocketResponse, ex => new Error
            {
                Type = ErrorEnum.BadTransport,
                Description = $"Impossible to parse input {json} to {nameof(DhWebsocketTransport)}. Reason: {ex.Message}"
            });
    }

    private static Either<Error, IDhResponseDto> ToWebsocketResponse(DhWebsocketTransport transport)
    {
        return DhJsonDeserializer.DeserializeResponse(transport.BodyStr, transport.Type)
            .ToEither()
            .MapLeft(ex => new Error
            {
                Type = ex.Match<ErrorEnum>()
                    .With<DhUnhandledResponseException>(_ => ErrorEnum.UnhandledType)
                    .With<DhBadMessageBodyException>(_ => ErrorEnum.BadMessageBody)
                    .OtherwiseReThrow(),
                Description = $"Impossible to parse body {transport.Body} to {nameof(IDhResponseDto)}. Reason: {ex.Message}"
            });
    }
}
