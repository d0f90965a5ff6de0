/*
 * Builds the device list shown to clients: every card terminal with its cards and their PIN
 * states, followed by an entry for the connector's own card. Terminals, cards and the connector
 * certificate are fetched concurrently, the cards are grouped under their terminals, and PIN
 * states are then looked up concurrently for all cards. The connector entry is appended last, so
 * it gets no PIN lookup.
 */
using Milaro.Functionalities.Services.Ti.TiConnector.Domain;
using Milaro.Functionalities.Services.Ti.TiConnector.Interfaces;
using Milaro.Functionalities.Services.TiConnector.Domain;

namespace Milaro.Functionalities.Services.Ti.TiConnector.Services
{
    public class TiDeviceInformationService : ITiDeviceInformationService
    {
        private readonly IEventService _eventService;
        private readonly ICardService _cardService;
        private readonly ICertificateService _certificateService;

        public TiDeviceInformationService(
            ICardService cardService,
            IEventService eventService,
            ICertificateService certificateService)
        {
            _cardService = cardService;
            _eventService = eventService;
            _certificateService = certificateService;
        }

        public async Task<IList<TiDeviceInformation>> GetTiDevicesInformationAsync()
        {
            var terminalsTask   = _eventService.GetCardTerminalsAsync();
            var cardsTask       = _eventService.GetCardsAsync();
            var connectorCardInformationTask = GetConnectorsCardInformationAsync();

            // The three fetches run in parallel; if any of them fails, WhenAll throws and no list
            // is returned. The awaits below only unwrap results that are already complete.
            await Task.WhenAll(terminalsTask, cardsTask, connectorCardInformationTask);

            var tiDevicesInformation = await terminalsTask;
            var cards                = await cardsTask;
            var connectorCardInformation = await connectorCardInformationTask;

            foreach (var terminal in tiDevicesInformation)
            {
                // Cards whose terminal id matches no terminal are left out of the result.
                terminal.Cards = cards.Where(c => c.CardTerminalId == terminal.Id).OrderBy(c => c.CardTerminalSlotId).ToList();
            }

            // Needs the grouping above to be done; PIN lookups for all cards then run at the same
            // time, each writing only to its own card.
            await Task.WhenAll(tiDevicesInformation.SelectMany(terminal => terminal.Cards)
                .Select(SetPinStatusForCardAsync));
            // May add null when no matching certificate entry was found.
            tiDevicesInformation.Add(connectorCardInformation);

            return tiDevicesInformation;
        }

        /// <summary>
        /// Each PIN type overwrites PinStatus, so with types [A, B] the card ends up with B's
        /// status after the mappings below.
        /// </summary>
        private async Task SetPinStatusForCardAsync(CardInformation card)
        {
            var pinTypes = CardPinTypeHelper.GetPinTypes(card.CardType);
            if (pinTypes != null)
            {
                foreach (var pinType in pinTypes)
                {
                    // HBA cards are queried with user id "0", every other type with none; a null
                    // PIN type clears the status.
                    card.PinStatus = pinType != null
                        ? await GetPinStatusAsync(card.CardHandle, pinType, card.CardType == CardTypeEnum.HBA ? "0" : null)
                        : null;

                    // For an SMC-B card's CH PIN, and for any HBA PIN, a Verifiable state is shown
                    // as Verified.
                    if (card.CardType == CardTypeEnum.SMCB && pinType == CardPinTypeHelper.PIN_TYPE_CH)
                    {
                        if (card.PinStatus == PinStatusEnum.Verifiable)
                        {
                            card.PinStatus = PinStatusEnum.Verified;
                        }
                    }
                    if (card.CardType == CardTypeEnum.HBA)
                    {
                        if (card.PinStatus == PinStatusEnum.Verifiable)
                        {
                            card.PinStatus = PinStatusEnum.Verified;
                        }
                    }
                }
            }

            // SMC-KT cards are always reported as Verified, whatever the loop set.
            if (card.CardType == CardTypeEnum.SMCKT)
            {
                card.PinStatus = PinStatusEnum.Verified;
            }
        }

        private async Task<TiDeviceInformation> GetConnectorsCardInformationAsync()
        {
            // Uses the first certificate expiration entry that matches the filter; when none
            // matches, the method returns null.
            var certificate = (await _certificateService.GetCertificateExpirationAsync()).CertificateExpirations
                .FirstOrDefault(certExp => certExp.CtID == "" && certExp.CardHandle == "");
            if (certificate != null)
            {
                return new ConnectorInformation
                {
                    Id = "Connector",
                    SlotCount  = "1",
                    Name = "Connector",
                    TiDeviceType = TiDeviceType.Connector,
                    Cards = new List<CardInformation>
                    {
                        new()
                        {
                            CardTerminalSlotId = "1",
                            CardHandle = certificate.CardHandle,
                            CardHolder = certificate.SubjectCommonName,
                            ICSSN = certificate.ICCSN,
                            CertificateExpiration = certificate.ExpirationDate,
                            CardType = CardTypeEnum.SMCK
                        }
                    }
                };
            }
            
            return null;
        }

        private async Task<PinStatusEnum?> GetPinStatusAsync(string cardHandle, string pinType, string? userId)
        {
            var pinStatus = await _cardService.GetPinStatusAsync(cardHandle, pinType, userId);
            // A null response from the card service gives a null status, not an exception.
            return pinStatus?.Status;
        }
    }
}
