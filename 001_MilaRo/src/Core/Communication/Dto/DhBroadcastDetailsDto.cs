/*
 * Immutable record holding a localization code and three tenant identifiers; ToString replaces the
 * record's generated text with a flat name-value list.
 */
namespace MilaRo.Core.Communication.Dto;

public record DhBroadcastDetailsDto(string LocalizationCode, string TenantId, string ParentTenantId,
    string RootTenantId)
{
    public override string ToString()
    {
        return $"{nameof(LocalizationCode)}: {LocalizationCode}, {nameof(TenantId)}: {TenantId}, {nameof(ParentTenantId)}: {ParentTenantId}, {nameof(RootTenantId)}: {RootTenantId}";
    }
}
