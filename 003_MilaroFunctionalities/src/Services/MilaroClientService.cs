/*
 * Starts and stops a websocket subscription once an access token has been obtained. StartClient
 * calls CreateSubscription, which gets a token through TokenRequestCycle. That method retries on
 * communication errors within a time limit. The token is then merged into the shared client
 * configuration, and the subscription is built from it with logging handlers attached. StartClient
 * keeps the subscription in a field, starts it and turns its acknowledgement into the boolean
 * result. StopClient stops whichever subscription StartClient last stored.
 */
using Milaro.Core;
using Milaro.Core.Common;
using Milaro.Core.TorleNix;
using Milaro.Core.Model;
using Milaro.Core.Models;
using Milaro.Functionalities.Models;
using LanguageExt;
using Microsoft.Extensions.Logging;
using System;
using System.Text.Json;
using System.Threading;
using static LanguageExt.Prelude;

namespace Milaro.Functionalities.Services
{
    public class MilaroClientService : IMilaroClientService
    {
        private readonly ILogger<MilaroClientService> _logger;
        private readonly RoutingTableService _routingTableService;
        private readonly MilaRo.Core.Communication.ITokenManager _tokenManager;
        private readonly MilaRoClientConfig _cfg;
        private readonly MilaRo.Core.Communication.DhWebsocketClient _websocketClient;
        /// <summary>
        /// Not readonly because StartClient assigns it: it stays null until a subscription has been
        /// created, and each StartClient call replaces it.
        /// </summary>
        private MilaRo.Core.Communication.DhSubscription _dhSubscription;
        private readonly IBusySemaphore _semaphore;

        public MilaroClientService(ILogger<MilaroClientService> logger,
                                      RoutingTableService routingTableService,
                                      MilaRo.Core.Communication.ITokenManager tokenManager,
                                      IBusySemaphore semaphore,
                                      MilaRoClientConfig dhcCfg,
                                      MilaRo.Core.Communication.DhWebsocketClient websocketClient)
        {
            _logger = logger;
            _routingTableService = routingTableService;
            _tokenManager = tokenManager;
            _semaphore = semaphore;
            _cfg = dhcCfg;
            _websocketClient = websocketClient;
        }

        public bool StartClient()
        {
            // A None from CreateSubscription becomes a Left carrying the credentials error, so
            // both that case and a failed Start reach the same logging and false result below.
            var opRes = CreateSubscription()
                .ToEither(new Error { Description = $"Bad credentials for authentication server {_cfg.AuthenticationConfiguration.Url}" })
                .Bind(dhSubscription =>
                {
                    // Stored before Start runs, so StopClient can still reach the subscription
                    // when starting it fails.
                    _dhSubscription = dhSubscription;
                    return dhSubscription.Start(timeout: 0);
                });

            opRes.IfLeft(error =>
            {
                _logger.LogError(error.Description);
            });

            // True only when Start succeeded and its response acknowledged; any Left gives false.
            return opRes
                .Map(response => response.Ack)
                .IfLeft(false);
        }

        public void StopClient()
        {
            // Does nothing if StartClient never produced a subscription.
            _dhSubscription?.Stop();
        }

        public Option<MilaRo.Core.Communication.DhSubscription> CreateSubscription()
        {
            return TokenRequestCycle(_tokenManager, _cfg.AuthenticationConfiguration)
                .Map(token =>
                {
                    _logger.LogInformation($"Received token from {_cfg.AuthenticationConfiguration.Url}");
                    // Must come before InitializeSubscription, because the subscription options
                    // are built from _cfg and need the token merged in.
                    _cfg.MergeWithToken(token);
                    return InitializeSubscription();
                });
        }

        MilaRo.Core.Communication.DhSubscription InitializeSubscription()
        {
            var dhSubscription = new MilaRo.Core.Communication.DhSubscription(_routingTableService.RoutingTable.Value,
                SubscriptionOptionsFactory.CreateFromClientConfig(_cfg), _websocketClient);
            // Handlers are attached before the subscription is returned, so they are already in
            // place when StartClient calls Start.
            dhSubscription.ConnectionEstablished += (object sender, MilaRo.Core.Communication.ConnectionEstablishedEventArgs response) =>
            {
                SubscriptionResponseLogger.Log("Subscription request received back", response.Response, _logger);
            };
            dhSubscription.ConnectionError += (object sender, MilaRo.Core.Communication.ConnectionErrorEventArgs error) =>
            {
                _logger.LogError($"There was an error while trying to subscribe {error.Error}");
            };
            return dhSubscription;
        }

        /// <summary>
        /// Retries GetToken only while it throws VELREFENCommunicationException, sleeping between
        /// attempts, until the time limit runs out. Any other exception stops the loop and is
        /// rethrown; running out of time throws TimeoutException.
        /// </summary>
        Option<VELREFENToken> TokenRequestCycle(MilaRo.Core.Communication.ITokenManager tokenManager, AuthenticationConfiguration authConf)
        {
            // The first function decides after each attempt: a success ends the loop, a
            // communication exception is logged and waited out before another attempt, and any
            // other exception ends the loop with the exception kept as the result.
            var tokenResult = Timed.DoWhile(
                tokenResult => tokenResult.Match(_ => Timed.Condition.Break,
                e => e.Match<Timed.Condition>()
                .With<VELREFENCommunicationException>(_ =>
                {
                    _logger.LogError(e, e.Message);
                    Thread.Sleep(authConf.G3TokenRequestCycleRetryDelayMs);
                    return Timed.Condition.Do;
                })
                .Otherwise(Timed.Condition.Break)),
                () => Try(() => tokenManager.GetToken()).ToEither(),
                authConf.G3TokenRequestCycleMaxTimeMs);

            return tokenResult
                .IfNone(() => ThrowTimeoutException(authConf))
                .IfLeft(exception => throw exception);
        }

        /// <summary>
        /// Declared to return the token option only so it can serve as the IfNone fallback; it
        /// always throws.
        /// </summary>
        Option<VELREFENToken> ThrowTimeoutException(AuthenticationConfiguration authenticationConfiguration)
        {
            var timeToElapse = TimeSpan.FromMilliseconds(authenticationConfiguration.G3TokenRequestCycleMaxTimeMs);
            throw new TimeoutException($"The timeout of {timeToElapse.Days} days, {timeToElapse.Hours} hours {timeToElapse.Seconds} second to request the access token from {authenticationConfiguration.Url} has expired");
        }
    }
}
