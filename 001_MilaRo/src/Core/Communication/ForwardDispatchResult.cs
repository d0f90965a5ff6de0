/*
 * Holds the value a forward request's handler produced and sends it back as a forward message.
 * SendWith builds the reply with GenerateForwardResponse and passes it to the websocket client's
 * Send.
 */
using System.Threading.Tasks;
using Milaro.Core.Common;
using Milaro.Core.Model;
using Milaro.Core.Models;

namespace MilaRo.Core.Communication;

public class ForwardDispatchResult : IDispatchResult
{
    public ForwardMessage ForwardRequest { get; }

    public ForwardDispatchResult(object result, ForwardMessage forwardRequest)
    {
        ForwardRequest = forwardRequest;
        Result = result;
    }

    public object Result { get; }

    public override string ToString()
    {
        return $"{nameof(Result)}: {Result}";
    }

    public async Task SendWith(IDhWebsocketClient websocketClient)
    {
        await GenerateForwardResponse().Then(websocketClient.Send);
    }

    /// <summary>
    /// Keeps the request's MessageId, function and CallbackAction, passes its To before its From,
    /// and uses Result as the payload body.
    /// </summary>
    private ForwardMessage GenerateForwardResponse()
    {
        return new ForwardMessage(ForwardRequest.MessageId, 
            ForwardRequest.To, 
            ForwardRequest.From,
            new DhPayload(ForwardRequest.Payload.Function, Result),
            ForwardRequest?.CallbackAction);
    }
}
