/*
 * Runs the program's TI routes end to end: each test posts a command to the hub under the
 * tiConnector prefix and checks the direct HTTP answer, a new entry in a hub sink, or a new
 * publish command. All tests share one TiFixture, and so one program, Konnektor and hub. For that
 * reason, checks count entries before a command and look only at newer ones, and e-prescription
 * tests take fresh tasks through AcceptedTask. The Konnektor control API scripts keypad entries,
 * VPN state, inserted cards and events.
 */
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Milaro.Tests.Ti;

/// <summary>
/// The TI routes sent through the device-hub stand-in, answered through the connector stand-in and
/// the TI adapter stand-in; the TI background services.
/// </summary>
public class TiRouteTests(TiFixture ti) : IClassFixture<TiFixture>
{
    private const string Route = "tiConnector.onSuccess.";
    private const string Workstation = TiFixture.Workstation;

    /// <summary>
    /// A null argument is sent as the JSON literal null, and any other argument is serialized to a
    /// JObject; the shared Answer asserts the expected status and parses the body.
    /// </summary>
    private async Task<JToken> Answer(string name, object argument, HttpStatusCode expected = HttpStatusCode.OK) =>
        await ProgramFixture.Answer(await ti.Command(Route + name, argument == null ? "null" : JObject.FromObject(argument).ToString()), (int)expected);

    /// <summary>
    /// Published treats this list as growing, so the entries past an earlier count are the ones
    /// produced since then.
    /// </summary>
    private async Task<JArray> PublishCommands() => JArray.Parse(await ti.Hub.GetStringAsync("/api/publishcommands"));

    /// <summary>The payload the route publishes for its workstation, as the given response type.</summary>
    private async Task<JToken> Published(string name, object argument, string type)
    {
        // Counting first lets the wait ignore payloads left by earlier commands or earlier tests.
        var before = (await PublishCommands()).Count;
        var workstation = (string)JObject.FromObject(argument)["WorkstationId"];
        await ti.Command(Route + name, JObject.FromObject(argument).ToString(), "?noAnswer=true");
        JToken found = null;
        // found is assigned inside the condition so that the matching body is kept once the wait
        // succeeds. A match needs both the PayloadType and the argument's WorkstationId. If
        // nothing matches, WaitUntil throws after 30 seconds.
        await ProgramFixture.WaitUntil(async () => (found = (await PublishCommands()).Skip(before).Select(p => p["body"])
            .FirstOrDefault(b => (string)b["PayloadType"] == type && (string)b["Payload"]["WorkstationId"] == workstation)) != null);
        return found["Payload"];
    }

    /// <summary>
    /// Takes the hex digits in the value element that follows GEM_ERP_NS_Secret in
    /// PrescriptionData; without a match the result is an empty string.
    /// </summary>
    private static string Secret(JToken accepted) =>
        Regex.Match((string)accepted["PrescriptionData"], "GEM_ERP_NS_Secret\" />\\s*<value value=\"([0-9a-f]+)\"").Groups[1].Value;

    /// <summary>Fetches the tokens of the inserted eGK and accepts the last one.</summary>
    private async Task<(string Id, string AccessCode, string Secret)> AcceptedTask()
    {
        var tokens = await Published("fetchTokens", new { WorkstationId = Workstation, CardHandle = "EGK-2" }, "FetchErxTokensResponse");
        // TokensData is a JSON array held inside a string, so it is parsed a second time before
        // the last token is taken.
        var token = (string)JArray.Parse((string)tokens["TokensData"]).Last();
        var accepted = await Published("acceptErx", new { WorkstationId = Workstation, Token = token }, "AcceptErxResponse");
        Assert.Equal(JTokenType.Null, accepted["Error"].Type);
        // For a token Task/abc/$accept?ac=xyz, group 1 is abc (the task id) and group 2 is xyz
        // (the access code).
        var parts = Regex.Match(token, @"Task/(.+)/\$accept\?ac=(.+)");
        return (parts.Groups[1].Value, parts.Groups[2].Value, Secret(accepted));
    }

    /// <summary>
    /// One entry query parameter per PIN in the given order; for example, Keypad("1", "2") posts
    /// /control/keypad?entry=1&amp;entry=2.
    /// </summary>
    private Task Keypad(params string[] entries) =>
        ti.Konnektor.PostAsync("/control/keypad?" + string.Join("&", entries.Select(e => "entry=" + e)), null);

