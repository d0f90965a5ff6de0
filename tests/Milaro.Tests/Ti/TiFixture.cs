/*
 * Starts the Konnektor process on an HTTPS port and a separate control port, waits until its
 * control API answers, and then lets the base fixture start the hub and the program with the Ti
 * environment. It then sends the connector settings for one workstation through the
 * setConfiguration route. InitializeAsync returns only once the status sink holds an entry, so
 * tests begin after the program has its configuration. The certificate sent to the program is the
 * PEM file that the Konnektor was given on its command line, read from the shared working folder.
 */
using System.Diagnostics;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Milaro.Tests.Ti;

/// <summary>
/// The program with the TI profile (DOTNET_ENVIRONMENT=Ti) and the connector stand-in, both in the
/// fixture's working folder; the connector settings are sent through setConfiguration as the server
/// sends them, for one workstation.
/// </summary>
public class TiFixture : ProgramFixture
{
    public const string Workstation = "6f1c2a7e-0000-4000-8000-000000000001";

    private Process _konnektor;
    public int KonnektorPort { get; } = FreePort();
    public int ControlPort { get; } = FreePort();
    public int EventPort { get; } = FreePort();
    public HttpClient Konnektor { get; private set; }
    public string Pem => File.ReadAllText(Path.Combine(WorkingDirectory, "konnektor.pem"));

    /// <summary>
    /// The double underscore is the .NET configuration section separator, so this sets
    /// TiConnectorConfiguration:EventPort, which fixes the port where the program listens for
    /// connector events.
    /// </summary>
    protected override IDictionary<string, string> Environment => new Dictionary<string, string>
    {
        ["DOTNET_ENVIRONMENT"] = "Ti",
        ["TiConnectorConfiguration__EventPort"] = EventPort.ToString()
    };

    public override async Task InitializeAsync()
    {
        Konnektor = new HttpClient { BaseAddress = new Uri($"http://127.0.0.1:{ControlPort}") };
        // Started before base.InitializeAsync so that the Konnektor is reachable once the
        // configuration sent below points the program at its connector.sds URL; the HTTP URL is
        // the control API that the tests use.
        _konnektor = StartDotnet(Output("stubs/Konnektor", "Konnektor.dll"), WorkingDirectory,
            new[] { "--urls", $"https://127.0.0.1:{KonnektorPort};http://127.0.0.1:{ControlPort}", "--pem", "konnektor.pem" });
        await WaitUntil(async () => (await Konnektor.GetAsync("/control/state")).IsSuccessStatusCode);
        await base.InitializeAsync();
        await SetConfiguration(Workstation);
        // The start-up status goes out once the configuration has arrived.
        await WaitUntil(async () => (await Sink("statusSink")).Count > 0, 40000);
    }

    /// <summary>
    /// Each id becomes one TiWorkstations entry with the same names and a loopback address, and the
    /// certificate is the PEM text in Base64; a workstation id left out of this list gets no
    /// published payloads.
    /// </summary>
    public Task<HttpResponseMessage> SetConfiguration(params string[] workstations) =>
        Command("tiConnector.onSuccess.setConfiguration", new JObject
        {
            ["Url"] = $"https://127.0.0.1:{KonnektorPort}/connector.sds",
            ["Certificate"] = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(Pem)),
            ["Password"] = "",
            ["TiWorkstations"] = new JArray(workstations.Select(id => new JObject
            {
                ["WorkstationIdStella"] = id, ["WorkstationNameStella"] = "Kasse",
                ["WorkstationNameConnector"] = "Arbeitsplatz1", ["IpAddress"] = "127.0.0.1"
            })),
            ["TiTenantId"] = "Mandant1",
            ["ClientSystemId"] = "Milaro",
            ["WorkplaceId"] = "Arbeitsplatz1",
            ["UserId"] = "user1"
        }.ToString(), "?noAnswer=true");

    public async Task<JObject> KonnektorState() => JObject.Parse(await Konnektor.GetStringAsync("/control/state"));

    public override async Task DisposeAsync()
    {
        // The base class stops the program and the hub first; the Konnektor is stopped after them.
        await base.DisposeAsync();
        if (_konnektor is { HasExited: false }) _konnektor.Kill(entireProcessTree: true);
        _konnektor?.WaitForExit(5000);
    }
}
