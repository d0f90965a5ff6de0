using System.Diagnostics;
using Milaro.Functionalities.Ereg;
using Milaro.Functionalities.Models;
using Milaro.Functionalities.Services;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace Milaro.Tests.EReg;

/// <summary>
/// J31: the local eReg server start, with the server executable's stand-in that the build puts
/// under Resources/EReg/v5.6.2.0/ERegServer next to the program.
/// </summary>
public class ERegServerStartTests
{
    [Fact]
    public async Task The_local_eReg_server_is_started_only_when_not_up_and_then_reports_up()
    {
        var port = ProgramFixture.FreePort();
        // The started server executable inherits this and listens on it.
        Environment.SetEnvironmentVariable("EREG_SERVER_PORT", port.ToString());
        var config = new MilaRoClientConfig();
        config.ERegConfiguration.Host = "127.0.0.1";
        config.ERegConfiguration.Port = port.ToString();
        config.ERegConfiguration.LogDir = Directory.CreateTempSubdirectory("milaro-ereg-").FullName;
        var service = new ERegServerService(NullLogger<ERegServerService>.Instance, config);
        var status = new EregClientStatus(config);
        Assert.False(status.WaitStatus().IsUp);

        ERegServer server = null;
        try
        {
            server = await Task.Run(() => service.StartERegServer()).WaitAsync(TimeSpan.FromSeconds(60));

            Assert.NotNull(server.EregProcess);
            Assert.True(status.WaitStatus().IsUp);
            Assert.Null(service.StartERegServer().EregProcess);

            service.StopERegServer(server);
            Assert.True(server.EregProcess.WaitForExit(5000));
        }
        finally
        {
            Environment.SetEnvironmentVariable("EREG_SERVER_PORT", null);
            // Leftovers, also when the start never reported up: the stand-in started from this output.
            var executable = Path.Combine(AppContext.BaseDirectory, "Resources", "EReg", "v5.6.2.0", "ERegServer", "EReg.Server.UI.exe");
            foreach (var process in Process.GetProcesses().Where(p => ExecutableOf(p) == executable))
                process.Kill();
        }
    }

    private static string ExecutableOf(Process process)
    {
        try { return process.MainModule?.FileName; }
        catch (Exception) { return null; }
    }
}
