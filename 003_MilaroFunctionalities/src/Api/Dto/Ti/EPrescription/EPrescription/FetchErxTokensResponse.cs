/*
 * Result record carrying workstation, tokens data as one string, and an ErrorData.
 */
namespace Milaro.Functionalities.Api.Dto.Ti.EPrescription.EPrescription;

public record FetchErxTokensResponse(Guid WorkstationId, string TokensData, ErrorData Error);
