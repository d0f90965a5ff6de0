/*
 * Message with a transport id and a message type, which it hands to a consumer visitor-style
 * through Apply.
 */
using Milaro.Core.Models;
using MilaRo.Core.Communication;

namespace Milaro.Core.Model;

public interface IDhMessage
{
    void Apply(IDhMessageConsumer consumer);

    TransportId TransportId { get; }

    DhMessageTypeEnum Type { get; }
}
