/*
 * Mutable record of four nullable identifier strings; any may stay null, and equality compares all
 * four.
 */
namespace Milaro.Functionalities.Api.Dto.Ti.EPrescription.Common;

public record BaseRequestDto
{
    public string? TiTenantId { get; set; }
    public string? ClientSystemId { get; set; }
    public string? WorkplaceId { get; set; }
    public string? UserId { get; set; }
}
