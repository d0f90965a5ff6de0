/*
 * Result record reporting a Success flag with workstation, prescription id and ErrorData.
 */
namespace Milaro.Functionalities.Api.Dto.Ti.EPrescription.EPrescription;

public record RejectErxResponse(Guid WorkstationId, string PrescriptionId, bool Success, ErrorData Error);
