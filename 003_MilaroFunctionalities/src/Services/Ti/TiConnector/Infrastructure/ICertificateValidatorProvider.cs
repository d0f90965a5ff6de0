/*
 * Supplies an X509 certificate validator for a given collection of server certificates.
 */
using System.IdentityModel.Selectors;
using System.Security.Cryptography.X509Certificates;

namespace Milaro.Functionalities.Services.Ti.TiConnector.Infrastructure;

public interface ICertificateValidatorProvider
{
    X509CertificateValidator GetCertificateValidator(
        X509Certificate2Collection serverCertificates
    );
}
