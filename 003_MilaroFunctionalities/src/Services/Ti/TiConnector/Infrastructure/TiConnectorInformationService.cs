/*
 * Reads the connector's service directory to find two things: the TLS endpoint address of a named
 * service, and the product vendor and firmware version. Each method fetches the directory again
 * through TiConnectorServiceDirectoryHttpClient and keeps nothing between calls.
 */
namespace Milaro.Functionalities.Services.Ti.TiConnector.Infrastructure;

internal class TiConnectorInformationService : ITiConnectorInformationService
{
    private readonly TiConnectorServiceDirectoryHttpClient _serviceDirectoryHttpClient;

    public TiConnectorInformationService(
        TiConnectorServiceDirectoryHttpClient serviceDirectoryHttpClient)
    {
        _serviceDirectoryHttpClient = serviceDirectoryHttpClient;
    }

    public async Task<string> GetEndpointAddressAsync(string serviceName)
    {
        var connectorServices = await _serviceDirectoryHttpClient.GetConnectorServices();

        // Names are matched exactly and case-sensitively, and the first match wins. A missing name
        // raises KeyNotFoundException.
        var service =
            connectorServices.ServiceInformation.FirstOrDefault(svc => svc.Name.Equals(serviceName)) ?? 
            throw new KeyNotFoundException($"No service with the name '{serviceName}' available");
        
        // Versions without a TLS endpoint are skipped; the first version that has one supplies the
        // address.
        var endpointInfo =
            service.Versions.FirstOrDefault(ver => ver.EndpointTLS != null) ?? 
            throw new Exception($"No suitable TLS endpoint for service '{serviceName}' available");

        return endpointInfo.EndpointTLS.Location;
    }
    
    public async Task<ProductInformationResponse> GetProductInformationAsync()
    {
        var connectorServices = await _serviceDirectoryHttpClient.GetConnectorServices();

        var vendor = connectorServices.ProductInformation.ProductMiscellaneous.ProductVendorName;
        var version = connectorServices.ProductInformation.ProductIdentification.ProductVersion.Item;

        // A version is reported only when the item is a ProductVersionLocal with a non-null
        // FWVersion. Any other item type, or a null firmware version, gives the fallback text.
        return new ProductInformationResponse(vendor, version is global::TiConnector.Communication.Conn.EventService.ProductVersionLocal { FWVersion: {} fwVersion } ? fwVersion : "no version provided");
    }

}
