// Stand-in for the TI connector device (not the real device): its state - information model
// (mandant, client system, workplaces), card terminals, inserted cards with their PINs, event
// subscriptions, the TI VPN - and the answers to the SOAP operations, computed from that state.
// PINs are typed at the card terminal, not sent in SOAP: entries queued with TypeAtTerminal are
// used first, otherwise the card holder types the right one.
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Xml.Linq;

namespace Konnektor;

public class Pin
{
    public string Value = "123456";
    public string Puk = "12345678";
    public string Status = "VERIFIABLE";
    public int LeftTries = Connector.MaxTries;
    public int PukLeftTries = Connector.MaxPukUses;
}

public class Card
{
    public string Handle, Type, Iccsn, CtId, SlotId, Holder, Kvnr;
    public DateTime? CertificateExpiration;
    public Dictionary<string, Pin> Pins = new();
}

public class CardTerminal
{
    public string CtId, Name;
    public int Slots;
    public bool Connected = true;
    public string[] Workplaces;
}

public class Subscription
{
    public string Id, EventTo, Topic;
    public DateTime TerminationTime;
}

public class Connector
{
    public const string MandantId = "Mandant1";
    public const string ClientSystemId = "Milaro";
    public const int MaxTries = 3;
    public const int MaxPukUses = 10;

    private static readonly XNamespace VsdData = "http://ws.gematik.de/fa/vsdm/vsd/v5.2";
    private static readonly XNamespace ProofData = "http://ws.gematik.de/fa/vsdm/pnw/v1.0";

    private static readonly Dictionary<string, string> ServiceOf = new()
    {
        ["VerifyPin"] = "CardService", ["ChangePin"] = "CardService", ["UnblockPin"] = "CardService",
        ["GetPinStatus"] = "CardService", ["GetCards"] = "EventService", ["GetCardTerminals"] = "EventService",
        ["Subscribe"] = "EventService", ["RenewSubscriptions"] = "EventService", ["GetSubscription"] = "EventService",
        ["Unsubscribe"] = "EventService", ["GetResourceInformation"] = "EventService",
        ["CheckCertificateExpiration"] = "CertificateService", ["ReadVSD"] = "VSDService"
    };

    private readonly object _lock = new();
    private readonly Queue<string> _keypad = new();
    private readonly byte[] _proofKey = RandomNumberGenerator.GetBytes(32);
    private int _cardCount;

    public bool VpnOnline = true;
    public readonly DateTime ConnectorCertificateExpiration = DateTime.Today.AddYears(4);

    public readonly List<CardTerminal> Terminals = new()
    {
        new() { CtId = "CT1", Name = "Terminal Empfang", Slots = 4, Workplaces = new[] { "Arbeitsplatz1" } },
        new() { CtId = "CT2", Name = "Terminal Labor", Slots = 2, Workplaces = new[] { "Arbeitsplatz1", "Arbeitsplatz2" } }
    };

    public readonly List<Card> Cards = new();
    public readonly List<Subscription> Subscriptions = new();

    public Connector()
    {
        Insert("SMC-B", "CT1", "1", "Apotheke am Markt", null);
        Insert("EGK", "CT1", "2", "Erika Mustermann", "X110411675");
        Insert("HBA", "CT2", "1", "Dr. Max Muster", null).Pins["PIN.QES"].Status = "TRANSPORT_PIN";
    }

    public string State()
    {
        lock (_lock)
            return JsonSerializer.Serialize(new { VpnOnline, Terminals, Cards, Subscriptions, Keypad = _keypad.ToArray() },
                new JsonSerializerOptions { IncludeFields = true, WriteIndented = true });
    }

    public void TypeAtTerminal(IEnumerable<string> entries)
    {
        lock (_lock)
            foreach (var entry in entries)
                _keypad.Enqueue(entry);
    }

