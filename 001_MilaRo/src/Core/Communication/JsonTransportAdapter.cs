/*
 * Turns a domain message into the JSON text sent over the websocket. ToJson hands the message to
 * the nested TransportAdapter, whose Adapt calls message.Apply so that the message picks the
 * matching Receive overload. That overload builds a DhWebsocketTransport envelope of transport id,
 * message type and body DTO and stores it in Transport, which ToJson then serializes. One adapter
 * instance lives as long as the JsonTransportAdapter, so Transport holds the envelope of the last
 * message adapted.
 */
using System;
using System.Linq;
using Milaro.Core.Common;
using Milaro.Core.Model;
using MilaRo.Core.Communication.Dto;
using MilaRo.Core.Communication.Dto.Forward;
using MilaRo.Core.Communication.Dto.Subscribe;
using Milaro.Core.Models;
using LanguageExt;

namespace MilaRo.Core.Communication
{
    public class JsonTransportAdapter
    {
        public TransportAdapter Adapter { get; }

        public JsonTransportAdapter()
        {
            Adapter = new TransportAdapter();
        }

        public string ToJson(IDhMessage message)
        {
            // Must run before serialization: Adapt replaces Transport, and reading it first would
            // serialize the previous message's envelope, or null on the first call.
            Adapter.Adapt(message);
            return DhJsonSerializer.ToJson(Adapter.Transport);
        }

        public class TransportAdapter : IDhMessageConsumer
        {
            /// <summary>
            /// Internal, so code outside this assembly reaches the adapter only through the Adapter
            /// property.
            /// </summary>
            internal TransportAdapter()
            {
            }

            /// <summary>
            /// Overwritten by each Receive overload; the private setter keeps writes inside the
            /// adapter.
            /// </summary>
            public DhWebsocketTransport Transport { get; private set; }

            public void Adapt(IDhMessage message)
            {
                message.Apply(this);
            }

            /// <summary>
            /// The payload body is wrapped in DhPayloadDto and serialized on its own, so the
            /// forward DTO carries it as a JSON string nested inside the outer JSON.
            /// </summary>
            public void Receive(ForwardMessage message)
            {
                Transport = new DhWebsocketTransport(
                    transportId: message.TransportId.Value, 
                    type: DhMessageTypeEnum.Forward, 
                    body: new ForwardMessageDto(
                        id: message.MessageId.Value,
                        from: message.From, 
                        to: message.To,
                        function: message.Payload.Function,
                        payload: new DhPayloadDto {Body = message.Payload.Body}.Then(DhJsonSerializer.ToJson),
                        callbackAction: message.CallbackAction));
            }

            /// <summary>
            /// Packs localization code, tenant id and device id into a DhAddressDto and converts
            /// the route descriptions through DhOperationDtoAdapter.
            /// </summary>
            public void Receive(SubscribeMessage message)
            {
                Transport = new DhWebsocketTransport(
                    transportId: message.TransportId.Value,
                    type: DhMessageTypeEnum.Subscribe,
                    body: new DhSubscribeMessageDto(
                        To: new DhAddressDto(message.LocalizationCode, message.TenantId, message.DeviceId),
                        Descriptions: DhOperationDtoAdapter.Adapt(message.RouteDescriptions),
                        WorkstationInfo: message.WorkstationInfo, 
                        ReplicaId: message.ReplicaId));
            }

            /// <summary>
            /// The envelope takes the ack's own transport id, while the body carries
            /// RequestTransportId, the id of the message being acknowledged.
            /// </summary>
            public void Receive(AckResponse message)
            {
                Transport = new DhWebsocketTransport(
                    transportId: message.TransportId.Value, 
                    type: DhMessageTypeEnum.Ack, 
                    body: new AckResponseDto(transportId: message.RequestTransportId.Value));
            }

            /// <summary>
            /// Built like the ack envelope, but the body also carries the error taken from the
            /// response.
            /// </summary>
            public void Receive(NackResponse message)
            {
                Transport = new DhWebsocketTransport(
                    transportId: message.TransportId.Value,
                    type: DhMessageTypeEnum.Ack,
                    body: new NackResponseDto(transportId: message.RequestTransportId.Value)
                    {
                        Error = message.Error
                    });
            }


            /// <summary>
            /// A describe request has a null body; only the envelope's transport id and type carry
            /// information.
            /// </summary>
            public void Receive(DescribeMessage message)
            {
                Transport = new DhWebsocketTransport(
                    transportId: message.TransportId.Value,
                    type: DhMessageTypeEnum.Describe,
                    body: null);
            }

            /// <summary>
            /// Built like a forward message, with the payload serialized the same way, but the
            /// callback action is always null.
            /// </summary>
            public void Receive(BroadcastMessage message)
            {
                Transport = new DhWebsocketTransport(
                    transportId: message.TransportId.Value, 
                    type: DhMessageTypeEnum.Forward, 
                    body: new BroadcastMessageDto(
                        id: message.MessageId.Value, 
                        from: message.From,
                        to: message.To, 
                        function: message.Payload.Function,
                        payload: new DhPayloadDto {Body = message.Payload.Body}.Then(DhJsonSerializer.ToJson),
                        callbackAction: null));
            }

            /// <summary>
            /// Copies the command's fields one to one into the DTO; unlike forward and broadcast,
            /// Payload is passed as it is rather than serialized here.
            /// </summary>
            public void Receive(PublishCommand publishCommand)
            {
                Transport = new DhWebsocketTransport(
                    transportId: publishCommand.TransportId.Value,
                    type: DhMessageTypeEnum.PublishCommand,
                    body: new PublishMessageDto(
                        Id: publishCommand.Id,
                        Payload: publishCommand.Payload,
                        Exchange: publishCommand.Exchange,
                        RoutingKey: publishCommand.RoutingKey,
                        From:publishCommand.From, 
                        PayloadType: publishCommand.PayloadType));
            }
        }
    }
}