    private static string Base64(string text) => Convert.ToBase64String(Encoding.UTF8.GetBytes(text));

    [Fact]
    public async Task Connector_status_device_information_connection_test_and_empty_handlers()
    {
        // SMCB-1 is verified first because the device information further down must report its
        // PinStatus as Verified.
        Assert.True((bool)(await Answer("verifyPin", new { CardHandle = "SMCB-1", PinType = "PIN.SMC" }))["Success"]);
        var ready = await Answer("refreshStatus", null);
        Assert.Equal(("Healthy", "Ready"), ((string)ready["status"], (string)ready["description"]));
        await ti.Konnektor.PostAsync("/control/vpn?online=false", null);
        var offline = await Answer("refreshStatus", null);
        // The VPN is switched back on before the assertion, so that a failing assertion does not
        // leave the shared Konnektor offline for other tests.
        await ti.Konnektor.PostAsync("/control/vpn?online=true", null);
        Assert.Equal(("Unhealthy", "TI VPN not connected"), ((string)offline["status"], (string)offline["description"]));

        // getStatus replies through statusSink and not through the HTTP answer, so the sink is
        // counted before the command is sent.
        var sent = (await ti.Sink("statusSink")).Count;
        await ti.Command(Route + "getStatus", "null", "?noAnswer=true");
        await ProgramFixture.WaitUntil(async () => (await ti.Sink("statusSink")).Count > sent);
        Assert.Equal("Ready", (string)(await ti.Sink("statusSink")).Last["body"]["description"]);

        // Maps each device Id (terminal or Connector) to the card information of its slots.
        var devices = (await Answer("tiDevicesInformation", null))["TiDeviceInformations"]
            .ToDictionary(d => (string)d["Id"], d => d["CardSlots"].Select(s => s["CardInformation"]).ToList());
        Assert.Equal("Verified", (string)devices["CT1"].Single(c => (string)c["CardHandle"] == "SMCB-1")["PinStatus"]);
        Assert.Contains(devices["CT1"], c => (string)c["CardHandle"] == "EGK-2");
        Assert.Contains(devices["CT2"], c => (string)c["CardHandle"] == "HBA-3");
        Assert.Equal("SMCK", (string)devices["Connector"].Single()["CardType"]);

        // The connector's certificate must be among the PEM's server certificates.
        const string keyEnd = "-----END PRIVATE KEY-----";
        // foreignPem keeps the real PEM up to the end of its private key and replaces everything
        // after it with a new self-signed certificate for another subject, so the connection test
        // must fail with it.
        using var key = RSA.Create(2048);
        var other = new CertificateRequest("CN=Other connector", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1)
            .CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddDays(1));
        var foreignPem = ti.Pem[..(ti.Pem.IndexOf(keyEnd) + keyEnd.Length)] + "\n" + other.ExportCertificatePem();
        object Connection(string pem) => new
        {
            Url = $"https://127.0.0.1:{ti.KonnektorPort}/connector.sds", Certificate = Base64(pem), Password = "",
            TiTenantId = "Mandant1", ClientSystemId = "Milaro"
        };
        Assert.True((bool)(await Answer("testConnection", Connection(ti.Pem)))["Success"]);
        Assert.False((bool)(await Answer("testConnection", Connection(foreignPem)))["Success"]);

