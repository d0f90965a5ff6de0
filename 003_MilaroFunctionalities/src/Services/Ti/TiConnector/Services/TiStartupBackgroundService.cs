/*
 * Runs once when the host starts: if TI is enabled in configuration, it asks the connector service
 * to fetch and send the TI status and logs either completion or the failure.
 */
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Milaro.Functionalities.Services.Ti.TiConnector.Interfaces;
using Milaro.Functionalities.Models;

namespace Milaro.Functionalities.Services.Ti.TiConnector.Services;

public class TiStartupBackgroundService : BackgroundService
{
    private readonly ILogger<TiStartupBackgroundService> _logger;
    private readonly ITiConnectorService _connectorService;
    private readonly MilaRoClientConfig _config;

    public TiStartupBackgroundService(ILogger<TiStartupBackgroundService> logger, ITiConnectorService connectorService, MilaRoClientConfig config)
    {
        _logger = logger;
        _connectorService = connectorService;
        _config = config;
    }

    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        // With TI disabled the service ends at once and no connector call is made.
        if (!_config.TiConnectorConfiguration.EnableTi)
        {
            return;
        }

        _logger.LogInformation("Retrieve and send TI status on startup...");

        try
        {
            await _connectorService.GetAndSendTiStatusAsync();
            _logger.LogInformation("Retrieve and send TI status on startup done");
        }
        catch (Exception e)
        {
            // The exception is caught and logged here, so it never escapes ExecuteAsync.
            _logger.LogError("Unable to retrieve and send TI status on startup. Error: " + e.Message, e);
        } 
    }
}
