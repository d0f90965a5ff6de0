/*
 * Builds subscription options from the client config. The subscription address and replica id go
 * to the constructor, millisecond settings become TimeSpans, and the version plus the root and
 * parent tenant ids form the workstation info.
 */
using System;
using MilaRo.Core.Communication;
using Milaro.Core.Models;
using Milaro.Functionalities.Models;
using LanguageExt;
using static LanguageExt.Prelude;

namespace Milaro.Functionalities.Services;

public static class SubscriptionOptionsFactory
{
    public static DhSubscriptionOptions CreateFromClientConfig(MilaRoClientConfig cfg)
    {
        // A PongRateMillis of 0 maps to None rather than Some(0), and any other value, e.g. 5000,
        // becomes Some(5000). SendRetryMaxAttempts passes through unchanged.
        return new DhSubscriptionOptions(
                cfg.GetSubscriptionAddress(),
                cfg.AuthenticationConfiguration.ReplicaId
            )
            {
                AckTimeout = TimeSpan.FromMilliseconds(cfg.ServerTimeoutMillis),
                SendRetryDelay = TimeSpan.FromMilliseconds(cfg.SendRetryDelay),
                SendRetryMaxAttempts = cfg.SendRetryMaxAttempts,
                PongRateMillis = cfg.PongRateMillis == 0 ? Option<int>.None : Some(cfg.PongRateMillis),
                WorkstationInfo = new WorkstationInfo(
                    cfg.Version,
                    new TenancyInfo(cfg.AuthenticationConfiguration.RootTenantId, cfg.AuthenticationConfiguration.ParentTenantId)
                )
            };
    }
}
