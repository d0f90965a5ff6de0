using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;
using Milaro.Core.Helpers;

namespace Milaro.Functionalities;

public static class DhcBuilder
{
    /// <summary>
    /// Host whose content root is the executable's directory, reading appsettings.json and every
    /// config/*.json there. The command line is read by CommandlineParser, not by the host.
    /// </summary>
    public static IHostBuilder CreateMilaRoClientBuilder(string[] args) =>
        Host.CreateDefaultBuilder()
            .UseContentRoot(GetExecutableDirectory())
            .ConfigureAppConfiguration(config =>
            {
                var configDirectory = Path.Combine(GetExecutableDirectory(), Constants.ConfigDirectory);
                if (!Directory.Exists(configDirectory)) return;
                foreach (var file in Directory.GetFiles(configDirectory, "*.json").Order())
                    config.AddJsonFile(file, optional: true);
            });

    public static string GetExecutableDirectory() => AppContext.BaseDirectory;
}
