/*
 * Wraps another dispatcher. It first sends an acknowledgment for the message's transport id,
 * through an ack sender built once from the websocket client. It then returns the inner
 * dispatcher's result unchanged.
 */
using MilaRo.Core.Communication;


namespace MilaRo.Core.Communication;

using Milaro.Core.Model;
using LanguageExt;

public class AckTheMessage : IDhDispatcher
{
    private readonly IDhDispatcher _dispatcher;
    private readonly IDhAckSender _ackSender;


    public AckTheMessage(IDhWebsocketClient websocketClient, IDhAckResponseFactory dhAckResponseFactory, IDhDispatcher dispatcher)
    {
        _dispatcher = dispatcher;
        _ackSender = dhAckResponseFactory.NewAckSender(websocketClient);
    }

    public Try<IDispatchResult> Dispatch(IDhMessage message)
    {
        _ackSender.Send(message.TransportId);
        return _dispatcher.Dispatch(message);
    }
}
