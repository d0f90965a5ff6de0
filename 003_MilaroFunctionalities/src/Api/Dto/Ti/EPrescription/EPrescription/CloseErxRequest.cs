/*
 * Request record carrying workstation, prescription id, secret and dispense FHIR data, paired with
 * fixed TiConstants routing values.
 */
using Milaro.Functionalities.Services.Ti.TiConnector;

namespace Milaro.Functionalities.Api.Dto.Ti.EPrescription.EPrescription;

public record CloseErxRequest(Guid WorkstationId,string PrescriptionId,string Secret, string DispenseFhirData)
{
    /// <summary>
    /// Static, so shared by every instance and outside record equality and deconstruction.
    /// </summary>
    public static string Domain {get;} = TiConstants.FunctionDomain;
    public static string Function {get;} = TiConstants.CloseErx;
}
