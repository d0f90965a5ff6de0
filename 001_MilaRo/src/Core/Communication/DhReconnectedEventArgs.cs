/*
 * Event payload wrapping Websocket.Client reconnection info; the parameterless constructor leaves
 * that info unset.
 */
namespace MilaRo.Core.Communication;

using Websocket.Client.Models;

public class DhReconnectedEventArgs
{
    private readonly ReconnectionInfo _info;

    public DhReconnectedEventArgs(ReconnectionInfo info)
    {
        this._info = info;
    }

    public DhReconnectedEventArgs()
    {
    }
}
