using System.Threading.Tasks;
using Milaro.Functionalities.Services.Ti.TiConnector.Interfaces;
using TiConnector.Communication.Conn.EventService;

namespace Milaro.Functionalities.Services.Ti.TiConnector.Infrastructure;

/// <summary>
/// Builds the call context from the connector configuration; without a user id the default user
/// id is sent.
/// </summary>
public class TiContextProvider : ITiContextProvider
{
    private readonly ITiConnectorConfigurationProvider _configurationProvider;

    public TiContextProvider(ITiConnectorConfigurationProvider configurationProvider)
    {
        _configurationProvider = configurationProvider;
    }

    public async Task<ContextType> GetContextAsync(string userId = null)
    {
        var configuration = await _configurationProvider.GetConfigurationAsync();

        return new ContextType
        {
            MandantId = configuration.TenantId,
            ClientSystemId = configuration.ClientSystemId,
            WorkplaceId = configuration.WorkplaceId,
            UserId = userId ?? TiConstants.DefaultUserId
        };
    }
}
