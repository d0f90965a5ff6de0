/*
 * Translates the connector's VPN TI connection status into the domain ConnectionStatus.
 */
using Milaro.Functionalities.Services.Ti.TiConnector.Domain;
using TiConnector.Communication;

namespace Milaro.Functionalities.Services.Ti.TiConnector.Mappers;

public static class ConnectionStatusMapper
{
    /// <summary>
    /// Only Online and Offline are mapped; any other value throws ArgumentOutOfRangeException,
    /// which carries that status.
    /// </summary>
    public static ConnectionStatus ToConnectionStatus(this ConnectorVPNTIStatusConnectionStatus status) => status switch
    {
        ConnectorVPNTIStatusConnectionStatus.Online => ConnectionStatus.Online,
        ConnectorVPNTIStatusConnectionStatus.Offline => ConnectionStatus.Offline,
        _ => throw new ArgumentOutOfRangeException(nameof(status), status, null)
    };
}
