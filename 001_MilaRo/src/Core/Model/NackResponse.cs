/*
 * Represents a negative acknowledgement that answers an earlier message: it keeps that message's
 * transport id as RequestTransportId and gets its own id from TransportIdGenerator. It dispatches
 * itself to both response consumers and message consumers. MakeFrom uses a private consumer to
 * pick out a NackResponse from any IDhMessage.
 */
using MilaRo.Core.Communication;
using MilaRo.Core.Communication.Dto;
using Milaro.Core.Common;
using Milaro.Core.Models;
using LanguageExt;
using static LanguageExt.Prelude;

namespace Milaro.Core.Model
{
    public class NackResponse : IDhResponse
    {
        public NackResponse(string nackedTransportId, Option<TransportId> maybeTransportId)
        {
            RequestTransportId = new TransportId(nackedTransportId);
            // The single-argument constructor passes None here, leaving the choice of id to
            // TransportIdGenerator.
            TransportId = TransportIdGenerator.Generate(maybeTransportId);
        }

        public NackResponse(string nackedTransportId) : this(nackedTransportId, None)
        {
        }

        public bool Ack => false;
        
        public TransportId RequestTransportId { get; }

        public void Apply(IDhResponseConsumer consumer)
        {
            consumer.Receive(this);
        }

        public DhError Error { get; set; }

        public TransportId TransportId { get; }
        public DhMessageTypeEnum Type => DhMessageTypeEnum.Nack;

        public void Apply(IDhMessageConsumer consumer)
        {
            consumer.Receive(this);
        }

        public static Option<NackResponse> MakeFrom(IDhMessage message)
        {
            // The adapter's constructor runs the dispatch, so its Message is already final when it
            // is read here.
            return new NackResponseAdapter(message).Message;
        }

        /// <summary>
        /// Each Receive overload records the outcome for one concrete message type. Only the
        /// NackResponse overload yields Some, and a message whose Apply calls no overload leaves
        /// the initial None.
        /// </summary>
        private class NackResponseAdapter : IDhMessageConsumer
        {
            public NackResponseAdapter(IDhMessage message)
            {
                message.Apply(this);
            }

            public Option<NackResponse> Message { get; private set; } = None;

            public void Receive(ForwardMessage forwardMessage)
            {
                Message = None;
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
                Message = Some(message);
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
}
