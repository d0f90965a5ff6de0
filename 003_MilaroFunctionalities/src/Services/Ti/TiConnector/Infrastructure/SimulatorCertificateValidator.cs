using System.IdentityModel.Selectors;
using System.Security.Cryptography.X509Certificates;

namespace Milaro.Functionalities.Services.Ti.TiConnector.Infrastructure;

/// <summary>
/// For a connector simulator: accepts any server certificate.
/// </summary>
public class SimulatorCertificateValidator : X509CertificateValidator
{
    public override void Validate(X509Certificate2 certificate)
    {
    }
}
