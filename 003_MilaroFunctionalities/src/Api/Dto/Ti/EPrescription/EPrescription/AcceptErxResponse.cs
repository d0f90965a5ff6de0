/*
 * Result of an accept call, returning the prescription id and its data, or error details.
 */
#region

using Newtonsoft.Json;

#endregion

namespace Milaro.Functionalities.Api.Dto.Ti.EPrescription.EPrescription;

public record AcceptErxResponse(Guid WorkstationId, string PrescriptionId, string PrescriptionData, ErrorData Error);
