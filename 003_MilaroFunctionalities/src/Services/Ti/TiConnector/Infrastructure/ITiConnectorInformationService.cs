/*
 * Asks the connector asynchronously for the endpoint address of a named service and for its
 * product information.
 */
using System.Threading.Tasks;
using Milaro.Functionalities.Services.Ti.TiConnector.Domain;

namespace Milaro.Functionalities.Services.Ti.TiConnector.Infrastructure;

public interface ITiConnectorInformationService
{
    public Task<string> GetEndpointAddressAsync(string serviceName);

    public Task<ProductInformationResponse> GetProductInformationAsync();
}
