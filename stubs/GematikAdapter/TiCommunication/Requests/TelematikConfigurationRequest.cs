// Stand-in for the outside TI adapter library GematikAdapter (not the real library): the
// configuration handed to ITelematikService.SetConfigurationAsync.
namespace GematikAdapter.TiCommunication.Requests;

/// <summary>CertificateFile is the path of a PEM file (client certificate with its private key, then server certificates).</summary>
public record TelematikConfigurationRequest(
    string ServiceUri,
    string MandantId,
    string ClientSystemId,
    string WorkplaceId,
    string UserId,
    string CertificateFile,
    string CertificatePassword);
