/*
 * Message DTO that acknowledges an earlier message by its transport id. Each Apply overload calls
 * back the consumer's Receive with this object, so response consumers and message consumers can
 * both handle it.
 */
namespace MilaRo.Core.Communication.Dto
{
    public class AckResponseDto : IDhResponseDto, IDhMessageDto
    {
        public AckResponseDto(string transportId)
        {
            TransportId = transportId;
        }

        public string TransportId { get; }

        public void Apply(IDhResponseDtoConsumer consumer)
        {
            consumer.Receive(this);
        }

        public void Apply(IDhMessageDtoConsumer consumer)
        {
            consumer.Receive(this);
        }
    }
}
