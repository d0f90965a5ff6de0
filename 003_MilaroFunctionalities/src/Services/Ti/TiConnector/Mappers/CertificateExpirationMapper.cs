/*
 * Maps the connector's certificate-expiration response to the domain model. Each
 * CertificateExpirationType entry becomes a CertificateExpiration, in the same order.
 */
using Milaro.Functionalities.Services.Ti.TiConnector.Domain;
using Milaro.Functionalities.Services.TiConnector.Domain;
using TiConnector.Communication.Conn.CertificateService;

namespace Milaro.Functionalities.Services.Ti.TiConnector.Mappers;

public static class CertificateExpirationMapper
{
    /// <summary>
    /// A null CertificateExpiration array makes Select throw ArgumentNullException; an empty array
    /// gives an empty list.
    /// </summary>
    public static CertificateExpirationResponse ToDomain(this CheckCertificateExpirationResponse response)
    {
        return new CertificateExpirationResponse
        {
            CertificateExpirations = response.CertificateExpiration.Select(certificateExpiration => certificateExpiration.ToDomain()).ToList()
        };
    }

    /// <summary>
    /// The value of validity becomes ExpirationDate, and the remaining fields are copied under
    /// renamed properties.
    /// </summary>
    private static CertificateExpiration ToDomain(this CertificateExpirationType source)
        => new()
        {
            CtID = source.CtID,
            CardHandle = source.CardHandle,
            ICCSN = source.ICCSN,
            SubjectCommonName = source.subject_commonName,
            SerialNumber = source.serialNumber,
            ExpirationDate = source.validity
        };
}