    /// <summary>Puts a card into a free slot; its PINs follow its type.</summary>
    public Card Insert(string type, string ctId, string slotId, string holder, string kvnr)
    {
        lock (_lock)
        {
            var terminal = Terminals.FirstOrDefault(t => t.CtId == ctId) ?? throw new ConnectorFault(4008, $"Unknown card terminal {ctId}");
            if (!int.TryParse(slotId, out var slot) || slot < 1 || slot > terminal.Slots || Cards.Any(c => c.CtId == ctId && c.SlotId == slotId))
                throw new ConnectorFault(4009, $"Slot {slotId} of {ctId} does not exist or holds a card");
            var number = ++_cardCount;
            var card = new Card
            {
                Handle = $"{type.Replace("-", "")}-{number}",
                Type = type,
                Iccsn = $"8027688311{number:D10}",
                CtId = ctId,
                SlotId = slotId,
                Holder = holder,
                Kvnr = type == "EGK" ? kvnr : null,
                CertificateExpiration = type == "EGK" ? null : DateTime.Today.AddYears(2).AddDays(number)
            };
            foreach (var pinType in type switch { "SMC-B" => new[] { "PIN.SMC" }, "HBA" => new[] { "PIN.CH", "PIN.QES" }, _ => new[] { "PIN.CH" } })
                card.Pins[pinType] = new Pin();
            Cards.Add(card);
            return card;
        }
    }

    public Card Remove(string handle)
    {
        lock (_lock)
        {
            var card = FindCard(handle);
            Cards.Remove(card);
            return card;
        }
    }

    /// <summary>Subscriptions whose topic is the event's topic or a parent of it.</summary>
    public List<Subscription> SubscribersOf(string topic)
    {
        lock (_lock)
            return Subscriptions.Where(s => topic == s.Topic || topic.StartsWith(s.Topic + "/")).ToList();
    }

    public XElement Handle(string service, XElement request)
    {
        var operation = request.Name.LocalName;
        if (!ServiceOf.TryGetValue(operation, out var owner) || owner != service)
            throw new ConnectorFault(4000, $"{service} has no operation {operation}");
        lock (_lock)
        {
            var context = request.Element(Ns.Context + "Context") ?? throw new ConnectorFault(4000, "The request has no Context");
            CheckContext(context);
            return operation switch
            {
                "GetPinStatus" => GetPinStatus(request),
                "VerifyPin" => VerifyPin(request),
                "ChangePin" => ChangePin(request),
                "UnblockPin" => UnblockPin(request),
                "GetCards" => GetCards(request),
                "GetCardTerminals" => GetCardTerminals(Soap.Value(context, "WorkplaceId")),
                "Subscribe" => Subscribe(request),
                "RenewSubscriptions" => RenewSubscriptions(request),
                "GetSubscription" => GetSubscription(),
                "Unsubscribe" => Unsubscribe(request),
                "GetResourceInformation" => GetResourceInformation(),
                "CheckCertificateExpiration" => CheckCertificateExpiration(),
                _ => ReadVsd(request)
            };
        }
    }

    private void CheckContext(XElement context)
    {
        if (Soap.Value(context, "MandantId") != MandantId)
            throw new ConnectorFault(4004, $"Unknown MandantId '{Soap.Value(context, "MandantId")}'");
        if (Soap.Value(context, "ClientSystemId") != ClientSystemId)
            throw new ConnectorFault(4005, $"Unknown ClientSystemId '{Soap.Value(context, "ClientSystemId")}'");
        var workplace = Soap.Value(context, "WorkplaceId");
        if (!Terminals.Any(t => t.Workplaces.Contains(workplace)))
            throw new ConnectorFault(4006, $"Unknown WorkplaceId '{workplace}'");
    }

    private Card FindCard(string handle) =>
        Cards.FirstOrDefault(c => c.Handle == handle) ?? throw new ConnectorFault(4101, $"Unknown card handle '{handle}'");

    private (Card, Pin) FindPin(XElement request)
    {
        var card = FindCard(Soap.Value(request, "CardHandle"));
        var pinType = Soap.Value(request, "PinTyp");
        return card.Pins.TryGetValue(pinType ?? "", out var pin)
            ? (card, pin)
            : throw new ConnectorFault(4072, $"Card {card.Handle} has no PIN '{pinType}'");
    }

    private string Keypad(string holderTypes) => _keypad.Count > 0 ? _keypad.Dequeue() : holderTypes;

    private XElement GetPinStatus(XElement request)
    {
        var (_, pin) = FindPin(request);
        return new XElement(Ns.Card + "GetPinStatusResponse", Soap.StatusOk(),
            new XElement(Ns.Card + "PinStatus", pin.Status),
            new XElement(Ns.Card + "LeftTries", pin.LeftTries));
    }

