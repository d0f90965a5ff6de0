/*
 * Maps a TelematikConfigurationDto onto the adapter's TelematikConfigurationRequest, copying its
 * connection and identity fields.
 */
using Milaro.Functionalities.Api.Dto.Ti.EPrescription.Telematik;
using Milaro.Functionalities.Services.Ti.Mapping.Interfaces;
using GematikAdapter.TiCommunication.Requests;

namespace Milaro.Functionalities.Services.Ti.Mapping.Mappers;

public class TelematikMapper : ITelematikMapper
{
    /// <summary>
    /// The certificate goes as the written file's name, with the DTO's password.
    /// </summary>
    public TelematikConfigurationRequest ToTelematikConfigurationRequest(TelematikConfigurationDto input, string fileName)
    {
        // Arguments are positional, so they must follow the request constructor's order; the
        // certificate file name sits between UserId and Password.
        return new TelematikConfigurationRequest(
            input.Url,
            input.TiTenantId,
            input.ClientSystemId,
            input.WorkplaceId,
            input.UserId,
            fileName,
            input.Password);
    }
}
