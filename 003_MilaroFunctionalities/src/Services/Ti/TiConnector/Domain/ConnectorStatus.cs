/*
 * Carries the connector's VPN connection status as a single property.
 */
namespace Milaro.Functionalities.Services.Ti.TiConnector.Domain;

public class ConnectorStatus
{
    public ConnectionStatus VpnStatus { get; set; }
}
