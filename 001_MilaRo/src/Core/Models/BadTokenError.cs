/*
 * Websocket response holding a bad-token message; Accept calls the visitor's matching Visit
 * overload.
 */
using MilaRo.Core.Communication;

namespace Milaro.Core.Models;

public class BadTokenError : IDhWebsocketResponseMessage
{
    public string Message { get; }

    public BadTokenError(string message)
    {
        Message = message;
    }

    public void Accept(IDhWebsocketResponseVisitor visitor)
    {
        visitor.Visit(this);
    }
}
