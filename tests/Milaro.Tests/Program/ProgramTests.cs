/*
 * Checks a program started once for the whole test collection against the hub server that the
 * fixture runs. It covers the program's subscription, its generic routes, reconnection and the
 * playground's HTTP endpoints. The tests read the hub's recorded subscriptions and commands and
 * the program's log file, polling with WaitUntil where an effect arrives later.
 */
using System.Net;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Milaro.Tests.Program;

[Collection(nameof(ProgramCollection))]
public class ProgramTests
{
    private readonly ProgramFixture _program;

    public ProgramTests(ProgramFixture program) => _program = program;

    /// <summary>
    /// Formats a reply as status code and body, for example 200 "ok" for the logstring route, so
    /// one comparison checks both.
    /// </summary>
    private async Task<string> Answer(string routeKey, string argument, string query = "")
    {
        var response = await _program.Command(routeKey, argument, query);
        return $"{(int)response.StatusCode} {await response.Content.ReadAsStringAsync()}";
    }

    [Fact]
    public async Task Starts_with_a_token_and_subscribes_with_the_route_descriptions()
    {
        var subscription = JObject.Parse(await _program.Hub.GetStringAsync("/api/subscriptions"))["last"];

        // The tenant comes from the token the stand-in issued.
        Assert.Equal("tenant-1", (string)subscription["To"]["TenantId"]);
        Assert.Equal("dv1", (string)subscription["To"]["DeviceId"]);
        var logString = subscription["Descriptions"].Single(d => (string)d["Function"]["Name"] == "logstring");
        Assert.Equal("It logs the received value on the console and answers back ok.", (string)logString["Description"]);
        var printer = subscription["Descriptions"].First(d => (string)d["Category"] == "FiscalReceiptPrinter");
        // A printer description carries DeviceNames when the printers can be listed and Errors
        // otherwise; one of the two must be present.
        Assert.NotNull(printer["DeviceNames"].Type == JTokenType.Null ? printer["Errors"] : printer["DeviceNames"]);
        // The subscription log line may appear after the hub has recorded the subscription, so the
        // test polls for it.
        await ProgramFixture.WaitUntil(() => Task.FromResult(ProgramFixture.ReadLog(_program.WorkingDirectory).Contains("MSG_COMMUNICATION-Subscription started")));
    }

    [Fact]
    public async Task Runs_the_generic_routes_and_answers_errors_on_the_error_channel()
    {
        Assert.Equal("200 \"ok\"", await Answer("milaro.client.onSuccess.logstring", "\"hello\""));
        // The argument is a duration in milliseconds, and the route answers once that time has
        // passed.
        Assert.Equal("200 \"300 ms has expired\"", await Answer("milaro.client.onSuccess.longRunning", "300"));
        // A broadcast is only accepted with 202; its effect is found later in the program's log.
        Assert.StartsWith("202", await Answer("milaro.client.onSuccess.broadcast", "\"to everybody\"", "?noAnswer=true"));
        await ProgramFixture.WaitUntil(() => Task.FromResult(ProgramFixture.ReadLog(_program.WorkingDirectory).Contains("received to everybody")));

        // A key with no route fails with 500 and a body that names the missing routing entry.
        var unknown = await _program.Command("milaro.client.onSuccess.nothingHere", "1");
        Assert.Equal(HttpStatusCode.InternalServerError, unknown.StatusCode);
        Assert.Contains("No routing entry", await unknown.Content.ReadAsStringAsync());
    }

    [Fact]
    public async Task Subscribes_again_after_the_connection_drops()
    {
        // The count before the drop; a higher count later proves that a new subscription was made.
        var subscriptions = await _program.SubscriptionCount();

        await _program.Hub.PostAsync("/api/commands/drop", null);

        await ProgramFixture.WaitUntil(async () => await _program.SubscriptionCount() > subscriptions);
        Assert.Equal("200 \"ok\"", await Answer("milaro.client.onSuccess.logstring", "\"again\""));
    }

    [Fact]
    public async Task Playground_serves_its_endpoints_and_page()
    {
        Assert.Contains("UP", await _program.Playground.GetStringAsync("/api/health"));
        Assert.Equal("true", await _program.Playground.GetStringAsync("/api/test"));
        var operations = JArray.Parse(await _program.Playground.GetStringAsync("/api/whatcanido"));
        Assert.Contains(operations, o => (string)o["function"]["name"] == "readFromPath" && (string)o["category"] == "FileSystem");
        Assert.Contains("ws://127.0.0.1:" + _program.HubPort, await _program.Playground.GetStringAsync("/"));

        var savedConfig = Path.Combine(_program.WorkingDirectory, "saved.json");
        var save = await _program.Playground.PostAsync("/api/saveconfig",
            new StringContent($"{{\"Filename\":{JValue.CreateString(savedConfig).ToString(Newtonsoft.Json.Formatting.None)}}}", System.Text.Encoding.UTF8, "application/json"));
        Assert.True(save.IsSuccessStatusCode);
        // The saved file holds the running configuration, checked here through its playground
        // port.
        Assert.Equal(_program.PlaygroundPort, (int)JObject.Parse(File.ReadAllText(savedConfig))["MilaRoClientConfig"]["PlaygroundPort"]);

        Assert.Equal(HttpStatusCode.Accepted, (await _program.Playground.PostAsync("/api/publishcommand", null)).StatusCode);
        // publishcommand is accepted at once; the hub records the published command later, so the
        // test polls for it.
        await ProgramFixture.WaitUntil(async () => (await _program.Hub.GetStringAsync("/api/publishcommands")).Contains("prescriptionRoutingKey"));
    }
}
