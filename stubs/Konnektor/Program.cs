// Stand-in for the TI connector device (not the real device): lets the device-hub client's TI part
// run and be tested here. HTTPS, which requires the client system's certificate, serves the service
// directory (GET /connector.sds) and the SOAP services (POST /ws/{service}); plain HTTP serves the
// /control calls a tester uses in place of the people at the device (typing PINs, putting cards in,
// the VPN going down, events). At start it makes its server certificate and the client system's
// certificate, and writes the client certificate with its key, then the server certificate (which
// the client pins), as PEM to --pem (default konnektor.pem). Prints what it answers to stdout.
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Xml;
using System.Xml.Linq;
using Konnektor;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Server.Kestrel.Https;

var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
if (builder.Configuration["urls"] == null)
    builder.WebHost.UseUrls("https://127.0.0.1:8443", "http://127.0.0.1:8444");

var server = MakeCertificate("CN=Konnektor stand-in", server: true);
var client = MakeCertificate("CN=3-SMC-B-Standin-0000000001", server: false);
var pemPath = Path.GetFullPath(builder.Configuration["pem"] ?? "konnektor.pem");
Directory.CreateDirectory(Path.GetDirectoryName(pemPath)!);
File.WriteAllText(pemPath, client.ExportCertificatePem() + "\n" + client.GetRSAPrivateKey()!.ExportPkcs8PrivateKeyPem() + "\n" + server.ExportCertificatePem() + "\n");

builder.WebHost.ConfigureKestrel(kestrel => kestrel.ConfigureHttpsDefaults(https =>
{
    https.ServerCertificate = server;
    https.ClientCertificateMode = ClientCertificateMode.RequireCertificate;
    https.AllowAnyClientCertificate();
}));
var app = builder.Build();
var connector = new Connector();

bool FromClientSystem(HttpContext http) =>
    http.Request.IsHttps && http.Connection.ClientCertificate?.Thumbprint == client.Thumbprint;

app.MapGet("/connector.sds", (HttpContext http) =>
{
    if (!FromClientSystem(http))
        return Results.StatusCode(403);
    // The hardware and firmware versions are fixed and only four services are listed, one version
    // each; a real connector reports its own versions and lists more services, such as its card
    // terminal and signature services.
    var directory = new XElement(Ns.Directory + "ConnectorServices",
        new XElement(Ns.Product + "ProductInformation",
            new XElement(Ns.Product + "ProductIdentification",
                new XElement(Ns.Product + "ProductVersion",
                    new XElement(Ns.Product + "Local",
                        new XElement(Ns.Product + "HWVersion", "1.0.0"),
                        new XElement(Ns.Product + "FWVersion", "5.0.0")))),
            new XElement(Ns.Product + "ProductMiscellaneous", new XElement(Ns.Product + "ProductVendorName", "Stand-in"))),
        new XElement(Ns.Directory + "ServiceInformation",
            new[] { "CardService", "EventService", "CertificateService", "VSDService" }.Select(name =>
                new XElement(Ns.Directory + "Service", new XAttribute("Name", name),
                    new XElement(Ns.ServiceInformation + "Versions",
                        new XElement(Ns.ServiceInformation + "Version",
                            new XElement(Ns.ServiceInformation + "EndpointTLS",
                                new XAttribute("Location", $"https://{http.Request.Host}/ws/{name}"))))))));
    Log("service directory read");
    return Results.Text(directory.ToString(SaveOptions.DisableFormatting), "text/xml; charset=utf-8");
});

app.MapPost("/ws/{service}", async (HttpContext http, string service) =>
{
    if (!FromClientSystem(http))
        return Results.StatusCode(403);
    var operation = "?";
    try
    {
        var body = XDocument.Parse(await new StreamReader(http.Request.Body).ReadToEndAsync()).Root?.Element(Ns.Soap + "Body");
        var request = body?.Elements().FirstOrDefault() ?? throw new ConnectorFault(4000, "The message has no SOAP body");
        operation = request.Name.LocalName;
        var answer = connector.Handle(service, request);
        Log($"{service}#{operation} -> {answer.ToString(SaveOptions.DisableFormatting)}");
        return Results.Text(Soap.Envelope(answer), "text/xml; charset=utf-8");
    }
    catch (Exception e) when (e is ConnectorFault or XmlException)
    {
        var fault = e as ConnectorFault ?? new ConnectorFault(4000, e.Message);
        Log($"{service}#{operation} -> fault {fault.Code}: {fault.Message}");
        return Results.Text(Soap.Fault(fault), "text/xml; charset=utf-8", statusCode: 500);
    }
});

