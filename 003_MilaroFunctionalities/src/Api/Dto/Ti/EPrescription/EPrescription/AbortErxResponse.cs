/*
 * Result of an abort call; Success is nullable, so a missing value stays distinct from false.
 */
#region

using Newtonsoft.Json;

#endregion

namespace Milaro.Functionalities.Api.Dto.Ti.EPrescription.EPrescription;

public record AbortErxResponse(Guid WorkstationId, string PrescriptionId, bool? Success, ErrorData Error);
