/*
 * Models a forward message that carries a payload from one address to another, with a message id,
 * an optional callback action and a transport id. It can be built from a ForwardMessageDto plus a
 * payload, or from its parts with or without a transport id. Every constructor ends in the full
 * one, which sets the fields and asks TransportIdGenerator for the id from the optional value.
 * MakeFrom narrows any IDhMessage to Some(ForwardMessage) by letting the message Apply itself to a
 * private adapter whose only matching Receive overload stores it.
 */
using MilaRo.Core.Communication;
using MilaRo.Core.Communication.Dto;
using LanguageExt;
using System;
using Milaro.Core.Common;
using Milaro.Core.Model;
using MilaRo.Core.Communication.Dto.Forward;
using static LanguageExt.Prelude;

namespace Milaro.Core.Models;

public class ForwardMessage : IDhMessage
{
    /// <summary>
    /// The DTO's string Id is wrapped as a MessageId, and From, To and CallbackAction are copied
    /// from the DTO as they are.
    /// </summary>
    public ForwardMessage(ForwardMessageDto dto, DhPayload payload, Option<TransportId> maybeTransportId)
        : this(new MessageId(dto.Id), dto.From, dto.To, payload, dto.CallbackAction, maybeTransportId)
    {
    }
    public ForwardMessage(MessageId messageId, DhAddressDto from, DhAddressDto to, DhPayload payload, DhCallbackAction callbackAction, Option<TransportId> maybeTransportId)
    {
        From = from;
        To = to;
        Payload = payload;
        MessageId = messageId;

        if (callbackAction != null)
            CallbackAction = callbackAction;

        TransportId = TransportIdGenerator.Generate(maybeTransportId);
    }

    public ForwardMessage(MessageId messageId, DhAddressDto from, DhAddressDto to, DhPayload payload, DhCallbackAction callbackAction)
        : this(messageId, from, to, payload, callbackAction, Option<TransportId>.None)
    {

    }

    public DhPayload Payload { get; }
    public MessageId MessageId { get; }
    public DhAddressDto From { get; }
    public DhAddressDto To { get; }
    public DhCallbackAction CallbackAction { get; }
    public TransportId TransportId { get; }

    public DhMessageTypeEnum Type => DhMessageTypeEnum.Forward;

    public static Option<ForwardMessage> MakeFrom(IDhMessage message) =>
        new ForwardMessageAdapter(message).Message;

    public void Apply(IDhMessageConsumer consumer) =>
        consumer.Receive(this);

    private class ForwardMessageAdapter : IDhMessageConsumer
    {
        public ForwardMessageAdapter(IDhMessage message) => message.Apply(this);
        public Option<ForwardMessage> Message { get; private set; }

        public void Receive(ForwardMessage forwardMessage) => Message = Some(forwardMessage);
        public void Receive(SubscribeMessage message) => Message = None;
        public void Receive(AckResponse message) => Message = None;
        public void Receive(NackResponse message) => Message = None;
        public void Receive(DescribeMessage message) => Message = None;
        public void Receive(BroadcastMessage message) => Message = None;
        public void Receive(PublishCommand publishCommand) => Message = None;
    }
}
