/*
 * Defines a describe-type message that carries only a transport id, plus MakeFrom, which narrows
 * any IDhMessage to this type. The adapter's constructor has the message Apply itself to the
 * adapter, so the message's runtime type picks which Receive overload runs. Only the
 * DescribeMessage overload stores Some; every other overload sets None, and MakeFrom then returns
 * that result.
 */
using System;
using MilaRo.Core.Communication;
using MilaRo.Core.Communication.Dto;
using Milaro.Core.Models;
using LanguageExt;
using static LanguageExt.Prelude;

namespace Milaro.Core.Model;

public class DescribeMessage : IDhMessage
{
    public DescribeMessage(TransportId transportId)
    {
        TransportId = transportId;
    }

    public TransportId TransportId { get; }
    public DhMessageTypeEnum Type => DhMessageTypeEnum.Describe;
    public void Apply(IDhMessageConsumer consumer) => consumer.Receive(this);

    public static Option<DescribeMessage> MakeFrom(IDhMessage message) =>
        new DescribeMessageAdapter(message).Message;

    private class DescribeMessageAdapter : IDhMessageConsumer
    {
        public DescribeMessageAdapter(IDhMessage message) => message.Apply(this);
        public Option<DescribeMessage> Message { get; private set; }

        public void Receive(ForwardMessage message) => Message = None;
        public void Receive(SubscribeMessage message) => Message = None;
        public void Receive(AckResponse message) => Message = None;
        public void Receive(NackResponse message) => Message = None;
        public void Receive(DescribeMessage message) => Message = Some(message);
        public void Receive(BroadcastMessage message) => Message = None;
        public void Receive(PublishCommand publishCommand) => Message = None;
    }
}