    private XElement VerifyPin(XElement request)
    {
        var (_, pin) = FindPin(request);
        string result;
        if (pin.Status == "BLOCKED")
            result = "WASBLOCKED";
        else if (pin.Status is "TRANSPORT_PIN" or "EMPTY_PIN")
            result = "TRANSPORT_PIN";
        else
        {
            result = CheckEntry(pin);
            if (result == "OK")
                pin.Status = "VERIFIED";
        }
        return PinResponse("VerifyPinResponse", result, pin.LeftTries);
    }

    /// <summary>The old PIN, then the new one, are typed at the terminal.</summary>
    private XElement ChangePin(XElement request)
    {
        var (_, pin) = FindPin(request);
        var result = pin.Status == "BLOCKED" ? "WASBLOCKED" : CheckEntry(pin);
        if (result == "OK")
        {
            pin.Value = Keypad(pin.Value);
            if (pin.Status is "TRANSPORT_PIN" or "EMPTY_PIN")
                pin.Status = "VERIFIABLE";
        }
        return PinResponse("ChangePinResponse", result, pin.LeftTries);
    }

    /// <summary>The PUK, then (SetNewPin) the new PIN, are typed at the terminal; LeftTries counts the PUK's uses left.</summary>
    private XElement UnblockPin(XElement request)
    {
        var (_, pin) = FindPin(request);
        string result;
        if (pin.PukLeftTries == 0)
            result = "ERROR";
        else if (Keypad(pin.Puk) != pin.Puk)
        {
            pin.PukLeftTries--;
            result = "REJECTED";
        }
        else
        {
            pin.PukLeftTries--;
            if (Soap.Value(request, "SetNewPin") == "true")
                pin.Value = Keypad(pin.Value);
            pin.Status = "VERIFIABLE";
            pin.LeftTries = MaxTries;
            result = "OK";
        }
        return PinResponse("UnblockPinResponse", result, pin.PukLeftTries);
    }

    private string CheckEntry(Pin pin)
    {
        if (Keypad(pin.Value) == pin.Value)
        {
            pin.LeftTries = MaxTries;
            return "OK";
        }
        if (--pin.LeftTries > 0)
            return "REJECTED";
        pin.Status = "BLOCKED";
        return "NOWBLOCKED";
    }

    private static XElement PinResponse(string name, string result, int leftTries) =>
        new(Ns.Card + name, Soap.StatusOk(),
            new XElement(Ns.CardCommon + "PinResult", result),
            new XElement(Ns.CardCommon + "LeftTries", leftTries));

    private XElement GetCards(XElement request)
    {
        var type = request.Element(Ns.CardCommon + "CardType")?.Value;
        return new XElement(Ns.Event + "GetCardsResponse", Soap.StatusOk(),
            new XElement(Ns.Card + "Cards", Cards.Where(c => type == null || c.Type == type).Select(c =>
                new XElement(Ns.Card + "Card",
                    new XElement(Ns.Conn + "CardHandle", c.Handle),
                    new XElement(Ns.CardCommon + "CardType", c.Type),
                    new XElement(Ns.CardCommon + "Iccsn", c.Iccsn),
                    new XElement(Ns.Terminal + "CtId", c.CtId),
                    new XElement(Ns.CardCommon + "SlotId", c.SlotId),
                    new XElement(Ns.CardCommon + "CardHolderName", c.Holder),
                    c.Kvnr == null ? null : new XElement(Ns.CardCommon + "Kvnr", c.Kvnr),
                    c.CertificateExpiration == null ? null
                        : new XElement(Ns.CardCommon + "CertificateExpirationDate", c.CertificateExpiration.Value.ToString("yyyy-MM-dd"))))));
    }

    /// <summary>The terminals the workplace may use.</summary>
    private XElement GetCardTerminals(string workplace) =>
        new(Ns.Event + "GetCardTerminalsResponse", Soap.StatusOk(),
            new XElement(Ns.Terminal + "CardTerminals", Terminals.Where(t => t.Workplaces.Contains(workplace)).Select(t =>
                new XElement(Ns.Terminal + "CardTerminal",
                    new XElement(Ns.Terminal + "CtId", t.CtId),
                    new XElement(Ns.Terminal + "Name", t.Name),
                    new XElement(Ns.Terminal + "Slots", t.Slots),
                    new XElement(Ns.Terminal + "Connected", t.Connected ? "true" : "false")))));

