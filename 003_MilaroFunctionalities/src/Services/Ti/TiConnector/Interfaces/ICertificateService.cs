/*
 * Reports certificate expiration information through one asynchronous call.
 */
using System.Threading.Tasks;
using Milaro.Functionalities.Services.Ti.TiConnector.Domain;

namespace Milaro.Functionalities.Services.Ti.TiConnector.Interfaces;

public interface ICertificateService
{
    public Task<CertificateExpirationResponse> GetCertificateExpirationAsync();
}
