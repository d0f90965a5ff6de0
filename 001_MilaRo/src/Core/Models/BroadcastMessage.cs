/*
 * Represents a broadcast message as an IDhMessage: a message id, a sender, a broadcast target and
 * a payload, plus a transport id. A message can be built from a received DTO or from its parts.
 * Apply hands the message to a consumer by calling the BroadcastMessage overload of Receive. A
 * private adapter class turns any IDhMessage into an optional ForwardMessage by running that same
 * dispatch.
 */
using Milaro.Core.Common;
using Milaro.Core.Model;
using MilaRo.Core.Communication;
using MilaRo.Core.Communication.Dto;
using MilaRo.Core.Communication.Dto.Forward;
using LanguageExt;
using static LanguageExt.Prelude;

namespace Milaro.Core.Models;

public class BroadcastMessage : IDhMessage
{
    /// <summary>
    /// The DTO's string id is wrapped in a MessageId, and its addresses are reused as they are.
    /// </summary>
    public BroadcastMessage(BroadcastMessageDto dto, DhPayload payload, Option<TransportId> maybeTransportId) : this(
        new MessageId(dto.Id), dto.From, dto.To, payload, maybeTransportId)
    {
    }

    public BroadcastMessage(MessageId messageId, DhAddressDto from, DhBroadcastAddressDto to, DhPayload payload,
        Option<TransportId> maybeTransportId)
    {
        From = from;
        To = to;
        Payload = payload;
        MessageId = messageId;
        // The optional transport id is passed to TransportIdGenerator.Generate, which produces the
        // value stored here.
        TransportId = TransportIdGenerator.Generate(maybeTransportId);
    }

    /// <summary>
    /// Builds a message with no transport id by passing None to the full constructor.
    /// </summary>
    public BroadcastMessage(MessageId messageId, DhAddressDto from, DhBroadcastAddressDto to, DhPayload payload)
        : this(messageId, from, to, payload, None)
    {
    }

    public DhPayload Payload { get; }

    public MessageId MessageId { get; }
    public DhAddressDto From { get; }

    public DhBroadcastAddressDto To { get; }

    public void Apply(IDhMessageConsumer consumer)
    {
        consumer.Receive(this);
    }

    public TransportId TransportId { get; }
    public DhMessageTypeEnum Type => DhMessageTypeEnum.Forward;

    private class ForwardMessageAdapter : IDhMessageConsumer
    {
        /// <summary>
        /// The constructor dispatches the message to this adapter straight away, so Message is
        /// already set once construction finishes.
        /// </summary>
        public ForwardMessageAdapter(IDhMessage message)
        {
            message.Apply(this);
        }

        public Option<ForwardMessage> Message { get; private set; }

        public void Receive(ForwardMessage forwardMessage)
        {
            // Only a ForwardMessage yields Some. Every other Receive overload below sets None.
            Message = Some(forwardMessage);
        }

        public void Receive(SubscribeMessage message)
        {
            Message = None;
        }

        public void Receive(AckResponse message)
        {
            Message = None;
        }

        public void Receive(NackResponse message)
        {
            Message = None;
        }

        public void Receive(DescribeMessage message)
        {
            Message = None;
        }

        public void Receive(BroadcastMessage message)
        {
            Message = None;
        }

        public void Receive(PublishCommand publishCommand)
        {
            Message = None;
        }
    }
}