    private XElement Subscribe(XElement request)
    {
        var eventTo = Soap.Value(request, "EventTo");
        if (eventTo == null || !eventTo.StartsWith("cetp://"))
            throw new ConnectorFault(4230, $"EventTo '{eventTo}' is not a cetp:// address");
        var subscription = new Subscription
        {
            Id = Guid.NewGuid().ToString(),
            EventTo = eventTo,
            Topic = Soap.Value(request, "Topic"),
            TerminationTime = DateTime.UtcNow.AddHours(24)
        };
        Subscriptions.Add(subscription);
        return new XElement(Ns.Event + "SubscribeResponse", Soap.StatusOk(),
            new XElement(Ns.Event + "SubscriptionID", subscription.Id),
            new XElement(Ns.Event + "TerminationTime", subscription.TerminationTime.ToString("O")));
    }

    private XElement RenewSubscriptions(XElement request)
    {
        foreach (var id in request.Elements(Ns.Event + "SubscriptionID").Select(e => e.Value))
            FindSubscription(id).TerminationTime = DateTime.UtcNow.AddHours(24);
        return new XElement(Ns.Event + "RenewSubscriptionsResponse", Soap.StatusOk());
    }

    private XElement GetSubscription()
    {
        Subscriptions.RemoveAll(s => s.TerminationTime < DateTime.UtcNow);
        return new XElement(Ns.Event + "GetSubscriptionResponse", Soap.StatusOk(),
            new XElement(Ns.Event + "Subscriptions", Subscriptions.Select(s =>
                new XElement(Ns.Event + "Subscription",
                    new XElement(Ns.Event + "SubscriptionID", s.Id),
                    new XElement(Ns.Event + "TerminationTime", s.TerminationTime.ToString("O")),
                    new XElement(Ns.Event + "EventTo", s.EventTo),
                    new XElement(Ns.Event + "Topic", s.Topic)))));
    }

    /// <summary>By SubscriptionID, or every subscription of an EventTo address.</summary>
    private XElement Unsubscribe(XElement request)
    {
        var id = request.Element(Ns.Event + "SubscriptionID")?.Value;
        var eventTo = request.Element(Ns.Event + "EventTo")?.Value;
        if (id != null)
            Subscriptions.Remove(FindSubscription(id));
        else if (Subscriptions.RemoveAll(s => s.EventTo == eventTo) == 0)
            throw new ConnectorFault(4204, $"No subscription for EventTo '{eventTo}'");
        return new XElement(Ns.Event + "UnsubscribeResponse", Soap.StatusOk());
    }

    private Subscription FindSubscription(string id) =>
        Subscriptions.FirstOrDefault(s => s.Id == id) ?? throw new ConnectorFault(4204, $"Unknown SubscriptionID '{id}'");

    /// <summary>Every error condition the stand-in knows, each with whether it holds now.</summary>
    private XElement GetResourceInformation() =>
        new(Ns.Event + "GetResourceInformationResponse", Soap.StatusOk(),
            new XElement(Ns.Conn + "Connector",
                new XElement(Ns.Conn + "VPNTIStatus",
                    new XElement(Ns.Conn + "ConnectionStatus", VpnOnline ? "Online" : "Offline"),
                    new XElement(Ns.Conn + "Timestamp", DateTime.UtcNow.ToString("O"))),
                new XElement(Ns.Conn + "OperatingState",
                    ErrorState("EC_No_VPN_TI_Connection", "Fatal", !VpnOnline),
                    ErrorState("EC_CardTerminal_Not_Available", "Error", Terminals.Any(t => !t.Connected)))));

    private static XElement ErrorState(string condition, string severity, bool value) =>
        new(Ns.Conn + "ErrorState",
            new XElement(Ns.Conn + "ErrorCondition", condition),
            new XElement(Ns.Conn + "Severity", severity),
            new XElement(Ns.Conn + "Type", "Operation"),
            new XElement(Ns.Conn + "Value", value ? "true" : "false"));

