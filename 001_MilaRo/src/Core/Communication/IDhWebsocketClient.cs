/*
 * Websocket client that sends messages, with or without notification, and registers dispatchers
 * keyed by message type.
 */
using System.Threading.Tasks;
using Milaro.Core.Model;

namespace MilaRo.Core.Communication;

public interface IDhWebsocketClient
{
    Task Send(IDhMessage message);

    Task SendWithoutNotify(IDhMessage message);

    void RegisterDispatch(DhMessageTypeEnum messageType, IDhDispatcher dhDispatcher);
}
