using Milaro.Functionalities.Models;
using Milaro.Functionalities.Services;
using Serilog.Events;
using MilaRo.Core.Communication;

namespace Milaro.Functionalities.DependencyInjection;

/// <summary>
/// Adds the VELREFEN sink so that only Information-level events and above are forwarded.
/// </summary>
public static class VELREFENSinkExtensions
{
    public static Serilog.LoggerConfiguration VELREFENSink(
        this Serilog.Configuration.LoggerSinkConfiguration loggerConfiguration,
        ITokenManager tokenManager,
        MilaRoClientConfig milaroStartupConfiguration)
    {
        return loggerConfiguration.Sink(new VELREFENSink(tokenManager, milaroStartupConfiguration), restrictedToMinimumLevel: LogEventLevel.Information);
    }
}