    /// <summary>The connector's own card (empty CtID and CardHandle), then every card with certificates.</summary>
    private XElement CheckCertificateExpiration() =>
        new(Ns.Certificate + "CheckCertificateExpirationResponse", Soap.StatusOk(),
            Expiration("", "", "80276883110000000000", "Konnektor stand-in", ConnectorCertificateExpiration),
            Cards.Where(c => c.CertificateExpiration != null)
                .Select(c => Expiration(c.CtId, c.Handle, c.Iccsn, c.Holder, c.CertificateExpiration.Value)));

    private static XElement Expiration(string ctId, string handle, string iccsn, string commonName, DateTime validity) =>
        new(Ns.Certificate + "CertificateExpiration",
            new XElement(Ns.Terminal + "CtID", ctId),
            new XElement(Ns.Conn + "CardHandle", handle),
            new XElement(Ns.CardCommon + "ICCSN", iccsn),
            new XElement(Ns.Certificate + "subject_commonName", commonName),
            new XElement(Ns.Certificate + "serialNumber", iccsn[^6..]),
            new XElement(Ns.Certificate + "validity", validity.ToString("yyyy-MM-dd")));

    /// <summary>
    /// The eGK's insurance data, gzip-compressed. With an online check the proof of it (Pruefungsnachweis)
    /// comes too: result 2 (no update needed) with a check value while the TI VPN is online, 3 (check not
    /// possible) while it is offline.
    /// </summary>
    private XElement ReadVsd(XElement request)
    {
        var egk = FindCard(Soap.Value(request, "EhcHandle"));
        var hpc = FindCard(Soap.Value(request, "HpcHandle"));
        if (egk.Type != "EGK")
            throw new ConnectorFault(4057, $"Card {egk.Handle} is no eGK");
        if (hpc.Type is not ("SMC-B" or "HBA"))
            throw new ConnectorFault(4058, $"Card {hpc.Handle} is no SMC-B or HBA");

        var space = egk.Holder.LastIndexOf(' ');
        var personal = new XElement(VsdData + "UC_PersoenlicheVersichertendatenXML",
            new XElement(VsdData + "Versicherter",
                new XElement(VsdData + "Versicherten_ID", egk.Kvnr),
                new XElement(VsdData + "Person",
                    new XElement(VsdData + "Vorname", space < 0 ? "" : egk.Holder[..space]),
                    new XElement(VsdData + "Nachname", egk.Holder[(space + 1)..]))));
        var general = new XElement(VsdData + "UC_AllgemeineVersicherungsdatenXML",
            new XElement(VsdData + "Versicherter",
                new XElement(VsdData + "Versicherungsschutz",
                    new XElement(VsdData + "Kostentraeger",
                        new XElement(VsdData + "Kostentraegerkennung", "109999999"),
                        new XElement(VsdData + "Name", "Stand-in Krankenkasse")))));
        var protectedData = new XElement(VsdData + "UC_GeschuetzteVersichertendatenXML",
            new XElement(VsdData + "Zuzahlungsstatus", new XElement(VsdData + "Status", "0")));

        XElement proof = null;
        if (Soap.Value(request, "PerformOnlineCheck") == "true")
        {
            var timestamp = DateTime.UtcNow.ToString("yyyyMMddHHmmss");
            proof = new XElement(ProofData + "PN",
                new XElement(ProofData + "TS", timestamp),
                new XElement(ProofData + "E", VpnOnline ? "2" : "3"),
                VpnOnline
                    ? new XElement(ProofData + "PZ", Convert.ToBase64String(HMACSHA256.HashData(_proofKey, Encoding.UTF8.GetBytes(egk.Kvnr + timestamp))))
                    : null);
        }

        return new XElement(Ns.Vsd + "ReadVSDResponse",
            new XElement(Ns.Vsd + "PersoenlicheVersichertendaten", Gzip(personal)),
            new XElement(Ns.Vsd + "AllgemeineVersicherungsdaten", Gzip(general)),
            new XElement(Ns.Vsd + "GeschuetzteVersichertendaten", Gzip(protectedData)),
            proof == null ? null : new XElement(Ns.Vsd + "Pruefungsnachweis", Gzip(proof)));
    }

    private static string Gzip(XElement document)
    {
        using var stream = new MemoryStream();
        using (var gzip = new GZipStream(stream, CompressionMode.Compress))
            gzip.Write(Encoding.UTF8.GetBytes(document.ToString(SaveOptions.DisableFormatting)));
        return Convert.ToBase64String(stream.ToArray());
    }
}
