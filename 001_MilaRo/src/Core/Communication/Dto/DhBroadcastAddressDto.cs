/*
 * Record pairing a broadcast type string with its broadcast details.
 */
namespace MilaRo.Core.Communication.Dto
{
    public record DhBroadcastAddressDto(string Type, DhBroadcastDetailsDto Broadcast);
}
