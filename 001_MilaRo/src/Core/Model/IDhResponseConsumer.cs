/*
 * Response visitor with one Receive overload each for nack and ack responses.
 */
namespace Milaro.Core.Model;

public interface IDhResponseConsumer
{
    void Receive(NackResponse response);

    void Receive(AckResponse response);
}
