/*
 * Event payload carrying one IDhResponse for connection-established handlers.
 */
using Milaro.Core.Model;

namespace MilaRo.Core.Communication;

public class ConnectionEstablishedEventArgs
{
    public IDhResponse Response { get; }

    public ConnectionEstablishedEventArgs(IDhResponse response)
    {
        this.Response = response;
    }
}
