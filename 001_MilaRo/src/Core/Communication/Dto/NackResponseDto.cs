/*
 * Negative acknowledgement holding the transport id it answers, an error and any received data; it
 * implements both consumer interfaces, so either adapter can convert it.
 */
using MilaRo.Core.Communication.Dto.Forward;

namespace MilaRo.Core.Communication.Dto;

public class NackResponseDto : IDhResponseDto, IDhMessageDto
{
    public string TransportId { get; }
    public object ReceivedData { get; set; }
    public DhError Error { get; set; }

    public NackResponseDto(string transportId)
    {
        TransportId = transportId;
    }

    public void Apply(IDhResponseDtoConsumer consumer) => consumer.Receive(this);
    public void Apply(IDhMessageDtoConsumer consumer) => consumer.Receive(this);
}
