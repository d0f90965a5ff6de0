/*
 * Covers how the program starts and ends. This includes the token manager against the fixture's
 * token endpoint, the command-line parser with its XML files, starts that end early with an exit
 * code and a log, and shutdown through the playground. TokenTests and the parser test use classes
 * in process; the help, version and failed-start tests run separate program processes.
 * FailedStartTests uses the shared program only for its hub port, while ShutdownTests gets a
 * program of its own because that program exits.
 */
using Milaro.Core.TorleNix;
using Milaro.Functionalities.Models;
using Milaro.Functionalities.Services;
using Xunit;
using static Milaro.Tests.ProgramFixture;

namespace Milaro.Tests.Program;

[Collection(nameof(ProgramCollection))]
public class TokenTests
{
    private readonly ProgramFixture _program;

    public TokenTests(ProgramFixture program) => _program = program;

    /// <summary>
    /// Builds a TokenManager against the fixture's token endpoint with the given client secret;
    /// mock turns on mock authentication.
    /// </summary>
    private TokenManager Manager(string secret, bool mock = false)
    {
        var config = new MilaRoClientConfig { UseMockAuthentication = mock };
        config.AuthenticationConfiguration.Url = $"http://127.0.0.1:{_program.HubPort}/oauth/token";
        config.AuthenticationConfiguration.ClientId = "milaro-client";
        config.AuthenticationConfiguration.ClientSecret = secret;
        return new TokenManager(config);
    }

    [Fact]
    public void Gets_a_client_credentials_token_keeps_it_while_valid_and_is_refused_a_wrong_secret()
    {
        var manager = Manager("milaro-secret");
        // GetToken returns an option, and IfNone turns a missing token into a test failure.
        var token = manager.GetToken().IfNone(() => throw new Xunit.Sdk.XunitException("no token"));

        Assert.Equal("tenant-1", token.Data.TenantId);
        // A second call returns the very same token object, so a valid token is reused rather than
        // fetched again.
        Assert.Same(token, manager.GetToken().IfNone((VELREFENToken)null));
        Assert.True(Manager("wrong").GetToken().IsNone);
        // With mock authentication a token is produced even though the server refuses this secret.
        Assert.True(Manager("wrong", mock: true).GetToken().IsSome);
    }
}

public class CommandLineTests
{
    private static (int code, string output) Run(params string[] arguments)
    {
        using var process = ProgramFixture.StartDotnetForOutput(arguments);
        // Standard output is read to its end before WaitForExit, because a process blocked on a
        // full output pipe would never exit.
        var output = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        return (process.ExitCode, output);
    }

    [Fact]
    public void Help_and_version_print_and_exit_zero()
    {
        var help = Run("--help");
        Assert.Equal(0, help.code);
        Assert.Contains("--server-url", help.output);

        var version = Run("-v");
        Assert.Equal(0, version.code);
        // The version prints as four dot-separated numbers.
        Assert.Matches(@"\d+\.\d+\.\d+\.\d+", version.output);
    }

    [Fact]
    public void Switches_override_the_settings_and_read_the_xml_files()
    {
        var folder = Directory.CreateTempSubdirectory("milaro-cfg-").FullName;
        var config = Path.Combine(folder, "config.xml");
        File.WriteAllText(config, "<MilaRoClientConfig><PlaygroundPort>9123</PlaygroundPort><FrontendId>fe7</FrontendId></MilaRoClientConfig>");
        var vat = Path.Combine(folder, "vat.xml");
        File.WriteAllText(vat, "<VatDepartments><VatDepartment><VatValue>22</VatValue><VatId>1</VatId></VatDepartment><VatDepartment><VatValue>10</VatValue><VatId>2</VatId></VatDepartment></VatDepartments>");
        var printers = Path.Combine(folder, "printers.xml");
        File.WriteAllText(printers, "<PrinterModelConfigs><PrinterModelConfig><PrinterModel>SimReg1400</PrinterModel><Cash>1</Cash><CreditCard>2</CreditCard></PrinterModelConfig></PrinterModelConfigs>");
        var parser = new CommandlineParser(new EncryptionService(new AesEncryption()));

        // The parse result is Left on error; IfLeft rethrows the carried exception so that a
        // failure shows its cause.
        var cfg = parser.ParseCommandLine(new[] { "--cfg", config, "--cfgvat", vat, "--cfgpr", printers, "-s", "ws://127.0.0.1:9999/api/milaro/v1", "--tn", "t9" })
            .IfLeft(error => throw error.Exception);

        Assert.Equal(9123, cfg.PlaygroundPort);
        Assert.Equal("fe7", cfg.FrontendId);
        // The port is taken from the -s server URL, which gives 9999.
        Assert.Equal(9999, cfg.ServerPort);
        Assert.Equal("t9", cfg.AuthenticationConfiguration.TenantId);
        Assert.Equal(new[] { 1, 2 }, cfg.VatDepartments.VatDepartment.Select(d => d.VatId));
        Assert.Equal(2, cfg.PrinterModelConfigs.PrinterModelConfig.Single().CreditCard);

        // A port that is not a number and a config file that does not exist both give Left rather
        // than throwing.
        Assert.True(parser.ParseCommandLine(new[] { "--pp", "not-a-port" }).IsLeft);
        Assert.True(parser.ParseCommandLine(new[] { "--cfg", Path.Combine(folder, "missing.xml") }).IsLeft);
    }
}

