/*
 * Checks how TiDeviceInformationService builds the device list from three fakes: Terminals
 * supplies terminals and cards, PinStatuses supplies PIN states, and Certificates supplies
 * certificate expirations. Each terminal is expected to list only its own cards, ordered by slot
 * id as strings and carrying a PIN status, followed by a connector entry built from the
 * certificate that has neither a terminal id nor a card handle.
 */
using Milaro.Functionalities.Services.Ti.TiConnector.Domain;
using Milaro.Functionalities.Services.Ti.TiConnector.Services;
using Milaro.Functionalities.Services.TiConnector.Domain;
using Xunit;

namespace Milaro.Tests.TiRules;

/// <summary>
/// The device list: each terminal with its own cards and their PIN states, then the connector's own
/// card from the certificate that belongs to no terminal.
/// </summary>
public class TiDeviceInformationTests
{
    [Fact]
    public async Task Terminals_get_their_cards_with_PIN_states_and_the_connector_comes_last()
    {
        // The CT9 card belongs to no listed terminal and is expected neither among CT1's cards nor
        // as a device of its own.
        var cards = new List<CardInformation>
        {
            new() { CardTerminalId = "CT1", CardTerminalSlotId = "2", CardHandle = "smcb", CardType = CardTypeEnum.SMCB },
            new() { CardTerminalId = "CT1", CardTerminalSlotId = "10", CardHandle = "hba", CardType = CardTypeEnum.HBA },
            new() { CardTerminalId = "CT1", CardTerminalSlotId = "1", CardHandle = "kt", CardType = CardTypeEnum.SMCKT },
            new() { CardTerminalId = "CT9", CardTerminalSlotId = "1", CardHandle = "other", CardType = CardTypeEnum.EGK }
        };
        // Only these three pairs can be looked up, so a query for the SMC-KT or eGK card would
        // throw inside the fake.
        var pins = new PinStatuses(new()
        {
            ["smcb PIN.SMC"] = PinStatusEnum.Blocked,
            ["hba PIN.CH"] = PinStatusEnum.Verifiable,
            ["hba PIN.QES"] = PinStatusEnum.Verifiable
        });
        // The second entry, with an empty terminal id and handle, is the one expected to become
        // the connector's card.
        var certificates = new CertificateExpirationResponse
        {
            CertificateExpirations = new List<CertificateExpiration>
            {
                new() { CtID = "CT1", CardHandle = "smcb", ICCSN = "80276001" },
                new() { CtID = "", CardHandle = "", ICCSN = "80276002", SubjectCommonName = "Connector K", ExpirationDate = new DateTime(2030, 1, 1) }
            }
        };
        var service = new TiDeviceInformationService(pins,
            new Terminals(new List<TiDeviceInformation> { new CardTerminalInformation { Id = "CT1" } }, cards),
            new Certificates(certificates));

        var devices = await service.GetTiDevicesInformationAsync();

        // One terminal plus the connector.
        Assert.Equal(2, devices.Count);
        var terminal = devices[0];
        // Slot ids are ordered as strings, as the service documents.
        Assert.Equal(new[] { "1", "10", "2" }, terminal.Cards.Select(card => card.CardTerminalSlotId));
        // Slot order gives kt, hba, smcb: the SMC-KT card is Verified without any query, the HBA
        // with both PINs Verifiable shows Verified, and the blocked SMC-B PIN stays Blocked.
        Assert.Equal(new PinStatusEnum?[] { PinStatusEnum.Verified, PinStatusEnum.Verified, PinStatusEnum.Blocked },
            terminal.Cards.Select(card => card.PinStatus));
        // The queries are sorted before comparing because their arrival order is not fixed; the
        // HBA queries carry user id "0", and the SMC-B query carries none.
        Assert.Equal(new[] { "hba PIN.CH 0", "hba PIN.QES 0", "smcb PIN.SMC " }, pins.Queries.Order());

        // The connector comes after the terminals, with the fixed id "Connector".
        var connector = Assert.IsType<ConnectorInformation>(devices[1]);
        Assert.Equal(("Connector", TiDeviceType.Connector), (connector.Id, connector.TiDeviceType));
        var card = Assert.Single(connector.Cards);
        // The expected card is an SMCK whose ICSSN comes from the certificate's ICCSN and whose
        // holder comes from its subject common name, with slot "1" even though the certificate
        // names no slot.
        Assert.Equal((CardTypeEnum.SMCK, "80276002", "Connector K", "1"), (card.CardType, card.ICSSN, card.CardHolder, card.CardTerminalSlotId));
    }
}
