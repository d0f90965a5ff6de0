/*
 * Entry point for raw websocket text. It parses the text as a transport DTO, converts that into a
 * business message, runs the given dispatcher, then replies. Each stage returns a Try, so the
 * first failure skips the later stages and lands in the error branch. On success the dispatch
 * result sends itself through the websocket client. On failure the error is logged, and for
 * forward failures with a known sender an error forward message is sent back.
 */
using System;
using Milaro.Core.Model;
using Milaro.Core.Common.Exceptions;
using Milaro.Core.Models;

namespace MilaRo.Core.Communication;

using LanguageExt;
using Serilog;
using MilaRo.Core.Communication.Dto;
using MilaRo.Core.Communication.Dto.Forward;

public class DhMessageAdapter
{
    private readonly IDhWebsocketClient _websocketClient;
    private readonly ILogger _log;

    public DhMessageAdapter(IDhWebsocketClient websocketClient)
    {
        _websocketClient = websocketClient;

        this._log = Log.Logger.ForContext<DhMessageAdapter>();
    }

    public void Dispatch(IDhDispatcher dhDispatcher, string messageText)
    {
        _log.Debug($"MSG_ADAPTER-Start processing: {messageText} ...");
        DhTransportDto
            .From(messageText)
            .Bind(DhMessageDtoAdapter.AdaptToBlMessage)
            .Bind(dhDispatcher.Dispatch)
            .Match(
                SendOkReply(messageText),
                SendKoReply(messageText)
            );
    }

    private Action<Exception> SendKoReply(string messageText)
    {
        return exception =>
        {
            _log.Error(exception, $"MSG_ADAPTER-Finished processing WITH ERROR!: Message {messageText}");

            exception
                .Match<LanguageExt.Unit>()
                .With<DhForwardException>(forwardException =>
                {
                    // A request without a From has no one to reply to, so only the log entry
                    // remains.
                    if (forwardException.Request.From != null)
                    {
                        var errorMessage = GenerateErrorMessage(forwardException);
                        _websocketClient.Send(errorMessage);
                    }
                    return LanguageExt.Unit.Default;
                });
        };
    }

    /// <summary>
    /// Builds the reply by swapping From and To and keeping the message id, function domain,
    /// function name and callback action. The function type is set to the error type, and the
    /// exception message becomes the description.
    /// </summary>
    private ForwardMessage GenerateErrorMessage(DhForwardException ex)
    {
        var request = ex.Request;
        // Null-conditional access lets a missing request, payload or function yield null fields
        // instead of throwing while the error reply is built.
        var function = request?.Payload?.Function;
        var messageId = request?.MessageId;
        var to = request?.From;
        var from = request?.To;
        var error = new DhError {Description = ex.Message};
        var payload = new DhPayload(new DhFunctionDto() {Domain = function?.Domain, Type = DhFunctionDto.Error, Name = function?.Name}, error);
        return new ForwardMessage(messageId, from, to, payload, request?.CallbackAction);
    }

    private Action<IDispatchResult> SendOkReply(string messageText)
    {
        return result =>
        {
            _log.Debug($"MSG_ADAPTER-Finished processing: {messageText} The message have been successfully processed with result {result}");
            // The result decides what to send, so a dispatcher controls the reply by the result
            // type it returns.
            result.SendWith(_websocketClient);
        };
    }
}
