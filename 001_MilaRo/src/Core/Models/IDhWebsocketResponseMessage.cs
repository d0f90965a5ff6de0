/*
 * Visitor pair in which a websocket response accepts a visitor that handles normal responses and
 * bad-token errors.
 */
namespace Milaro.Core.Models;

public interface IDhWebsocketResponseMessage
{
    void Accept(IDhWebsocketResponseVisitor visitor);
}

public interface IDhWebsocketResponseVisitor
{
    void Visit(DhWebsocketResponseMessage message);

    void Visit(BadTokenError message);
}