        // Registered without an answer: no reply (504), where an unknown route gets an error reply.
        var blackHoles = new[] { "onError.getStatus", "onSuccess.announceStatus", "onError.announceStatus",
            "onError.refreshStatus", "onSuccess.cardInserted", "onSuccess.cardRemoved" };
        // The commands go out in parallel, and timeoutMs=1500 limits how long the hub waits; each
        // of these registered routes must end in 504 rather than in an error reply.
        var replies = await Task.WhenAll(blackHoles.Select(key => ti.Command("tiConnector." + key, "{}", "?timeoutMs=1500")));
        Assert.All(replies, reply => Assert.Equal(HttpStatusCode.GatewayTimeout, reply.StatusCode));
    }

    [Fact]
    public async Task Pin_verify_change_and_unblock_follow_the_card_including_wrong_pins()
    {
        object Hba(string pinType) => new { CardHandle = "HBA-3", PinType = pinType };
        // Three wrong PINs are queued for the three verifyPin calls below. The unblock afterwards
        // returns Ok for this PIN, while SMCB-1, which was never failed here, returns
        // IsNotBlocked.
        await Keypad("111111", "222222", "333333");
        for (var i = 0; i < 3; i++)
            Assert.False((bool)(await Answer("verifyPin", Hba("PIN.CH")))["Success"]);

        // A PIN that is not blocked is reported with -1 remaining tries.
        var notBlocked = await Answer("unblockCardPin", new { CardHandle = "SMCB-1", PinType = "PIN.SMC" });
        Assert.Equal(("IsNotBlocked", -1), ((string)notBlocked["UnblockPinResult"], (int)notBlocked["LeftTries"]));
        var unblocked = await Answer("unblockCardPin", Hba("PIN.CH"));
        Assert.Equal(("Ok", 9), ((string)unblocked["UnblockPinResult"], (int)unblocked["LeftTries"]));
        Assert.True((bool)(await Answer("verifyPin", Hba("PIN.CH")))["Success"]);

        // 999999 is taken as the old PIN of the PIN.CH change, which is rejected with 2 tries
        // left.
        await Keypad("999999");
        var wrongOldPin = await Answer("changeCardPin", Hba("PIN.CH"));
        Assert.Equal(("Rejected", 2), ((string)wrongOldPin["ChangePinPinResult"], (int)wrongOldPin["LeftTries"]));
        Assert.Equal("Ok", (string)(await Answer("changeCardPin", Hba("PIN.QES")))["ChangePinPinResult"]);

        // An unknown card handle gives status 500, with the reason in Description.
        var unknown = await Answer("changeCardPin", new { CardHandle = "NOPE", PinType = "PIN.CH" }, HttpStatusCode.InternalServerError);
        Assert.Contains("Unknown card handle", (string)unknown["Description"]);
    }

    [Fact]
    public async Task ReadVsd_sends_the_insurance_data_of_the_egk_to_the_back_end()
    {
        // readVSD replies through vsdSink, so the sink is counted first and only a newer entry is
        // awaited.
        var before = (await ti.Sink("vsdSink")).Count;
        await ti.Command(Route + "readVSD", "null", "?noAnswer=true");
        await ProgramFixture.WaitUntil(async () => (await ti.Sink("vsdSink")).Count > before);
        var vsd = (await ti.Sink("vsdSink")).Last["body"];
        Assert.Contains("<Versicherten_ID>X110411675</Versicherten_ID>", (string)vsd["persoenlicheVersichertendaten"]);
        Assert.Contains("<E>2</E>", (string)vsd["pruefungsnachweis"]);
    }

    [Fact]
    public async Task Workstation_mapping_lists_the_terminals_of_the_connector_workplace()
    {
        // Only the connector workplace name changes: Arbeitsplatz2 yields exactly CT2, and
        // Arbeitsplatz9 yields no terminals.
        object Mapping(string workplace) => new { TenantId = "t1", WorkstationId = "ws1", TiWorkstationId = "tw1", TiWorkstationNameConnector = workplace };
        var mapped = await Answer("testWorkstationMapping", Mapping("Arbeitsplatz2"));
        Assert.True((bool)mapped["Status"]);
        Assert.Equal(new[] { "CT2" }, mapped["CardTerminals"].Select(t => (string)t["IdConnector"]));
        var unknown = await Answer("testWorkstationMapping", Mapping("Arbeitsplatz9"));
        Assert.False((bool)unknown["Status"]);
        Assert.Empty(unknown["CardTerminals"]);
        // Each mapping test also reports to workstationSink, so the last two entries are from the
        // two calls above, true and then false.
        Assert.Equal(new[] { true, false }, (await ti.Sink("workstationSink")).TakeLast(2).Select(e => (bool)e["body"]["status"]));
    }

    [Fact]
    public async Task EPrescription_tasks_are_fetched_accepted_rejected_aborted_and_closed()
    {
        var (id, accessCode, secret) = await AcceptedTask();
        // A wrong secret is refused with GEM-403, and the task stays accepted, so the correct
        // secret rejects it afterwards.
        var wrong = await Published("rejectErx", new { WorkstationId = Workstation, PrescriptionId = id, Secret = "wrong" }, "RejectErxResponse");
        Assert.Equal((false, "GEM-403"), ((bool)wrong["Success"], (string)wrong["Error"]["ErrorCode"]));
        Assert.True((bool)(await Published("rejectErx", new { WorkstationId = Workstation, PrescriptionId = id, Secret = secret }, "RejectErxResponse"))["Success"]);

        // After the rejection, the same token accepts the task again and yields a new secret; the
        // abort has to use that new secret.
        var again = await Published("acceptErx", new { WorkstationId = Workstation, Token = $"Task/{id}/$accept?ac={accessCode}" }, "AcceptErxResponse");
        Assert.NotEqual(secret, Secret(again));
        Assert.True((bool)(await Published("abortErx", new { WorkstationId = Workstation, PrescriptionId = id, Secret = Secret(again) }, "AbortErxResponse"))["Success"]);

        // A second accepted task has a different id, which is then closed, and its receipt names
        // that id.
        var (id2, _, secret2) = await AcceptedTask();
        Assert.NotEqual(id, id2);
        var closed = await Published("closeErx", new { WorkstationId = Workstation, PrescriptionId = id2, Secret = secret2, DispenseFhirData = "<MedicationDispense/>" }, "CloseErxResponse");
        Assert.Contains(id2, (string)closed["ReceiptData"]);

        // A workstation the configuration does not name is ignored: nothing is published for it.
        var stranger = Guid.NewGuid().ToString();
        // The fetchTokens payload for the configured workstation, sent after this command, marks
        // the point by which a payload for the unknown workstation would have appeared.
        await ti.Command(Route + "acceptErx", JObject.FromObject(new { WorkstationId = stranger, Token = "Task/1/$accept?ac=1" }).ToString(), "?noAnswer=true");
        await Published("fetchTokens", new { WorkstationId = Workstation, CardHandle = "EGK-2" }, "FetchErxTokensResponse");
        Assert.DoesNotContain(await PublishCommands(), p => (string)p["body"]["Payload"]["WorkstationId"] == stranger);
    }

    [Fact]
    public async Task Billing_receipt_charge_items_and_qes_signature()
    {
        var (id, accessCode, secret) = await AcceptedTask();
        await Published("closeErx", new { WorkstationId = Workstation, PrescriptionId = id, Secret = secret, DispenseFhirData = "<MedicationDispense/>" }, "CloseErxResponse");
        // The receipt of a closed task is fetched with TaskId and Secret, and a wrong secret gives
        // status 500.
        Assert.Contains(id, (string)(await Answer("receipt", new { TaskId = id, Secret = secret }))["FhirXml"]);
        var refused = await Answer("receipt", new { TaskId = id, Secret = "wrong" }, HttpStatusCode.InternalServerError);
        Assert.Contains("Wrong secret", (string)refused["Description"]);

        // The item is added with task id and secret, then edited and read with prescription id and
        // access code; the item read back holds the edited XML in Base64.
        await Answer("chargeItemAdd", new { TaskId = id, Secret = secret, ChargeItem = "<ChargeItem>1</ChargeItem>" });
        await Answer("chargeItemEdit", new { PrescriptionId = id, AccessCode = accessCode, ChargeItem = "<ChargeItem>2</ChargeItem>" });
        var item = (string)(await Answer("chargeItemGet", new { PrescriptionId = id, AccessCode = accessCode }))["FhirXml"];
        Assert.Contains(Base64("<ChargeItem>2</ChargeItem>"), item);

        // The second payload is empty so that the answer shows a per-payload error next to a
        // signed document.
        var signed = await Answer("signQes", new
        {
            WorkplaceId = "Arbeitsplatz1",
            Payloads = new[]
            {
                new { Id = "1", RequestId = "r1", ShortText = "Rechnung", EncodedDocument = new byte[] { 1, 2, 3 } },
                new { Id = "2", RequestId = "r2", ShortText = "leer", EncodedDocument = Array.Empty<byte>() }
            }
        });
        // The answer holds one entry, and its Payloads keep the order of the request, so index 1
        // is the empty document.
        var payloads = signed.Single()["Payloads"];
        var cms = new SignedCms();
        cms.Decode(Convert.FromBase64String((string)payloads[0]["EncodedDocument"]));
        // Passing true checks the signature only and does not validate the certificate chain.
        cms.CheckSignature(true);
        Assert.Equal(new byte[] { 1, 2, 3 }, cms.ContentInfo.Content);
        Assert.Equal(("r2", "The document is empty"), ((string)payloads[1]["RequestId"], (string)payloads[1]["Error"]));
    }

    [Fact]
    public async Task Communication_messages_are_sent_read_filtered_and_deleted()
    {
        // The GUID makes the text unique, so the filters below find only this message among those
        // left by other runs on the shared hub.
        var text = "Rezept abholbereit " + Guid.NewGuid();
        var sent = (string)(await Answer("sendMessage", new { FhirXml = $"<Communication xmlns=\"http://hl7.org/fhir\"><payload><contentString value=\"{text}\"/></payload></Communication>" }))["FhirXml"];
        var id = XDocument.Parse(sent).Root!.Element(XName.Get("id", "http://hl7.org/fhir"))!.Attribute("value")!.Value;
        bool Mine(JToken message) => ((string)message["FhirXml"]).Contains(text);

        // The first unread query returns the message and the second does not, so reading it marks
        // it as read.
        Assert.Contains(await Answer("getUnreadMessages", null), Mine);
        Assert.DoesNotContain(await Answer("getUnreadMessages", null), Mine);
        // The filter is in upper case, and still exactly one message matches, so the filter
        // ignores case.
        Assert.Single(await Answer("getMessages", new { Filter = text.ToUpperInvariant() }));
        var today = DateTime.UtcNow;
        // A window from yesterday to tomorrow (UTC) covers the message; a window in 2001 must be
        // empty.
        Assert.Contains(await Answer("getMessagesForDate", new { FromDate = today.AddDays(-1).ToString("yyyy-MM-dd"), ToDate = today.AddDays(1).ToString("yyyy-MM-dd") }), Mine);
        Assert.Empty(await Answer("getMessagesForDate", new { FromDate = "2001-01-01", ToDate = "2001-01-31" }));

        // Deleting returns true once and false for the same id again.
        Assert.True((bool)(await Answer("deleteMessage", new { Id = id }))["Result"]);
        Assert.False((bool)(await Answer("deleteMessage", new { Id = id }))["Result"]);
        Assert.Empty(await Answer("getMessages", new { Filter = text }));
    }

    [Fact]
    public async Task Crypto_signs_without_qes_and_decrypts_what_is_encrypted_for_the_card()
    {
        var signed = await Answer("signNonQes", new
        {
            WorkplaceId = "Arbeitsplatz1",
            Payloads = new[] { new { Id = "1", RequestId = "r1", ShortText = "Brief", EncodedDocument = Encoding.UTF8.GetBytes("Dokument") } }
        });
        var cms = new SignedCms();
        cms.Decode(Convert.FromBase64String((string)signed.Single()["Payloads"][0]["EncodedDocument"]));
        cms.CheckSignature(true);
        Assert.Equal("Dokument", Encoding.UTF8.GetString(cms.ContentInfo.Content));

        var envelope = new EnvelopedCms(new ContentInfo(Encoding.UTF8.GetBytes("Geheime Nachricht")));
        // cms.Certificates[0] is the certificate embedded in the non-QES signature, so the
        // envelope is encrypted for the card that signed, and decryptMessage must return the
        // plaintext.
        envelope.Encrypt(new CmsRecipient(cms.Certificates[0]));
        Assert.Equal("Geheime Nachricht", (string)(await Answer("decryptMessage", new { Data = Convert.ToBase64String(envelope.Encode()) }))["Data"]);
        // AAAA is not a CMS envelope, so the route answers with 500.
        await Answer("decryptMessage", new { Data = "AAAA" }, HttpStatusCode.InternalServerError);
    }

    [Fact]
    public async Task Telematik_id_comes_from_the_configured_certificate_and_the_configuration_names_the_workstations()
    {
        using var client = X509Certificate2.CreateFromPem(ti.Pem);
        // The Telematik id must equal the simple name of the certificate parsed from the
        // configured PEM.
        Assert.Equal(client.GetNameInfo(X509NameType.SimpleName, false), (string)(await Answer("getTelematikId", null))["Id"]);

        var added = Guid.NewGuid().ToString();
        // The configuration now names a second workstation.
        await ti.SetConfiguration(Workstation, added);
        await ProgramFixture.WaitUntil(async () =>
        {
            // The command is sent again on each poll because the new configuration takes effect
            // asynchronously; the 500 ms delay gives the payload time to be published before the
            // check.
            await ti.Command(Route + "fetchTokens", JObject.FromObject(new { WorkstationId = added, CardHandle = "EGK-2" }).ToString(), "?noAnswer=true");
            await Task.Delay(500);
            return (await PublishCommands()).Any(p => (string)p["body"]["Payload"]["WorkstationId"] == added);
        });
    }

    [Fact]
    public async Task Event_listener_subscribes_on_bootup_and_forwards_connector_events()
    {
        // The program's CETP listener on the fixture's EventPort, used as the Konnektor's event
        // target.
        var listener = $"cetp://127.0.0.1:{ti.EventPort}";
        // Has the Konnektor send a BOOTUP/BOOTUP_COMPLETE event to the listener; sentTo in the
        // reply lists where it was delivered.
        async Task<JObject> Bootup() => JObject.Parse(await (await ti.Konnektor.PostAsync($"/control/events?topic=BOOTUP/BOOTUP_COMPLETE&to={listener}", null)).Content.ReadAsStringAsync());
        IEnumerable<JToken> CardSubscriptions(JObject state) => state["Subscriptions"].Where(s => (string)s["Topic"] == "CARD" && (string)s["EventTo"] == listener);

        // The first wait lasts until the listener receives the event; the second lasts until the
        // Konnektor holds a CARD subscription for this listener.
        await ProgramFixture.WaitUntil(async () => (await Bootup())["sentTo"].Any());
        await ProgramFixture.WaitUntil(async () => CardSubscriptions(await ti.KonnektorState()).Any());

        // Inserting a card through the control API must forward a CARD/INSERTED event with the new
        // handle to eventSink.
        var inserted = JObject.Parse(await (await ti.Konnektor.PostAsync("/control/cards?type=EGK&ctId=CT1&slot=4&holder=Max%20Muster&kvnr=A123456780", null)).Content.ReadAsStringAsync());
        await ProgramFixture.WaitUntil(async () => (await ti.Sink("eventSink"))
            .Any(e => ((string)e["body"]).Contains("CARD/INSERTED") && ((string)e["body"]).Contains((string)inserted["handle"])));

        // A second BOOTUP finds the card subscription and leaves it single.
        Assert.NotEmpty((await Bootup())["sentTo"]);
        // The code waits for two BOOTUP events in eventSink and then one more second for any
        // resubscription, before checking that only one CARD subscription exists.
        await ProgramFixture.WaitUntil(async () => (await ti.Sink("eventSink")).Count(e => ((string)e["body"]).Contains("BOOTUP")) >= 2);
        await Task.Delay(1000);
        Assert.Single(CardSubscriptions(await ti.KonnektorState()));

        // An event whose header and payload arrive in two segments is still read whole.
        var payload = Encoding.UTF8.GetBytes("<Event xmlns=\"http://ws.gematik.de/conn/EventService/v7.2\"><Topic>CT/CONNECTED</Topic><Type>Operation</Type></Event>");
        using (var connector = new System.Net.Sockets.TcpClient())
        {
            await connector.ConnectAsync("127.0.0.1", ti.EventPort);
            // 8-byte header: the ASCII bytes CETP followed by the payload length as a big-endian
            // Int32 in bytes 4 to 7.
            var header = new byte[8];
            Encoding.ASCII.GetBytes("CETP").CopyTo(header, 0);
            System.Buffers.Binary.BinaryPrimitives.WriteInt32BigEndian(header.AsSpan(4), payload.Length);
            await connector.GetStream().WriteAsync(header);
            // The pause separates the header and the payload into two writes, so the listener has
            // to join them into one event.
            await Task.Delay(300);
            await connector.GetStream().WriteAsync(payload);
        }
        await ProgramFixture.WaitUntil(async () => (await ti.Sink("eventSink")).Any(e => ((string)e["body"]).Contains("CT/CONNECTED")));
    }
}
