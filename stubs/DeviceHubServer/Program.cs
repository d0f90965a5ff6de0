// Stand-in for the outside device-hub server, authentication (token) server, back-end sinks and
// update download server (not the real servers): lets the device-hub client run and be tested here.
// Prints what it receives and sends to stdout.
using System.Text.Json;
using System.Text.Json.Nodes;
using DeviceHubServer;
using Microsoft.Extensions.FileProviders;
using static DeviceHubServer.DeviceHub;

var builder = WebApplication.CreateBuilder(new WebApplicationOptions
{
    Args = args,
    ContentRootPath = AppContext.BaseDirectory
});
builder.Services.AddSingleton<Tokens>();
builder.Services.AddSingleton<Recorder>();
builder.Services.AddSingleton<DeviceHub>();
var app = builder.Build();

var tokens = app.Services.GetRequiredService<Tokens>();
var recorder = app.Services.GetRequiredService<Recorder>();
var hub = app.Services.GetRequiredService<DeviceHub>();

app.Use(async (context, next) =>
{
    await next();
    if (!context.WebSockets.IsWebSocketRequest)
        Log($"HTTP {context.Request.Method} {context.Request.Path}{context.Request.QueryString} -> {context.Response.StatusCode}");
});

app.UseWebSockets();

// Update downloads: GET /updates/MANIFEST, GET /updates/milaro-client-<version>.selfcontained.zip
var updateFolder = Path.Combine(app.Environment.ContentRootPath, app.Configuration["UpdateFolder"]);
Directory.CreateDirectory(updateFolder);
app.UseStaticFiles(new StaticFileOptions
{
    FileProvider = new PhysicalFileProvider(updateFolder),
    RequestPath = "/updates",
    ServeUnknownFileTypes = true,
    DefaultContentType = "text/plain"
});

app.MapGet("/internal/health", () => "UP");

app.MapPost("/oauth/token", async (HttpRequest request) =>
{
    var form = request.HasFormContentType ? await request.ReadFormAsync() : null;
    var grantType = form?["grant_type"].ToString();
    var loginHash = request.Headers["VELREFEN-LOGIN-HASH"].ToString();
    Log($"<- token request grant_type={grantType}{(loginHash == "" ? "" : ", login hash " + loginHash)}");
    if (!tokens.CredentialsMatch(request.Headers.Authorization))
        return Results.Json(new { error = "invalid_client" }, statusCode: 401);
    if (grantType != "client_credentials")
        return Results.Json(new { error = "unsupported_grant_type" }, statusCode: 400);
    return Results.Json(new
    {
        access_token = tokens.Issue(),
        token_type = "bearer",
        expires_in = tokens.LifetimeSeconds,
        scope = tokens.Scope
    });
});

app.Map("/api/milaro/v1", async (HttpContext context) =>
{
    if (!tokens.IsValidBearer(context.Request.Headers.Authorization))
    {
        Log("websocket refused: no valid bearer token");
        context.Response.StatusCode = 401;
        return;
    }
    if (!context.WebSockets.IsWebSocketRequest)
    {
        context.Response.StatusCode = 400;
        return;
    }
    using var socket = await context.WebSockets.AcceptWebSocketAsync();
    await hub.RunSession(socket);
});

app.MapGet("/api/subscriptions", () => hub.Subscriptions());

app.MapPost("/api/commands/drop", async () =>
    await hub.Drop()
        ? Results.Ok(new { dropped = true })
        : Results.Json(new { error = "no subscribed client" }, statusCode: 503));

// Route key Domain.Type.Name: Name is the last segment, Type the one before, Domain the rest.
app.MapPost("/api/commands/{routeKey}", async (string routeKey, HttpRequest request, int? timeoutMs, bool? noAnswer) =>
{
    var last = routeKey.LastIndexOf('.');
    var beforeLast = last > 0 ? routeKey.LastIndexOf('.', last - 1) : -1;
    if (beforeLast <= 0)
        return Results.BadRequest(new { error = "route key must be Domain.Type.Name" });
    var text = await new StreamReader(request.Body).ReadToEndAsync();
    JsonNode argument;
    try
    {
        argument = text.Trim() == "" ? null : JsonNode.Parse(text);
    }
    catch (JsonException e)
    {
        return Results.BadRequest(new { error = "body is not JSON: " + e.Message });
    }
    Log($"command {routeKey} with argument {argument?.ToJsonString() ?? "null"}");
    var (status, body) = await hub.SendCommand(routeKey[..beforeLast], routeKey[(beforeLast + 1)..last],
        routeKey[(last + 1)..], argument, timeoutMs ?? 30000, noAnswer ?? false);
    Log($"   answer {status}: {body?.ToJsonString() ?? "null"}");
    return Results.Content(body?.ToJsonString() ?? "null", "application/json", statusCode: status);
});

app.MapGet("/api/broadcasts", () => recorder.Recorded("broadcast"));
app.MapGet("/api/publishcommands", () => recorder.Recorded("publishCommand"));
app.MapGet("/api/forwards", () => recorder.Recorded("forward"));

// Back-end sinks: the log sink answers 201, the TI sinks (statusSink, eventSink, workstationSink, ...) 200.
app.MapPost("/api/log", async (HttpRequest request) =>
{
    recorder.Record("log", await ReadBody(request), tokens.IsValidBearer(request.Headers.Authorization));
    return Results.StatusCode(201);
});
app.MapPost("/api/ti/{name}", async (string name, HttpRequest request) =>
{
    recorder.Record(name, await ReadBody(request), tokens.IsValidBearer(request.Headers.Authorization));
    return Results.Ok();
});
app.MapGet("/api/sinks/{name}", (string name) => recorder.Recorded(name));

Log($"update folder: {updateFolder}");
app.Run();

// A JSON body is kept as JSON, any other text as a string.
static async Task<JsonNode> ReadBody(HttpRequest request)
{
    var text = await new StreamReader(request.Body).ReadToEndAsync();
    if (text == "")
        return null;
    try
    {
        return JsonNode.Parse(text);
    }
    catch (JsonException)
    {
        return JsonValue.Create(text);
    }
}
