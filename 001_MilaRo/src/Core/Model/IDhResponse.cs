/*
 * Response message that adds an ack flag, the request's transport id and an Apply for response
 * consumers.
 */
using Milaro.Core.Models;

namespace Milaro.Core.Model;

public interface IDhResponse : IDhMessage
{
    bool Ack { get; }

    TransportId RequestTransportId { get; }

    void Apply(IDhResponseConsumer consumer);
}
