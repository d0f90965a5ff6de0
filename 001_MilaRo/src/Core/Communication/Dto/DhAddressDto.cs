/*
 * Immutable record addressing a device by localization code, tenant and device id.
 */
namespace MilaRo.Core.Communication.Dto
{
    public record DhAddressDto(string LocalizationCode, string TenantId, string DeviceId);
}
