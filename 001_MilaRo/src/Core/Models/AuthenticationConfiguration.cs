/*
 * Holds the credentials, tenant identifiers, device id, URL and timing settings used to
 * authenticate. MergeWith overlays another configuration on this one. ToString masks the two
 * secret fields.
 */
using MilaRo.Core.Communication.Dto;
using Newtonsoft.Json;

namespace Milaro.Core.Models;

public class AuthenticationConfiguration
{
    public string ClientId { get; set; } = string.Empty;

    public string ClientSecret { get; set; } = string.Empty;

    public string LoginHash { get; set; } = string.Empty;

    public string DeviceId { get; set; } = "dv1";

    public int ReplicaId { get; set; }

    public string TenantId { get; set; }

    public string ParentTenantId { get; set; }

    public string RootTenantId { get; set; }

    public string LocalizationCode { get; set; }
    public int G3TokenRequestCycleMaxTimeMs { get; set; } = 360000000;

    public int G3TokenRequestCycleRetryDelayMs { get; set; } = 10000;

    public int BackendTimeoutMs { get; set; } = 30000;

    private DhUrl _url;

    public string? Url
    {
        // When no URL is set, this interpolates null and so returns an empty string rather than
        // null.
        get => $"{_url}";
        set => _url = string.IsNullOrEmpty(value) ? null : new DhUrl(value);
    }

    public override string ToString() =>
        $"{nameof(LoginHash)}: *********," +
        $" {nameof(ClientSecret)}: *********," +
        $" {nameof(ClientId)}: {ClientId}," +
        $" {nameof(Url)}: {Url}";

    /// <summary>
    /// Each string field is replaced only when the other value is non-empty. ReplicaId and the
    /// token cycle maximum are always copied from other. BackendTimeoutMs and the retry delay are
    /// left unchanged.
    /// </summary>
    public void MergeWith(AuthenticationConfiguration other)
    {
        ClientId = OverwriteNotEmpty(ClientId, other.ClientId);
        ClientSecret = OverwriteNotEmpty(ClientSecret, other.ClientSecret);
        LoginHash = OverwriteNotEmpty(LoginHash, other.LoginHash);
        // Url goes through the getter, so an unset URL in other reads as empty and keeps the
        // current one.
        Url = OverwriteNotEmpty(Url, other.Url);
        DeviceId = OverwriteNotEmpty(DeviceId, other.DeviceId);
        TenantId = OverwriteNotEmpty(TenantId, other.TenantId);
        ParentTenantId = OverwriteNotEmpty(ParentTenantId, other.ParentTenantId);
        RootTenantId = OverwriteNotEmpty(RootTenantId, other.RootTenantId);
        LocalizationCode = OverwriteNotEmpty(LocalizationCode, other.LocalizationCode);
        ReplicaId = other.ReplicaId;
        G3TokenRequestCycleMaxTimeMs = other.G3TokenRequestCycleMaxTimeMs;
    }

    private string OverwriteNotEmpty(string current, string other) =>
        string.IsNullOrEmpty(other) ? current : other;

    public DhAddressDto GetSubscriptionAddress()
    {
        return new DhAddressDto(LocalizationCode, TenantId, DeviceId);
    }
}
