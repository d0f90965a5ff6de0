/*
 * Broadcasts Wingesfar export content over the DH websocket client. The message is addressed to
 * every receiver under this client's localization code and parent tenant. Sender identity, meaning
 * the localization code, tenant and device, comes from MilaRoClientConfig. The payload is tagged
 * with the Wingesfar export success function.
 */
using MilaRo.Core.Communication.Dto;
using Milaro.Core.Model;
using Milaro.Core.Models;
using Milaro.Functionalities.Api.Dto;
using Milaro.Functionalities.Models;

namespace Milaro.Functionalities.Services.Wingesfar;

public class ExportWgService
{
    private readonly MilaRo.Core.Communication.DhWebsocketClient _dhWebsocketClient;
    private readonly MilaRoClientConfig _milaRoClientConfig;

    public ExportWgService(MilaRo.Core.Communication.DhWebsocketClient dhWebsocketClient, MilaRoClientConfig milaRoClientConfig)
    {
        _dhWebsocketClient = dhWebsocketClient;
        _milaRoClientConfig = milaRoClientConfig;
    }

    public async Task Send(string content)
    {
        var message = new WingesfarDto
            {
                Content = content
            };

        // A new GUID is created on every call, so two sends of the same content get distinct
        // message ids.
        var messageId = new MessageId(Guid.NewGuid().ToString());

        // The broadcast scope uses the parent tenant, not the client's own tenant, and leaves two
        // detail fields null.
        var broadCast = new DhBroadcastAddressDto("Broadcast",
            new DhBroadcastDetailsDto(_milaRoClientConfig.AuthenticationConfiguration.LocalizationCode, null,
                _milaRoClientConfig.AuthenticationConfiguration.ParentTenantId, null));

        var source = new DhAddressDto(_milaRoClientConfig.AuthenticationConfiguration.LocalizationCode,
            _milaRoClientConfig.AuthenticationConfiguration.TenantId,
            _milaRoClientConfig.AuthenticationConfiguration.DeviceId);

        var payload = new DhPayload(WingesfarHelper.ExportFunction(), message);

        await _dhWebsocketClient.Send(new BroadcastMessage(messageId, source, broadCast, payload));
    }
}
