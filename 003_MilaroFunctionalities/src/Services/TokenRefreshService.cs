/*
 * Background service that, after a 10 s start-up delay, polls the token manager on a fixed
 * interval and copies any new token value into the shared TokenContainer. Retrieval failures are
 * logged as warnings and exceptions as errors, and neither stops the loop; the loop ends when the
 * host's stopping token is cancelled.
 */
using MilaRo.Core.Communication;
using Milaro.PluginBase.Configuration;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Milaro.Functionalities.Services;

public class TokenRefreshService : BackgroundService
    {
        private readonly ITokenManager _tokenManager;
        private readonly TokenContainer _tokenContainer;
        private readonly ILogger<TokenRefreshService> _logger;
        private readonly int _tokenRefreshInterval; // En milisegundos
        private readonly int _delayBeforeStart = 10_000; // En milisegundos

        public TokenRefreshService(
            ITokenManager tokenManager,
            TokenContainer tokenContainer,
            ILogger<TokenRefreshService> logger,
            int tokenRefreshInterval = 10_000)
        {
            _tokenManager = tokenManager;
            _tokenContainer = tokenContainer;
            _logger = logger;
            _tokenRefreshInterval = tokenRefreshInterval;
        }

        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            // The delay observes stoppingToken, so a shutdown during start-up cancels it rather
            // than waiting the full 10 s.
            await Task.Delay(_delayBeforeStart, stoppingToken);
            _logger.LogInformation("TokenRefreshService started.");

        while (!stoppingToken.IsCancellationRequested)
        {
            try
            {
                _tokenManager.GetToken().Match(
                    token => {
                        // Writes only when the value changed, so the success log fires on real
                        // changes, not on every poll; for example, two polls returning the same
                        // token log once.
                        if (_tokenContainer.CurrentToken != token.Value)
                        {
                            _tokenContainer.CurrentToken = token.Value;
                            _logger.LogInformation("Token refreshed successfully.");
                        }
                    },
                    () => _logger.LogWarning("Token could not be retrieved.")
                );
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Unexpected error while refreshing token.");
            }

            await Task.Delay(_tokenRefreshInterval, stoppingToken);
        }

        _logger.LogInformation("TokenRefreshService stopped.");
    }
}
