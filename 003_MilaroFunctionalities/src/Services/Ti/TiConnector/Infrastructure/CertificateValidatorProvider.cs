/*
 * Chooses how a connector's server certificate is checked. If the configuration enables the
 * connector simulator, it returns a SimulatorCertificateValidator. Otherwise it returns a
 * ConnectorCertificateValidator, which accepts only chains that contain one of the given server
 * certificates.
 */
using System.IdentityModel.Selectors;
using System.Security.Cryptography.X509Certificates;
using Microsoft.Extensions.Configuration;

namespace Milaro.Functionalities.Services.Ti.TiConnector.Infrastructure;

public class CertificateValidatorProvider : ICertificateValidatorProvider
{
    private readonly IConfiguration _configuration;

    public CertificateValidatorProvider(IConfiguration configuration)
    {
        _configuration = configuration;
    }
    
    public X509CertificateValidator GetCertificateValidator(X509Certificate2Collection serverCertificates)
    {
        // The check runs on each call, not in the constructor. When the simulator is enabled,
        // serverCertificates is ignored.
        if (TiHelper.ConnectorSimulatorEnabled(_configuration))
        {
            return new SimulatorCertificateValidator();
        }

        return new ConnectorCertificateValidator(serverCertificates);
    }
}
