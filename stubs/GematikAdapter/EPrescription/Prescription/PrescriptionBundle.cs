// Stand-in for the outside TI adapter library GematikAdapter (not the real library): the
// prescription document of a task the stand-in creates.
using System.Text;
using GematikAdapter.EPrescription.Workflows;

namespace GematikAdapter.EPrescription.Prescription;

internal static class PrescriptionBundle
{
    /// <summary>A document bundle naming the prescription and, when known, the patient's KVNR.</summary>
    public static byte[] Create(string prescriptionId, string kvnr)
    {
        var bundle = Fhir.Element("Bundle",
            Fhir.Identifier(Fhir.PrescriptionIdSystem, prescriptionId),
            Fhir.Value("type", "document"),
            Fhir.Value("timestamp", Fhir.Now()),
            kvnr == null ? null : Fhir.Entry(Fhir.Element("Patient", Fhir.Identifier(Fhir.KvnrSystem, kvnr))));
        return Encoding.UTF8.GetBytes(bundle.ToString());
    }
}
