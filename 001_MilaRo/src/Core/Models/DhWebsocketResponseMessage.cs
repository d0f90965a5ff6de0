/*
 * Adapts a websocket client ResponseMessage into an IDhWebsocketResponseMessage that exposes its
 * text and accepts visitors.
 */
using Websocket.Client;

namespace Milaro.Core.Models;

public class DhWebsocketResponseMessage : IDhWebsocketResponseMessage
{
    private readonly ResponseMessage _message;

    public DhWebsocketResponseMessage(ResponseMessage message)
    {
        _message = message;
    }

    public string Text => _message.Text;

    public void Accept(IDhWebsocketResponseVisitor visitor)
    {
        visitor.Visit(this);
    }
}
