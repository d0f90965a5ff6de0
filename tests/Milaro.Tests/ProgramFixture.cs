using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Milaro.Tests;

/// <summary>
/// The program as a user starts it (milaro-client with its appsettings.json and command-line
/// switches), against the device-hub stand-in, each on a free loopback port, in a working folder of
/// its own. Environment lets a fixture start the program otherwise.
/// </summary>
public class ProgramFixture : IAsyncLifetime
{
    public static readonly string RepositoryRoot = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../.."));
    private static readonly string Configuration = new DirectoryInfo(AppContext.BaseDirectory).Parent!.Name;

    private Process _hub;
    public Process Program { get; private set; }
    public int HubPort { get; } = FreePort();
    public int PlaygroundPort { get; } = FreePort();
    public string WorkingDirectory { get; } = Directory.CreateTempSubdirectory("milaro-").FullName;
    public HttpClient Hub { get; private set; }
    public HttpClient Playground { get; private set; }

    public string Updates => Path.Combine(WorkingDirectory, "updates");
    protected virtual string ProgramDirectory => WorkingDirectory;
    protected virtual IDictionary<string, string> Environment => new Dictionary<string, string>();

    /// <summary>
    /// Runs before the stand-in and the program start.
    /// </summary>
    protected virtual void Prepare()
    {
    }

    public static string Output(string project, string file) =>
        Path.Combine(RepositoryRoot, project, "bin", Configuration, "net10.0", file);

    public static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    public static Process StartDotnet(string dll, string workingDirectory, IEnumerable<string> arguments, IDictionary<string, string> environment = null)
    {
        var info = new ProcessStartInfo("dotnet") { WorkingDirectory = workingDirectory, RedirectStandardOutput = true, RedirectStandardError = true };
        info.ArgumentList.Add(dll);
        foreach (var argument in arguments) info.ArgumentList.Add(argument);
        foreach (var (key, value) in environment ?? new Dictionary<string, string>()) info.Environment[key] = value;
        var process = Process.Start(info)!;
        process.OutputDataReceived += (_, _) => { };
        process.ErrorDataReceived += (_, _) => { };
        process.BeginOutputReadLine();
        process.BeginErrorReadLine();
        return process;
    }

    /// <summary>
    /// The program run for its printed output only, as for --help.
    /// </summary>
    public static Process StartDotnetForOutput(IEnumerable<string> arguments)
    {
        var info = new ProcessStartInfo("dotnet") { WorkingDirectory = Path.GetTempPath(), RedirectStandardOutput = true };
        info.ArgumentList.Add(Output("004_MilaroMain", "milaro-client.dll"));
        foreach (var argument in arguments) info.ArgumentList.Add(argument);
        return Process.Start(info)!;
    }

    /// <summary>
    /// The program's log file in its working folder, read while the program may still write it.
    /// </summary>
    public static string ReadLog(string folder)
    {
        var file = Directory.Exists(Path.Combine(folder, "log")) ? Directory.GetFiles(Path.Combine(folder, "log")).FirstOrDefault() : null;
        if (file == null) return "";
        using var reader = new StreamReader(new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite));
        return reader.ReadToEnd();
    }

    public static async Task WaitUntil(Func<Task<bool>> condition, int timeoutMillis = 30000)
    {
        var watch = Stopwatch.StartNew();
        while (watch.ElapsedMilliseconds < timeoutMillis)
        {
            try
            {
                if (await condition()) return;
            }
            catch (HttpRequestException)
            {
            }
            await Task.Delay(200);
        }
        throw new TimeoutException("Condition not met in time");
    }

    public string[] ProgramArguments() => new[]
    {
        "-s", $"ws://127.0.0.1:{HubPort}/api/milaro/v1",
        "--as", $"http://127.0.0.1:{HubPort}/oauth/token",
        "--g3u", $"http://127.0.0.1:{HubPort}/api/log",
        "--pp", PlaygroundPort.ToString(),
        "--ses", "false"
    };

    public async Task<JArray> Sink(string name) => JArray.Parse(await Hub.GetStringAsync($"/api/sinks/{name}"));

    /// <summary>
    /// The answer of a command sent through the stand-in, which must come with the given status.
    /// </summary>
    public static async Task<JToken> Answer(HttpResponseMessage response, int status = 200)
    {
        var body = await response.Content.ReadAsStringAsync();
        Assert.True(status == (int)response.StatusCode, body);
        return JToken.Parse(body);
    }

    public async Task<int> SubscriptionCount() => (int)JObject.Parse(await Hub.GetStringAsync("/api/subscriptions"))["count"];

    /// <summary>
    /// Sends a command through the stand-in as the server would, and gives the HTTP answer.
    /// </summary>
    public Task<HttpResponseMessage> Command(string routeKey, string jsonArgument, string query = "") =>
        Hub.PostAsync($"/api/commands/{routeKey}{query}", new StringContent(jsonArgument, System.Text.Encoding.UTF8, "application/json"));

    public virtual async Task InitializeAsync()
    {
        Prepare();
        Hub = new HttpClient { BaseAddress = new Uri($"http://127.0.0.1:{HubPort}") };
        Playground = new HttpClient { BaseAddress = new Uri($"http://localhost:{PlaygroundPort}") };
        _hub = StartDotnet(Output("stubs/DeviceHubServer", "DeviceHubServer.dll"), WorkingDirectory,
            new[] { "--urls", $"http://127.0.0.1:{HubPort}", $"--UpdateFolder={Updates}" });
        await WaitUntil(async () => await Hub.GetStringAsync("/internal/health") == "UP");
        Program = StartDotnet(Output("004_MilaroMain", "milaro-client.dll"), ProgramDirectory, ProgramArguments(), Environment);
        // The playground starts once the subscription is acknowledged and commands are dispatched.
        await WaitUntil(async () => (await Playground.GetAsync("/api/health")).IsSuccessStatusCode);
    }

    public virtual Task DisposeAsync()
    {
        foreach (var process in new[] { Program, _hub })
        {
            if (process is { HasExited: false }) process.Kill(entireProcessTree: true);
            process?.WaitForExit(5000);
        }
        return Task.CompletedTask;
    }
}

[CollectionDefinition(nameof(ProgramCollection))]
public class ProgramCollection : ICollectionFixture<ProgramFixture>
{
}
