/*
 * Factory that builds ack and nack senders bound to a given websocket client; an ack sender sends
 * asynchronously for a TransportId.
 */
using System.Threading.Tasks;
using Milaro.Core.Model;

namespace MilaRo.Core.Communication;

public interface IDhAckResponseFactory
{
    IDhAckSender NewAckSender(IDhWebsocketClient dhWebsocketClient);

    IDhNackSender NewNackSender(IDhWebsocketClient dhWebsocketClient);
}

public interface IDhAckSender
{
    Task Send(TransportId transportId);
}
