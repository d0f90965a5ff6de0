// Stand-in for the outside TI adapter library GematikAdapter (not the real library): small helpers
// that build the FHIR XML the stand-in answers with.
using System.Xml.Linq;

namespace GematikAdapter.EPrescription.Workflows;

internal static class Fhir
{
    public static readonly XNamespace Ns = "http://hl7.org/fhir";

    public const string PrescriptionIdSystem = "https://gematik.de/fhir/erp/NamingSystem/GEM_ERP_NS_PrescriptionId";
    public const string AccessCodeSystem = "https://gematik.de/fhir/erp/NamingSystem/GEM_ERP_NS_AccessCode";
    public const string SecretSystem = "https://gematik.de/fhir/erp/NamingSystem/GEM_ERP_NS_Secret";
    public const string KvnrSystem = "http://fhir.de/sid/gkv/kvid-10";
    public const string TelematikIdSystem = "https://gematik.de/fhir/sid/telematik-id";

    /// <summary>Null content items are left out.</summary>
    public static XElement Element(string name, params object[] content) => new(Ns + name, content);

    public static XElement Value(string name, string value) => new(Ns + name, new XAttribute("value", value));

    public static XElement Identifier(string system, string value) =>
        Element("identifier", Value("system", system), Value("value", value));

    public static XElement Entry(XElement resource) => Element("entry", Element("resource", resource));

    public static XElement Binary(string contentType, byte[] data) =>
        Element("Binary", Value("contentType", contentType), Value("data", Convert.ToBase64String(data)));

    public static string Now() => DateTimeOffset.Now.ToString("o");
}
