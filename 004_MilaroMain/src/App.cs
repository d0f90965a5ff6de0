/*
 * Runs the client from start to shutdown. Run logs the configuration, may start the local
 * ERegServer and a MilaRoServer, starts the client service, may schedule daily auto-updates, and
 * waits until no other playground answers on the configured port. It then blocks in the host until
 * the host stops. However Run ends, its finally block stops the client and server and disposes the
 * timer. StopAsync stops the host, which lets the blocking host run return, and then sets Stopped.
 */
using System;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Milaro.Functionalities.Contracts;
using Milaro.Functionalities.Services;
using Milaro.Functionalities.Models;
using Milaro.Core.Developing;
using Milaro.Core.Helpers;
using Milaro.Main.Playground.Controllers;

namespace Milaro.Main;

public class App : IApp
{
    private readonly ILogger<App> _logger;
    private readonly IHost _host;
    private readonly IMilaroClientService _milaroClientService;
    private readonly ERegServerService _eRegServerService;
    private readonly IDhcUpdater _updateService;
    private readonly MilaRoClientConfig _config;
    private MilaRoServer? _milaroServer;
    private Timer? _autoUpdateTimer;

    public App(
        ILogger<App> logger,
        IHost host,
        IMilaroClientService milaroClientService,
        ERegServerService eRegServerService,
        IDhcUpdater updateService,
        MilaRoClientConfig config)
    {
        _logger = logger;
        _host = host;
        _milaroClientService = milaroClientService;
        _eRegServerService = eRegServerService;
        _updateService = updateService;
        _config = config;
        _milaroServer = null;
        Stopped = false;
    }
    
    public bool Stopped { get; private set; }

    public void Run()
    {
        try { 
            Stopped = false;
            LogInitialInfo(_config);
            StartExternalServices(_config);

            // If the client fails to start, Run ends here, but the finally block below still runs
            // all of its stop calls.
            if (!_milaroClientService.StartClient()) return;

            if (_config.UpdateConfiguration.AutoUpdateEnabled)
            {
                // A due time of zero runs the first update check at once on a thread-pool thread,
                // then again every 24 hours. The field keeps the timer alive until the finally
                // block disposes it.
                _autoUpdateTimer = new Timer(AutoUpdate, null, TimeSpan.Zero, TimeSpan.FromDays(1));
            }
            WaitPlaygroundPortToBeFree();
            _host.Run();
        }
        catch (Exception e)
        {
            // The exception is logged and not rethrown, so Program.RunInMain sees a normal return
            // and the process exits with 0.
            _logger.LogError(e, e.Message);
        }
        finally
        {
            _milaroClientService.StopClient();
            _milaroServer?.Stop();
            _autoUpdateTimer?.Dispose();
            // This writes 100 '#' characters, a closing marker that pairs with the 100 '~' line
            // Program writes at start.
            _logger.LogInformation("#".PadLeft(100, '#') + Environment.NewLine);
        }
    }

    private void WaitPlaygroundPortToBeFree()
    {
        _logger.LogInformation($"Should wait playground port to be free: {_config.WaitPlaygroundPort}");
        // The loop repeats once a second while ApiHelper reports UP from api/health on the
        // playground port, meaning another playground still answers there. When WaitPlaygroundPort
        // is false, the loop body never runs.
        while (_config.WaitPlaygroundPort && ApiHelper.ResponseContains($"http://localhost:{_config.PlaygroundPort}", $"{ApiConstants.Api}/health", "UP", 1000))
        {
            _logger.LogInformation($"playground port {_config.PlaygroundPort} is still busy");
            Thread.Sleep(1000);
        }
    }

    private void StartExternalServices(MilaRoClientConfig config)
    {
        if (config.StartERegServerLocal) _eRegServerService.StartERegServer();
        if (config.StartServerLocal) _milaroServer = StartMilaroServer(config);
    }

    public async Task StopAsync()
    {
        _logger.LogInformation("Requested to stop the application");
        await _host.StopAsync();
        // Stopped is set only after the host has finished stopping.
        Stopped = true;
        _logger.LogInformation("Application was stopped");
    }

    private MilaRoServer StartMilaroServer(MilaRoClientConfig cfg)
    {
        _logger.LogInformation($"Starting milaro server on port {cfg.ServerPort}...");
        _milaroServer = new MilaRoServer(cfg.ServerPort);
        _milaroServer.Start();
        _logger.LogInformation($"Started milaro server on port {cfg.ServerPort}");
        return _milaroServer;
    }

    private void LogInitialInfo(MilaRoClientConfig cfg)
    {
        _logger.LogInformation("Current directory is: " + Environment.CurrentDirectory);
        if (cfg is not null) _logger.LogInformation(cfg.ToString());
    }

    private void AutoUpdate(object? state)
    {
        _updateService.AutoUpdateMilaRoClient();
    }
}
