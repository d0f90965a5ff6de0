/*
 * Event payload wrapping a single Error for connection-error handlers.
 */
using Milaro.Core.Models;

namespace MilaRo.Core.Communication;

public class ConnectionErrorEventArgs
{
    public Error Error { get; }

    public ConnectionErrorEventArgs(Error error)
    {
        Error = error;
    }
}
