using Microsoft.Extensions.Configuration;
using Serilog;
using Serilog.Events;

namespace Milaro.Functionalities.DependencyInjection;

public static class WindowsEventLogExtension
{
    /// <summary>
    /// Writes Warning and above to the "VELREFEN" event log on the local machine, creating the
    /// "Milaro-client" source if needed, which may require administrator rights.
    /// </summary>
    public static Serilog.LoggerConfiguration WriteToWindowsEventLogConfiguration(
        this Serilog.LoggerConfiguration loggerConfiguration,
        IConfiguration configuration)
    {
        return loggerConfiguration
            .WriteTo
            .EventLog(
                "Milaro-client",
                logName: "VELREFEN",
                machineName: ".",
                manageEventSource: true,
                outputTemplate: "{Message}{NewLine}{Exception}",
                restrictedToMinimumLevel: LogEventLevel.Warning);
    }
}
