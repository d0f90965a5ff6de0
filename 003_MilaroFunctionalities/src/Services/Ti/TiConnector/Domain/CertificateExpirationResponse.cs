/*
 * Holds a list of CertificateExpiration entries as one response object.
 */
using Milaro.Functionalities.Services.TiConnector.Domain;

namespace Milaro.Functionalities.Services.Ti.TiConnector.Domain;

public class CertificateExpirationResponse
{
    public List<CertificateExpiration> CertificateExpirations { get; set; }
}
