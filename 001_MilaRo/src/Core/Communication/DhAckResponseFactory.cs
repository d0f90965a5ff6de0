/*
 * Binds a websocket client to a new ack or nack sender; each call returns a fresh sender instance.
 */
namespace MilaRo.Core.Communication;

public class DhAckResponseFactory : IDhAckResponseFactory
{
    public IDhAckSender NewAckSender(IDhWebsocketClient dhWebsocketClient)
    {
        return new DhAckSender(dhWebsocketClient);
    }

    public IDhNackSender NewNackSender(IDhWebsocketClient dhWebsocketClient)
    {
        return new DhNackSender(dhWebsocketClient);
    }
}
