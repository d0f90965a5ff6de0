/*
 * Sends a forward message over the websocket client to another workstation in the same
 * localization and tenant as this device. Send builds the message, which BuildFunctionDto feeds
 * with a function parsed from a dotted string, then hands it to SendWithoutNotify.
 */
using MilaRo.Core.Communication;
using Milaro.Core.Model;
using Milaro.Core.Models;
using Milaro.Functionalities.Models;
using MilaRo.Core.Communication.Dto;
using MilaRo.Core.Communication.Dto.Forward;
using System;
using System.Threading.Tasks;

namespace Milaro.Functionalities.Services;

public class ForwardMessageService
{
    private readonly DhWebsocketClient _dhWebsocketClient;
    private readonly MilaRoClientConfig _dhcConfig;
    public ForwardMessageService(DhWebsocketClient dhWebsocketClient, MilaRoClientConfig dhcConfig)
    {
        _dhWebsocketClient = dhWebsocketClient;
        _dhcConfig = dhcConfig;
    }

    public async Task Send(string workstationId, string function, object payloadBody)
    {
        var message = BuildForwardMessage(workstationId, function, payloadBody);
        await _dhWebsocketClient.SendWithoutNotify(message); 
    }

    private ForwardMessage BuildForwardMessage(string workstationId, string function, object payloadBody)
    {
        // Each message gets a fresh GUID id; sender and receiver share localization code and
        // tenant from config and differ only in device id, with the workstation as target. No
        // callback action is set.
        return new ForwardMessage(
            messageId: new MessageId(Guid.NewGuid().ToString()),
            from: new DhAddressDto(_dhcConfig.AuthenticationConfiguration.LocalizationCode, _dhcConfig.AuthenticationConfiguration.TenantId, _dhcConfig.AuthenticationConfiguration.DeviceId),
            to: new DhAddressDto(_dhcConfig.AuthenticationConfiguration.LocalizationCode, _dhcConfig.AuthenticationConfiguration.TenantId, workstationId),
            payload: new DhPayload(BuildFunctionDto(function), payloadBody),
            callbackAction: null
        );
    }

    private DhFunctionDto BuildFunctionDto(string function)
    {
        var functionParts = function.Split('.');
        // For example "a.b.c" gives Domain a, Type b, Name c; "a.b" or "a.b.c.d" throws.
        if (functionParts.Length != 3)
        {
            throw new ArgumentException("Input string must have exactly three parts separated by dots.");
        }

        return new DhFunctionDto
        {
            Domain = functionParts[0],
            Type = functionParts[1],
            Name = functionParts[2]
        };
    }


}
