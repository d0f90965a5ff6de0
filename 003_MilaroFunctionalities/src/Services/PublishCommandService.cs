/*
 * Publishes a payload to a RabbitMQ exchange and routing key by wrapping it in a publish command
 * sent through the websocket client's Send method.
 */
using MilaRo.Core.Communication;
using Milaro.Core.Model;
using Milaro.Core.Models;
using Milaro.Functionalities.Models;
using Milaro.PluginBase;
using MilaRo.Core.Communication.Dto;
using System;
using System.Threading.Tasks;

namespace Milaro.Functionalities.Services;

public class PublishCommandService
{
    private readonly DhWebsocketClient _dhWebsocketClient;
    private readonly MilaRoClientConfig _dhcConfig;
    public PublishCommandService(DhWebsocketClient dhWebsocketClient, MilaRoClientConfig dhcConfig)
    {
        _dhWebsocketClient = dhWebsocketClient;
        _dhcConfig = dhcConfig;
    }

    public async Task Send(IRabbitMqBinding rabbitMqBinding, object payload, string payloadType)
    {
        var message = BuildPublishCommandFor(rabbitMqBinding, payload, payloadType); 
        // Uses Send, not SendWithoutNotify as forwarded messages do.
        await _dhWebsocketClient.Send(message);
    }

    private PublishCommand BuildPublishCommandFor(IRabbitMqBinding rabbitMqBinding, object payload, string payloadType)
    {
        // Every command gets a new GUID uid. The sender address takes tenant and device id from
        // config but uses the fixed localization code "DEU", unlike forward messages, which read
        // it from config.
        return new PublishCommand(
            commandUid: Guid.NewGuid().ToString(),
            payload: payload,
            rabbitMqBindingExchange: rabbitMqBinding.Exchange,
            rabbitMqBindingTopic: rabbitMqBinding.RoutingKey,
            dhAddressDto: new DhAddressDto("DEU", _dhcConfig.AuthenticationConfiguration.TenantId, _dhcConfig.AuthenticationConfiguration.DeviceId),
            payloadType: payloadType
            );
    }


}
