/*
 * Builds a telematik configuration request from its DTO and a file name that is passed in
 * separately.
 */
using Milaro.Functionalities.Api.Dto.Ti.EPrescription.Telematik;
using GematikAdapter.TiCommunication.Requests;

namespace Milaro.Functionalities.Services.Ti.Mapping.Interfaces;

public interface ITelematikMapper
{
    TelematikConfigurationRequest ToTelematikConfigurationRequest(
        TelematikConfigurationDto input,
        string fileName);
}
