/*
 * Dispatch outcome that sends itself asynchronously through a websocket client it is given.
 */
using System.Threading.Tasks;

namespace MilaRo.Core.Communication;

public interface IDispatchResult
{
    Task SendWith(IDhWebsocketClient dhWebsocketClient);
}
