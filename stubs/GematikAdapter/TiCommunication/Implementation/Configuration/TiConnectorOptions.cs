// Stand-in for the outside TI adapter library GematikAdapter (not the real library): the local
// connector settings, bound by the caller to the TiConnector section.
namespace GematikAdapter.TiCommunication.Implementation.Configuration;

public class TiConnectorOptions
{
    public string ServiceUri { get; set; }

    public string MandantId { get; set; }

    public string ClientSystemId { get; set; }

    public string WorkplaceId { get; set; }

    public CertificateFileOptions CertificateFile { get; set; }

    public class CertificateFileOptions
    {
        public string Path { get; set; }

        public string Password { get; set; }
    }
}