/// <summary>
/// Starts that end before the client runs, from a working folder of their own and with the log
/// sent to the backend as appsettings.json has it: the exit code and the log say why.
/// </summary>
[Collection(nameof(ProgramCollection))]
public class FailedStartTests
{
    private readonly ProgramFixture _program;

    public FailedStartTests(ProgramFixture program) => _program = program;

    /// <summary>
    /// Starts the program in a fresh temporary folder and waits at most 60 seconds; if it has not
    /// exited by then, the cancelled wait throws and the test fails.
    /// </summary>
    private static async Task<(int code, string log)> Start(IEnumerable<string> arguments, IDictionary<string, string> environment = null)
    {
        var folder = Directory.CreateTempSubdirectory("milaro-start-").FullName;
        using var program = StartDotnet(Output("004_MilaroMain", "milaro-client.dll"), folder, arguments, environment);
        await program.WaitForExitAsync(new CancellationTokenSource(60000).Token);
        return (program.ExitCode, ReadLog(folder));
    }

    [Fact]
    public async Task A_refused_or_unreachable_token_server_ends_the_start_with_the_token_error()
    {
        // The double underscore in the variable name maps to the AuthenticationConfiguration
        // section in .NET configuration; both starts use this setting.
        var shortCycle = new Dictionary<string, string> { ["AuthenticationConfiguration__G3TokenRequestCycleMaxTimeMs"] = "1" };
        // The wrong secret is encrypted first, because a plain secret fails decryption before any
        // token request, as the next test shows.
        var refused = Start(new[] { "--as", $"http://127.0.0.1:{_program.HubPort}/oauth/token", "--ses", "false" },
            new Dictionary<string, string>(shortCycle) { ["AuthenticationConfiguration__ClientSecret"] = new EncryptionService(new AesEncryption()).Encrypt("wrong") });
        // Both starts run at the same time; their tasks are awaited only in the asserts.
        var unreachable = Start(new[] { "--as", $"http://127.0.0.1:{FreePort()}/oauth/token", "--ses", "false" }, shortCycle);

        // Token failures end the start with exit code 0, and the log tells the two cases apart.
        Assert.Equal(0, (await refused).code);
        Assert.Contains("Bad credentials for authentication server", (await refused).log);
        Assert.Equal(0, (await unreachable).code);
        Assert.Contains("to request the access token from", (await unreachable).log);
    }

    [Fact]
    public async Task A_config_file_that_is_not_valid_xml_or_a_secret_that_is_not_encrypted_ends_the_start_with_minus_one_and_its_error_in_the_log()
    {
        var file = Path.Combine(Directory.CreateTempSubdirectory("milaro-cfg-").FullName, "vat.xml");
        // A truncated document, so reading the XML fails.
        File.WriteAllText(file, "<VatDepartments><VatDep");

        var (code, log) = await Start(new[] { "--cfgvat", file });
        var plainSecret = await Start(new[] { "--ses", "false" }, new Dictionary<string, string> { ["AuthenticationConfiguration__ClientSecret"] = "milaro-secret" });

        // -1, as the system reports it.
        Assert.Equal(255, code & 0xFF);
        Assert.Contains($"Error Reading XML file with path : {file}. There is an error in XML document", log);
        // Masking keeps the check valid whether the code arrives as -1 or as 255, since -1 & 0xFF
        // = 255.
        Assert.Equal(255, plainSecret.code & 0xFF);
        Assert.Contains("Decryption failed", plainSecret.log);
    }
}

/// <summary>
/// A program of its own, since the playground's shutdown ends it.
/// </summary>
public class ShutdownTests : IClassFixture<ProgramFixture>
{
    private readonly ProgramFixture _program;

    public ShutdownTests(ProgramFixture program) => _program = program;

    [Fact]
    public async Task Playground_shutdown_stops_the_program()
    {
        // The host stops while it answers, so the answer itself is not awaited.
        _ = _program.Playground.PostAsync("/api/shutdown", null);

        // The delay caps the wait at 90 seconds; HasExited then tells whether the program stopped
        // in time.
        await Task.WhenAny(_program.Program.WaitForExitAsync(), Task.Delay(90000));
        Assert.True(_program.Program.HasExited);
        // A shutdown from the playground is a normal end, with exit code 0.
        Assert.Equal(0, _program.Program.ExitCode);
    }
}
