/*
 * Immutable message record carrying a payload plus exchange and routing fields; Apply leaves the
 * consumer untouched.
 */
namespace MilaRo.Core.Communication.Dto.Forward;

public record PublishMessageDto(string Id, object Payload, string Exchange, string RoutingKey, DhAddressDto From, string PayloadType) : IDhMessageDto
{
    public void Apply(IDhMessageDtoConsumer consumer)
    {
    }
}
