/*
 * Represents a positive acknowledgement of an earlier message, identified by that message's
 * transport id, while carrying a transport id of its own as a message in its own right. It takes
 * part in two double-dispatch schemes: each Apply hands the instance to a response consumer or a
 * message consumer, which calls back its Receive overload for this type. MakeFrom runs that
 * dispatch through a private adapter to turn any IDhMessage into Some(AckResponse) only when it is
 * one, and None otherwise.
 */
using System;
using MilaRo.Core.Communication;
using MilaRo.Core.Communication.Dto;
using Milaro.Core.Models;
using LanguageExt;
using static LanguageExt.Prelude;

namespace Milaro.Core.Model;

public class AckResponse : IDhResponse, IDhMessage
{
    public AckResponse(string ackedTransportId, Option<TransportId> maybeTransportId)
    {
        RequestTransportId = new TransportId(ackedTransportId);
        
        TransportId = Common.TransportIdGenerator.Generate(maybeTransportId);
    }

    public AckResponse(string ackedTransportId) : this(ackedTransportId, Option<TransportId>.None)
    {
    }

    public bool Ack => true;
    public TransportId RequestTransportId { get; }
    public void Apply(IDhResponseConsumer consumer) => consumer.Receive(this);
    public TransportId TransportId { get; }
    public DhMessageTypeEnum Type => DhMessageTypeEnum.Ack;

    /// <summary>
    /// Two acks are equal when they acknowledge the same request, whatever their own TransportId;
    /// GetHashCode hashes that single field to stay consistent.
    /// </summary>
    protected bool Equals(AckResponse other)
    {
        return object.Equals(RequestTransportId, other.RequestTransportId);
    }
    
    public void Apply(IDhMessageConsumer consumer)=>consumer.Receive(this);

    public override bool Equals(object obj)
    {
        if (obj is null) return false;
        if (ReferenceEquals(this, obj)) return true;
        if (obj.GetType() != this.GetType()) return false;
        return Equals((AckResponse) obj);
    }
    
    public override int GetHashCode()
    {
        return RequestTransportId != null ? RequestTransportId.GetHashCode() : 0;
    }

    public static Option<AckResponse> MakeFrom(IDhMessage message)=>
        new AckResponseAdapter(message).Message;

    private class AckResponseAdapter:IDhMessageConsumer
    {
        public AckResponseAdapter(IDhMessage message) => message.Apply(this);
        public Option<AckResponse> Message { get; private set; }
        public void Receive(ForwardMessage forwardMessage) => Message = None;
        public void Receive(SubscribeMessage message) => Message = None;
        public void Receive(AckResponse message) => Message = Some(message);
        public void Receive(NackResponse message) => Message = None;
        public void Receive(DescribeMessage message) => Message = None;
        public void Receive(BroadcastMessage message) => Message = None;
        public void Receive(PublishCommand publishCommand) => Message = None;
    }
}
