/*
 * Checks how the card service's PIN answers from the connector become domain values, and that
 * unblocking asks for the PIN status before it sends an unblock. The first test calls the mapping
 * extension methods directly on connector response objects. The second drives CardService through
 * a DispatchProxy fake channel, which ChannelFactory hands out and UserContext backs with a
 * context. The fake records each request in call order, so the test can check both which calls
 * were made and in what sequence.
 */
using System.Reflection;
using Milaro.Functionalities.Services.Ti.TiConnector.Domain;
using Milaro.Functionalities.Services.Ti.TiConnector.Mappers;
using Milaro.Functionalities.Services.Ti.TiConnector.Services;
using Microsoft.Extensions.Logging.Abstractions;
using global::TiConnector.Communication.CardService;
using Xunit;
using Connector = global::TiConnector.Communication.CardService;
using PinStatusEnum = Milaro.Functionalities.Services.Ti.TiConnector.Domain.PinStatusEnum;

namespace Milaro.Tests.TiRules;

/// <summary>
/// The card service's PIN answers as the connector gives them and as the domain sees them.
/// </summary>
public class CardPinTests
{
    [Fact]
    public void Connector_PIN_results_and_statuses_map_to_the_domain()
    {
        // A NOWBLOCKED answer with "0" tries left is expected to map to NowBlocked with LeftTries
        // 0.
        var nowBlocked = new PinResponseType { PinResult = PinResultEnum.NOWBLOCKED, LeftTries = "0" }.ToDomainResponse();
        Assert.Equal((TiCardPinUnBlockResultEnum.NowBlocked, (int?)0), (nowBlocked.UnblockPinResult, nowBlocked.LeftTries));

        // "x" cannot be parsed as a number, and the expected LeftTries is null rather than an
        // exception, so the mapping tolerates an unreadable count.
        var unreadable = new PinResponseType { PinResult = PinResultEnum.REJECTED, LeftTries = "x" }.ToDomainResponse();
        Assert.Equal((TiCardPinUnBlockResultEnum.Rejected, (int?)null), (unreadable.UnblockPinResult, unreadable.LeftTries));

        var changed = new PinResponseType { PinResult = PinResultEnum.OK, LeftTries = "3" }.ToDomain();
        Assert.Equal((TiChangeCardPinResultEnum.Ok, (int?)3), (changed.ChangeCardPinResult, changed.LeftTries));

        // The two arrays are compared position by position, so each connector status must map to
        // the domain status at the same index.
        Assert.Equal(
            new[] { PinStatusEnum.Verified, PinStatusEnum.TransportPin, PinStatusEnum.EmptyPin, PinStatusEnum.Blocked, PinStatusEnum.Verifiable },
            new[]
            {
                Connector.PinStatusEnum.VERIFIED, Connector.PinStatusEnum.TRANSPORT_PIN, Connector.PinStatusEnum.EMPTY_PIN,
                Connector.PinStatusEnum.BLOCKED, Connector.PinStatusEnum.VERIFIABLE
            }.Select(status => status.ToPinStatus()));
    }

    [Fact]
    public async Task Unblocking_checks_the_status_first_and_unblocks_only_a_blocked_PIN()
    {
        // DispatchProxy.Create returns an object that implements the channel interface and routes
        // every call through CardChannel.Invoke; the cast on the next line reaches the proxy's own
        // properties.
        var channel = DispatchProxy.Create<CardServicePortTypeChannel, CardChannel>();
        var connector = (CardChannel)(object)channel;
        // ChannelFactory returns this one proxy for every channel request, so the status query and
        // the unblock both land in the same Requests list.
        var service = new CardService(new ChannelFactory(channel), new UserContext(), NullLogger<CardService>.Instance);

        // With the PIN VERIFIED, the expected result is IsNotBlocked with LeftTries -1, not the 3
        // that the fake's status answer reports.
        connector.PinStatus = Connector.PinStatusEnum.VERIFIED;
        var notBlocked = await service.UnblockCardPinAndSetNewPinAsync("hba-1", "PIN.QES");
        Assert.Equal((TiCardPinUnBlockResultEnum.IsNotBlocked, (int?)-1), (notBlocked.UnblockPinResult, notBlocked.LeftTries));
        // A single recorded request proves that no unblock was sent for a PIN that is not blocked.
        Assert.IsType<GetPinStatusRequest>(Assert.Single(connector.Requests));

        // With the PIN BLOCKED, the service goes on to unblock, and Ok with 3 tries comes from the
        // fake's unblock response.
        connector.PinStatus = Connector.PinStatusEnum.BLOCKED;
        var unblocked = await service.UnblockCardPinAndSetNewPinAsync("hba-1", "PIN.QES");
        Assert.Equal((TiCardPinUnBlockResultEnum.Ok, (int?)3), (unblocked.UnblockPinResult, unblocked.LeftTries));
        // Taking the last request shows that the unblock follows the status query.
        var unblock = Assert.IsType<UnblockPinRequest>(connector.Requests.Last()).UnblockPin;
        // UserContext echoes the user id it is asked for, so "0" is the id the service requests
        // for the unblock context; SetNewPin must be true.
        Assert.Equal(("hba-1", "PIN.QES", true, "0"), (unblock.CardHandle, unblock.PinTyp, unblock.SetNewPin, unblock.Context.UserId));
    }
}
