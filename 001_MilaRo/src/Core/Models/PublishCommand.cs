/*
 * Describes a command to publish a payload to an exchange, with an optional id, routing key and
 * sender, as a message record.
 */
using System;
using MilaRo.Core.Communication;
using MilaRo.Core.Communication.Dto;
using Milaro.Core.Model;

namespace Milaro.Core.Models
{
    public record PublishCommand(string? Id, object Payload, string Exchange,
        string? RoutingKey, DhAddressDto? From, string PayloadType) : IDhMessage
    {
        /// <summary>
        /// A new GUID-based id is built on every read, so separate reads give different ids.
        /// </summary>
        public TransportId TransportId => new(Guid.NewGuid().ToString());
        public DhMessageTypeEnum Type => DhMessageTypeEnum.PublishCommand;
        public void Apply(IDhMessageConsumer consumer) => consumer.Receive(this);
    }
}
