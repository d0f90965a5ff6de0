/*
 * Test endpoint at POST api/PublishCommand that publishes a fixed sample e-prescription. It
 * ignores the request body, builds the address and payload from the authentication configuration,
 * wraps them in a PublishCommand and awaits PublishCommandService.Send before answering 202.
 */
using MilaRo.Core.Communication;
using MilaRo.Core.Communication.Dto;
using Milaro.Core.Models;
using Microsoft.AspNetCore.Mvc;
using Milaro.Functionalities.Api.Dto.Ti.EPrescription.EPrescription;
using Milaro.Functionalities;
using Milaro.Functionalities.Models;


namespace Milaro.Main.Playground.Controllers;

[ApiController]
[Route(ApiConstants.ApiController)]
public class PublishCommandController: ControllerBase
{
    private readonly PublishCommandService<Milaro.Core.Model.IDhMessage> _publishCommandService;
    private readonly MilaRoClientConfig _milaRoClientConfig;
    public PublishCommandController(PublishCommandService<Milaro.Core.Model.IDhMessage> publishCommandService, MilaRoClientConfig milaRoClientConfig)
    {
        _publishCommandService = publishCommandService;
        this._milaRoClientConfig = milaRoClientConfig;
    }
    
    [HttpPost]
    public async Task<StatusCodeResult> PostAsync()
    {
        // The sender address comes from three authentication settings: localization code, tenant
        // id and device id.
        var addressDto = new DhAddressDto(_milaRoClientConfig.AuthenticationConfiguration.LocalizationCode,_milaRoClientConfig.AuthenticationConfiguration.TenantId,_milaRoClientConfig.AuthenticationConfiguration.DeviceId);
        var payLoadDto = GetPayLoad();
        // The command gets a fresh GUID as its id on every call, so repeated requests publish
        // distinct commands. It is sent on the exchange and routing key from RabbitMqBindings, and
        // the payload's PayLoadType string becomes the command's payload type.
        PublishCommand publishCommand = new(Guid.NewGuid().ToString(), payLoadDto, RabbitMqBindings.ErxExchange, RabbitMqBindings.ErxRoutingKey, addressDto, payLoadDto.PayLoadType);
        await _publishCommandService.Send(publishCommand);
        return StatusCode(202);
    }

    private EPrescriptionPayload GetPayLoad()
    {
        // The response gets new GUIDs on every call and carries the embedded sample prescription
        // XML unchanged.
        var acceptErxResponse = new AcceptErxResponse(Guid.NewGuid(),Guid.NewGuid().ToString(),"""

                                                                                                                <Prescription>
                                                                                                                    <Medication>
                                                                                                                        <Name>TestMedication</Name>
                                                                                                                        <Dosage>TestDosage</Dosage>
                                                                                                                    </Medication>
                                                                                                                    <Patient>
                                                                                                                        <Name>TestPatient</Name>
                                                                                                                        <ID>12345</ID>
                                                                                                                    </Patient>
                                                                                                                </Prescription>
                                                                                                                """,null);
        return new EPrescriptionPayload(Guid.NewGuid().ToString(), _milaRoClientConfig.AuthenticationConfiguration.TenantId, acceptErxResponse, "AcceptErxResponse");
    }
    
    /// <summary>
    /// Private payload record; its property names and values define the serialized content that
    /// Send receives.
    /// </summary>
    private record EPrescriptionPayload(string Id,string TenantId, AcceptErxResponse AcceptErxResponse, string PayLoadType);
}