app.MapGet("/control/state", () => Results.Text(connector.State(), "application/json"));

// PIN, PUK and new-PIN entries, in the order the card holder types them at the terminal.
app.MapPost("/control/keypad", ([FromQuery(Name = "entry")] string[] entries) =>
{
    connector.TypeAtTerminal(entries);
    return Results.Ok(new { queued = entries.Length });
});

app.MapPost("/control/vpn", (bool online) =>
{
    connector.VpnOnline = online;
    Log($"TI VPN {(online ? "online" : "offline")}");
    return Results.Ok(new { online });
});

app.MapPost("/control/cards", async (string type, string ctId, string slot, string holder, string kvnr) =>
{
    Card card;
    try
    {
        card = connector.Insert(type, ctId, slot, holder ?? "", kvnr);
    }
    catch (ConnectorFault e)
    {
        return Results.Json(new { error = e.Message }, statusCode: 409);
    }
    return Results.Json(new { card.Handle, events = await Publish("CARD/INSERTED", CardParameters(card), null) });
});

app.MapDelete("/control/cards/{handle}", async (string handle) =>
{
    Card card;
    try
    {
        card = connector.Remove(handle);
    }
    catch (ConnectorFault e)
    {
        return Results.Json(new { error = e.Message }, statusCode: 404);
    }
    return Results.Json(new { card.Handle, events = await Publish("CARD/REMOVED", CardParameters(card), null) });
});

// An event to its subscribers, or to the given cetp:// address (e.g. BOOTUP/BOOTUP_COMPLETE, which
// the client answers by subscribing).
app.MapPost("/control/events", async (string topic, string to) => Results.Json(await Publish(topic, Array.Empty<(string, string)>(), to)));

Log($"client certificate PEM (client certificate, its key, server certificate) written to {pemPath}");
app.Run();

async Task<object> Publish(string topic, (string, string)[] parameters, string to)
{
    var targets = to != null
        ? new List<(string Id, string EventTo)> { (null, to) }
        : connector.SubscribersOf(topic).Select(s => (s.Id, s.EventTo)).ToList();
    var sent = new List<string>();
    var failed = new List<string>();
    foreach (var (id, eventTo) in targets)
    {
        try
        {
            await Cetp.SendAsync(eventTo, Cetp.Event(topic, id, parameters));
            sent.Add(eventTo);
        }
        catch (Exception e) when (e is SocketException or ArgumentException or UriFormatException)
        {
            failed.Add($"{eventTo}: {e.Message}");
        }
    }
    Log($"event {topic} sent to [{string.Join(", ", sent)}]{(failed.Count == 0 ? "" : ", failed: " + string.Join("; ", failed))}");
    return new { topic, sentTo = sent, failed };
}

static (string, string)[] CardParameters(Card card) =>
    new[] { ("CardHandle", card.Handle), ("CardType", card.Type), ("ICCSN", card.Iccsn), ("CtID", card.CtId),
        ("SlotID", card.SlotId), ("CardHolderName", card.Holder), ("KVNR", card.Kvnr ?? "") };

static X509Certificate2 MakeCertificate(string subject, bool server)
{
    using var key = RSA.Create(2048);
    var request = new CertificateRequest(subject, key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
    request.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(
        new OidCollection { new Oid(server ? "1.3.6.1.5.5.7.3.1" : "1.3.6.1.5.5.7.3.2") }, false));
    if (server)
    {
        var names = new SubjectAlternativeNameBuilder();
        names.AddIpAddress(IPAddress.Loopback);
        names.AddDnsName("localhost");
        request.CertificateExtensions.Add(names.Build());
    }
    using var certificate = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(1));
    return X509CertificateLoader.LoadPkcs12(certificate.Export(X509ContentType.Pkcs12), null);
}

static void Log(string text) => Console.WriteLine($"{DateTime.Now:HH:mm:ss.fff} {text}");
