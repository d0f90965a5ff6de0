/*
 * Result record pairing workstation and prescription id with receipt data and an ErrorData.
 */
namespace Milaro.Functionalities.Api.Dto.Ti.EPrescription.EPrescription;

public record CloseErxResponse(Guid WorkstationId, string PrescriptionId,string ReceiptData, ErrorData Error);
