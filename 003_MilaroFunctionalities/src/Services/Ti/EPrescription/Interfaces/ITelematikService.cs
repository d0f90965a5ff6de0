/*
 * Reads the Telematik ID and sets configuration asynchronously; SetConfigurationAsync returns a
 * plain Task with no result.
 */
using Milaro.Core.Model;
using Milaro.Functionalities.Api.Dto.Ti.EPrescription.Telematik;

namespace Milaro.Functionalities.Services.Ti.EPrescription.Interfaces;

public interface ITelematikService
{
    IRouteDescription Describe(SimpleRouteDescription description);

    Task<TelematikIdResponseDto> GetTelematikIdAsync();

    Task SetConfigurationAsync(TelematikConfigurationDto requestDto);
}
