/*
 * Converts a parsed transport DTO into a business-layer message by double dispatch. A fresh
 * adapter is handed to the DTO's Apply, the DTO calls the matching Receive overload, and that
 * overload stores the converted message. Every converted message also receives the transport id
 * taken from the envelope.
 */
using MilaRo.Core.Communication.Dto.Forward;
using Milaro.Core.Models;
using Milaro.Core.Common;
using Milaro.Core.Model;
using LanguageExt;
using LanguageExt.Common;
using Newtonsoft.Json;

namespace MilaRo.Core.Communication.Dto;

public class DhMessageDtoAdapter : IDhMessageDtoConsumer
{
    private readonly TransportId _transportId;
    private IDhMessage Message { get; set; }

    /// <summary>
    /// Deferred: the work runs only when the Try is invoked, and any exception thrown then becomes
    /// a failed result.
    /// </summary>
    public static Try<IDhMessage> AdaptToBlMessage(DhTransportDto messageDto) =>
        () =>
        {
            var adapter = new DhMessageDtoAdapter(messageDto.TransportId);
            messageDto.MessageDto.Apply(adapter);
            return new Result<IDhMessage>(adapter.Message);
        };

    private DhMessageDtoAdapter(TransportId transportId)
    {
        _transportId = transportId;
    }

    public void Receive(AckResponseDto dto) =>
        Message = new AckResponse(dto.TransportId, _transportId);

    public void Receive(ForwardMessageDto dto)
    {
        // The payload is itself a JSON string, so it is parsed a second time to extract its body.
        var adapted = JsonConvert.DeserializeObject<DhPayloadDto>(dto.Payload, Converter.Settings);
        Message = new ForwardMessage(dto, new DhPayload(dto.Function, adapted.Body), _transportId);
    }


    public void Receive(NackResponseDto dto) =>
        Message = new NackResponse(dto.TransportId, _transportId) { Error = dto.Error };

    public void Receive(BroadcastMessageDto dto)
    {
        var adapted = JsonConvert.DeserializeObject<DhPayloadDto>(dto.Payload, Converter.Settings);
        Message = new BroadcastMessage(dto, new DhPayload(dto.Function, adapted.Body), _transportId);
    }
}
