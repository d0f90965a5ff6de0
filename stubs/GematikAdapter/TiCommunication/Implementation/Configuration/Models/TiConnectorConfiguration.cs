// Stand-in for the outside TI adapter library GematikAdapter (not the real library): the connector
// configuration the adapter works with.
namespace GematikAdapter.TiCommunication.Implementation.Configuration.Models;

public class TiConnectorConfiguration
{
    public string ServiceUri { get; set; }

    public string MandantId { get; set; }

    public string ClientSystemId { get; set; }

    public string WorkplaceId { get; set; }

    public string UserId { get; set; }

    /// <summary>Path of the PEM file with the client certificate; the Telematik-ID is read from it.</summary>
    public string CertificateFile { get; set; }

    public string CertificatePassword { get; set; }

    /// <summary>
    /// Changes this object in place: each id the context carries replaces the configured one; an id
    /// the context leaves null keeps its configured value.
    /// </summary>
    public void UpdateWith(UserContext context)
    {
        UserId = context.UserId ?? UserId;
        WorkplaceId = context.WorkplaceId ?? WorkplaceId;
        MandantId = context.MandantId ?? MandantId;
    }
}
