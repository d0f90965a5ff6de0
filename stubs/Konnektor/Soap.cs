// Stand-in for the TI connector device (not the real device): the XML namespaces of the connector's
// SOAP messages, the envelope and the SOAP fault with the gematik error in its detail.
using System.Xml.Linq;

namespace Konnektor;

public static class Ns
{
    public static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
    public static readonly XNamespace Conn = "http://ws.gematik.de/conn/ConnectorCommon/v5.0";
    public static readonly XNamespace Context = "http://ws.gematik.de/conn/ConnectorContext/v2.0";
    public static readonly XNamespace CardCommon = "http://ws.gematik.de/conn/CardServiceCommon/v2.0";
    public static readonly XNamespace Card = "http://ws.gematik.de/conn/CardService/v8.1";
    public static readonly XNamespace Terminal = "http://ws.gematik.de/conn/CardTerminalInfo/v8.0";
    public static readonly XNamespace Event = "http://ws.gematik.de/conn/EventService/v7.2";
    public static readonly XNamespace Certificate = "http://ws.gematik.de/conn/CertificateService/v6.0";
    public static readonly XNamespace Vsd = "http://ws.gematik.de/conn/vsds/VSDService/v5.2";
    public static readonly XNamespace Error = "http://ws.gematik.de/tel/error/v2.0";
    public static readonly XNamespace Directory = "http://ws.gematik.de/conn/ServiceDirectory/v3.1";
    public static readonly XNamespace Product = "http://ws.gematik.de/int/version/ProductInformation/v1.1";
    public static readonly XNamespace ServiceInformation = "http://ws.gematik.de/conn/ServiceInformation/v2.0";
}

/// <summary>A request the connector refuses; answered as a SOAP fault (HTTP 500).</summary>
public class ConnectorFault(int code, string text) : Exception(text)
{
    public int Code { get; } = code;
}

public static class Soap
{
    public static string Envelope(XElement body) =>
        new XElement(Ns.Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "s", Ns.Soap),
            new XElement(Ns.Soap + "Body", body)).ToString(SaveOptions.DisableFormatting);

    /// <summary>
    /// Severity and ErrorType are fixed here for every code, whereas a real connector sets them per
    /// error.
    /// </summary>
    public static string Fault(ConnectorFault fault) =>
        Envelope(new XElement(Ns.Soap + "Fault",
            new XElement("faultcode", "s:Server"),
            new XElement("faultstring", fault.Message),
            new XElement("detail",
                new XElement(Ns.Error + "Error",
                    new XElement(Ns.Error + "MessageID", Guid.NewGuid()),
                    new XElement(Ns.Error + "Timestamp", DateTime.UtcNow.ToString("O")),
                    new XElement(Ns.Error + "Trace",
                        new XElement(Ns.Error + "EventID", Guid.NewGuid()),
                        new XElement(Ns.Error + "Instance", "Konnektor stand-in"),
                        new XElement(Ns.Error + "CompType", "KON"),
                        new XElement(Ns.Error + "Code", fault.Code),
                        new XElement(Ns.Error + "Severity", "Error"),
                        new XElement(Ns.Error + "ErrorType", "Technical"),
                        new XElement(Ns.Error + "ErrorText", fault.Message))))));

    /// <summary>The status every answer starts with.</summary>
    public static XElement StatusOk() => new(Ns.Conn + "Status", new XElement(Ns.Conn + "Result", "OK"));

    /// <summary>The first descendant with this local name, whatever its namespace.</summary>
    public static string Value(XElement element, string localName) =>
        element.Descendants().FirstOrDefault(e => e.Name.LocalName == localName)?.Value;
}
