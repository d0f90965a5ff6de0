using Milaro.Core.Model;
using Milaro.Core.Models;

namespace MilaRo.Core.Communication;

/// <summary>
/// Visitor over the message kinds: each message's Apply calls the overload for its own type.
/// </summary>
public interface IDhMessageConsumer
{
    void Receive(ForwardMessage message);
    void Receive(SubscribeMessage message);
    void Receive(AckResponse message);
    void Receive(NackResponse message);
    void Receive(DescribeMessage message);
    void Receive(BroadcastMessage message);
    void Receive(PublishCommand publishCommand);
}
