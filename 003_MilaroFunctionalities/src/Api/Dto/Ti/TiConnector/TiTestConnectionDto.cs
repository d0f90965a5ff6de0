/*
 * Connection settings to test: endpoint URL, certificate with its password, and tenant and
 * client-system identifiers.
 */
namespace Milaro.Functionalities.Api.Dto.Ti.TiConnector;

public class TiTestConnectionDto
{
    public string Url { get; set; }

    public string Certificate { get; set; }

    public string Password { get; set; }

    public string TiTenantId { get; set; }

    public string ClientSystemId { get; set; }
}
