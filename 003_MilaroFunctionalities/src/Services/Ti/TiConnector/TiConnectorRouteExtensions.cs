/*
 * Wires the TI services into the message router. When TI is enabled in configuration, one
 * extension method on DhRoute registers a chain of routes, each keyed by one of the constant
 * strings below and each bound to one method of a sub-service taken from ITiService. BlockingRoute
 * handlers return the service result typed as the route's response DTO. RouteAction handlers
 * either run work that returns nothing, or, for the e-prescription operations, publish the service
 * result as a PublishCommand through the shared PublishCommandService. Every handler bridges the
 * async service call to the synchronous route delegate by running it on the thread pool and
 * blocking on its result, and several keys are bound to empty handlers that do nothing with the
 * message.
 */
using MilaRo.Core.Communication;
using MilaRo.Core.Communication.Dto;
using Milaro.Core.Helpers;
using Milaro.Core.Model;
using Milaro.Core.Models;
using Milaro.Functionalities.Api.Dto.Ti.EPrescription.Billing;
using Milaro.Functionalities.Api.Dto.Ti.EPrescription.Communication;
using Milaro.Functionalities.Api.Dto.Ti.EPrescription.Crypto;
using Milaro.Functionalities.Api.Dto.Ti.EPrescription.EPrescription;
using Milaro.Functionalities.Api.Dto.Ti.EPrescription.Telematik;
using Milaro.Functionalities.Api.Dto.Ti.TiConnector;
using Milaro.Functionalities.Api.Dto.Ti.TiDevicesInformation;
using Milaro.Functionalities.Exceptions;
using Milaro.Functionalities.Models;
using Milaro.Functionalities.Services.Ti.Common.Interfaces;
using Milaro.Functionalities.Services.Ti.EPrescription.Interfaces;
using Milaro.Functionalities.Services.Ti.TiConnector.Interfaces;
using Microsoft.Extensions.Configuration;
using Serilog;

namespace Milaro.Functionalities.Services.Ti.TiConnector
{
    /// <summary>
    /// Static holder for the route extensions; only RegisterTiRoutes is public, and the group
    /// registrations are private and reached through it.
    /// </summary>
    public static class TiConnectorRouteExtensions
    {
        /// <summary>
        /// Every key starts with tiConnector., followed by onSuccess or onError and the operation
        /// name, and the string is passed unchanged as the route's domain.
        /// </summary>
        private const string TiConnectorStatusKey = "tiConnector.onSuccess.getStatus";
        /// <summary>
        /// The onError keys for getStatus, announceStatus and refreshStatus, like announceStatus
        /// itself, are registered below with empty handlers.
        /// </summary>
        private const string TiConnectorStatusErrorKey = "tiConnector.onError.getStatus";
        private const string TiConnectorAnnounceStatusKey = "tiConnector.onSuccess.announceStatus";
        private const string TiConnectorAnnounceStatusErrorKey = "tiConnector.onError.announceStatus";
        private const string TiConnectorRefreshStatusKey = "tiConnector.onSuccess.refreshStatus";
        private const string TiConnectorRefreshStatusErrorKey = "tiConnector.onError.refreshStatus";
        private const string TiConnectorTestConnectionKey = "tiConnector.onSuccess.testConnection";
        /// <summary>
        /// cardInserted and cardRemoved are also bound to empty handlers.
        /// </summary>
        private const string TiCardInsertedKey = "tiConnector.onSuccess.cardInserted";
        private const string TiCardRemovedKey = "tiConnector.onSuccess.cardRemoved";
        private const string TiConnectorVerifyPinKey = "tiConnector.onSuccess.verifyPin";
        private const string TiDevicesInformationKey = "tiConnector.onSuccess.tiDevicesInformation";
        private const string TiCardUnblockPinKey = "tiConnector.onSuccess.unblockCardPin";
        private const string TiChangeCardPinKey = "tiConnector.onSuccess.changeCardPin";
        private const string TiConnectorTestWorkstationMappingKey = "tiConnector.onSuccess.testWorkstationMapping";
        /// <summary>
        /// The e-prescription, billing, communication, crypto and telematik keys have no Key suffix
        /// but follow the same tiConnector.onSuccess pattern.
        /// </summary>
        private const string ErxAccept = "tiConnector.onSuccess.acceptErx";
        private const string ErxReject = "tiConnector.onSuccess.rejectErx";
        private const string ErxAbort = "tiConnector.onSuccess.abortErx";
        private const string ErxClose = "tiConnector.onSuccess.closeErx";
        private const string ErxFetchTokens = "tiConnector.onSuccess.fetchTokens";
        private const string BillingReceipt = "tiConnector.onSuccess.receipt";
        private const string SignQes = "tiConnector.onSuccess.signQes";
        private const string ChargeItemAdd = "tiConnector.onSuccess.chargeItemAdd";
        private const string ChargeItemEdit = "tiConnector.onSuccess.chargeItemEdit";
        private const string ChargeItemGet = "tiConnector.onSuccess.chargeItemGet";
        private const string GetMessages = "tiConnector.onSuccess.getMessages";
        private const string GetUnreadMessages = "tiConnector.onSuccess.getUnreadMessages";
        private const string GetMessagesForDate = "tiConnector.onSuccess.getMessagesForDate";
        private const string SendMessage = "tiConnector.onSuccess.sendMessage";
        private const string DeleteMessage = "tiConnector.onSuccess.deleteMessage";
        private const string SignNonQes = "tiConnector.onSuccess.signNonQes";
        private const string DecryptMessage = "tiConnector.onSuccess.decryptMessage";
        private const string GetTelematikId = "tiConnector.onSuccess.getTelematikId";
        private const string SetConfiguration = "tiConnector.onSuccess.setConfiguration";
        /// <summary>
        /// readVSD is bound as a RouteAction, so the route gives back no response DTO for it;
        /// ReadVsdAndSendToBEAsync does all the work.
        /// </summary>
        private const string TiConnectorReadVsdKey = "tiConnector.onSuccess.readVSD";

        /// <summary>
        /// Entry point: gated on TiHelper.TiEnabled, then a straight chain of the six private group
        /// registrations, each receiving only the sub-service of tiService it needs. The
        /// e-prescription group also needs the publisher and the client config for the outgoing
        /// address.
        /// </summary>
        public static DhRoute RegisterTiRoutes(
            this DhRoute dhRoute,
            ITiService tiService,
            IConfiguration configuration,
            PublishCommandService<IDhMessage> publishCommandService,
            MilaRoClientConfig dhcConfig)
        {
            // When TI is disabled, the route object is returned untouched, so none of the keys in
            // this class gets a handler.
            if (!TiHelper.TiEnabled(configuration))
            {
                return dhRoute;
            }

            // Each private registrar returns the DhRoute it was given after adding its routes,
            // which lets the groups chain. The tiService properties are read once here, at
            // registration time, and the handlers keep using those captured instances for every
            // later message.
            return dhRoute
                .RegisterTiConnectorRoutes(tiService.TiConnectorService)
                .RegisterErxRoutes(tiService.EPrescriptionService, publishCommandService, dhcConfig)
                .RegisterBillingRoutes(tiService.BillingService)
                .RegisterCommunicationRoutes(tiService.CommunicationService)
                .RegisterCryptoRoutes(tiService.CryptoService)
                .RegisterTelematikRoutes(tiService.TelematikService);
        }

        /// <summary>
        /// Registers the connector, card and device routes. Blocking routes return the connector
        /// service's answer as the response DTO, and RouteAction routes run a service call or, for
        /// the six black-hole keys, nothing at all.
        /// </summary>
        private static DhRoute RegisterTiConnectorRoutes(this DhRoute dhRoute, ITiConnectorService tiConnectorService)
        {
            // Every registration is immediately followed by DescribeRoute with a text, the
            // ServiceMonitoring category and tiConnectorService.Describe.
            return dhRoute
                .RouteAction<object>(TiConnectorStatusKey, _ =>
                {
                    // getStatus returns nothing through the route, because the service fetches and
                    // sends the status itself, whereas refreshStatus below returns the TiStatusDto
                    // from GetTiStatusAsync. Task.Run moves the async call to a thread-pool thread
                    // without the caller's synchronization context before GetAwaiter().GetResult()
                    // blocks. GetResult rethrows the original exception rather than an
                    // AggregateException.
                    Task.Run(tiConnectorService.GetAndSendTiStatusAsync).GetAwaiter().GetResult();
                })
                .DescribeRoute("Returns the current status of the TI modules", RouteCategoryEnum.ServiceMonitoring, tiConnectorService.Describe)
                .BlockingRoute<object, TiStatusDto>(TiConnectorRefreshStatusKey, _ => Task.Run(tiConnectorService.GetTiStatusAsync).GetAwaiter().GetResult())
                .DescribeRoute("Returns the current status of the TI modules", RouteCategoryEnum.ServiceMonitoring, tiConnectorService.Describe)
                .RouteAction<object>(TiConnectorStatusErrorKey, _ => { })
                .DescribeRoute("Returns the current status of the TI modules", RouteCategoryEnum.ServiceMonitoring, tiConnectorService.Describe)
                .RouteAction<object>(TiConnectorAnnounceStatusKey, _ => { })
                .DescribeRoute("Black hole for announceStatus success messages", RouteCategoryEnum.ServiceMonitoring, tiConnectorService.Describe)
                .RouteAction<object>(TiConnectorAnnounceStatusErrorKey, _ => { })
                .DescribeRoute("Black hole for announceStatus error messages", RouteCategoryEnum.ServiceMonitoring, tiConnectorService.Describe)
                .RouteAction<object>(TiConnectorRefreshStatusErrorKey, _ => { })
                .DescribeRoute("Black hole for refreshStatus error messages", RouteCategoryEnum.ServiceMonitoring, tiConnectorService.Describe)
                .BlockingRoute<TiTestConnectionDto, TiTestConnectionResponseDto>(
                    domain: TiConnectorTestConnectionKey,
                    work: dto => Task.Run(() => tiConnectorService.TestConnectionAsync(dto)).GetAwaiter().GetResult())
                .DescribeRoute("Checking connection to the TI connector with the provided configuration", RouteCategoryEnum.ServiceMonitoring, tiConnectorService.Describe)
                .RouteAction<object>(TiCardInsertedKey, _ => { })
                .DescribeRoute("Black hole for cardInserted success messages", RouteCategoryEnum.ServiceMonitoring, tiConnectorService.Describe)
                .RouteAction<object>(TiCardRemovedKey, _ => { })
                .DescribeRoute("Black hole for cardRemoved success messages", RouteCategoryEnum.ServiceMonitoring, tiConnectorService.Describe)
                .BlockingRoute<TiVerifyPinDto, TiVerifyPinResponseDto>(
                    domain: TiConnectorVerifyPinKey,
                    work: dto => Task.Run(() => tiConnectorService.VerifyPinAsync(dto)).GetAwaiter().GetResult())
                .DescribeRoute("Verify the PIN of a card", RouteCategoryEnum.ServiceMonitoring, tiConnectorService.Describe)
                .BlockingRoute<object, TiDevicesInformationResponseDto>(
                    domain: TiDevicesInformationKey,
                    work: dto => Task.Run(tiConnectorService.GetTiDevicesInformationAsync).GetAwaiter().GetResult())
                .DescribeRoute("Returns ti devices information", RouteCategoryEnum.ServiceMonitoring, tiConnectorService.Describe)
                .BlockingRoute<TiCardPinUnBlockDto, TiCardPinUnBlockResponseDto>(
                    domain: TiCardUnblockPinKey,
                    work: dto => Task.Run(() => tiConnectorService.UnBlockCardPinAsync(dto)).GetAwaiter().GetResult())
                .DescribeRoute("UnBlock the PIN of a card", RouteCategoryEnum.ServiceMonitoring, tiConnectorService.Describe)
                .BlockingRoute<TiChangeCardPinDto, TiChangeCardPinResponseDto>(
                    domain: TiChangeCardPinKey,
                    work: dto => Task.Run(() => tiConnectorService.ChangeCardPinAsync(dto)).GetAwaiter().GetResult())
                .DescribeRoute("Change the PIN of a card", RouteCategoryEnum.ServiceMonitoring, tiConnectorService.Describe)
                .RouteAction<object>(
                    domain: TiConnectorReadVsdKey,
                    work: _ => Task.Run(tiConnectorService.ReadVsdAndSendToBEAsync).GetAwaiter().GetResult())
                .DescribeRoute("Read VSD Information and send it to BE", RouteCategoryEnum.ServiceMonitoring, tiConnectorService.Describe)
                .BlockingRoute<TiTestWorkstationDto, TiTestWorkstationResponseDto>(
                    domain: TiConnectorTestWorkstationMappingKey,
                    work: dto => Task.Run(() => tiConnectorService.TestAndSendWorkstationMappingAsync(dto)).GetAwaiter().GetResult())
                .DescribeRoute("Checking workstation mapping with the provided workstation name", RouteCategoryEnum.ServiceMonitoring, tiConnectorService.Describe);
        }

        /// <summary>
        /// Registers the e-prescription actions, none of which returns a value through the route.
        /// Each one calls the service, wraps the response in a PublishCommand and sends it. The
        /// exception is when the accept, reject or token-fetch call throws
        /// IgnoreWorkstationException.
        /// </summary>
        private static DhRoute RegisterErxRoutes(
            this DhRoute dhRoute,
            IEPrescriptionService ePrescriptionService,
            PublishCommandService<IDhMessage> publishCommandService,
            MilaRoClientConfig dhcConfig)
        {
            return dhRoute
                .RouteAction<AcceptErxRequest>(ErxAccept, dto =>
                {
                    // shouldIgnore records that the service threw IgnoreWorkstationException. The
                    // catch only sets it, so that the publish below is skipped; any other
                    // exception type leaves the action before publishing.
                    var shouldIgnore = false;
                    // Nullable and initialised to null because it is assigned only inside the try.
                    AcceptErxResponse? erxResponse = null;
                    try
                    {
                        // Because GetResult rethrows unwrapped, an IgnoreWorkstationException
                        // thrown inside AcceptAsync arrives here as itself, and that is what lets
                        // the typed catch below match it.
                        erxResponse = Task.Run(() => ePrescriptionService.AcceptAsync(dto))
                            .GetAwaiter()
                            .GetResult();
                    }
                    catch (IgnoreWorkstationException)
                    {
                        shouldIgnore = true;
                    }

                    // Returning here means nothing is published for this request. For example,
                    // when AcceptAsync throws IgnoreWorkstationException, shouldIgnore is true,
                    // erxResponse stays null and Send is never called.
                    if (shouldIgnore)
                        return;
                    // nameof yields the literal string AcceptErxResponse, which is passed as the
                    // type argument of the command alongside the response object.
                    var erxMessage = CreateMessage(erxResponse, nameof(AcceptErxResponse));
                    publishCommandService.Send(erxMessage);
                })
                .DescribeRoute("Retrieve an e-prescription from the Gematik service", RouteCategoryEnum.ServiceMonitoring, ePrescriptionService.Describe)
                .RouteAction<RejectErxRequest>(ErxReject, dto =>
                {
                    // Same pattern as accept: IgnoreWorkstationException from RejectAsync
                    // suppresses the publish, and every other exception propagates.
                    var shouldIgnore = false;
                    RejectErxResponse? erxResponse = null;
                    try
                    {
                        erxResponse = Task.Run(() => ePrescriptionService.RejectAsync(dto))
                            .GetAwaiter()
                            .GetResult();
                    }
                    catch (IgnoreWorkstationException)
                    {
                        shouldIgnore = true;
                    }

                    if (shouldIgnore)
                        return;
                    var erxMessage = CreateMessage(erxResponse, nameof(RejectErxResponse));
                    publishCommandService.Send(erxMessage);
                })
                .DescribeRoute("Reject an e-prescription on the Gematik service", RouteCategoryEnum.ServiceMonitoring, ePrescriptionService.Describe)
                .RouteAction<AbortErxRequest>(ErxAbort, dto =>
                {
                    // Abort has no IgnoreWorkstationException handling, so any exception from
                    // AbortAsync leaves the action and nothing is published. On success the
                    // response is published with the type string AbortErxResponse.
                    var erxResponse = Task.Run(() => ePrescriptionService.AbortAsync(dto))
                        .GetAwaiter()
                        .GetResult();

                    var erxMessage = CreateMessage(erxResponse, nameof(AbortErxResponse));
                    publishCommandService.Send(erxMessage);
                })
                .DescribeRoute("Abort an e-prescription on the Gematik service", RouteCategoryEnum.ServiceMonitoring, ePrescriptionService.Describe)
                .RouteAction<CloseErxRequest>(ErxClose, dto =>
                {
                    // Close has the same shape as abort: there is no catch, and the publish
                    // happens only after CloseAsync completes.
                    var erxResponse = Task.Run(() => ePrescriptionService.CloseAsync(dto))
                        .GetAwaiter()
                        .GetResult();

                    var erxMessage = CreateMessage(erxResponse, nameof(CloseErxResponse));
                    publishCommandService.Send(erxMessage);
                })
                .DescribeRoute("Close an e-prescription on the Gematik service", RouteCategoryEnum.ServiceMonitoring, ePrescriptionService.Describe)
                .RouteAction<FetchErxTokensRequest>(ErxFetchTokens, dto =>
                {
                    // Token fetch uses the ignore pattern of accept and reject, and the type
                    // string it publishes is FetchErxTokensResponse.
                    var shouldIgnore = false;
                    FetchErxTokensResponse? erxResponse = null;
                    try
                    {
                        erxResponse = Task.Run(() => ePrescriptionService.FetchTokensAsync(dto))
                            .GetAwaiter()
                            .GetResult();
                    }
                    catch (IgnoreWorkstationException)
                    {
                        shouldIgnore = true;
                    }

                    if (shouldIgnore)
                        return;
                    var erxMessage = CreateMessage(erxResponse, nameof(FetchErxTokensResponse));
                    publishCommandService.Send(erxMessage);
                })
                .DescribeRoute("Fetch tokens from the Gematik service", RouteCategoryEnum.ServiceMonitoring, ePrescriptionService.Describe);

            // Local function shared by all five e-prescription actions. It closes over dhcConfig,
            // so the tenant and device ids are read from the config on each call rather than once
            // at registration.
            PublishCommand CreateMessage(object? erxResponse, string type)
            {
                // Each command gets a new GUID string as its first argument, so two sends of the
                // same response never share that value. It also gets the response object, the
                // ErxExchange and ErxRoutingKey bindings, an address built from
                // Constants.LocalizationCodeDeu plus the tenant and device id, and the type
                // string.
                var erxMessage = new PublishCommand(
                    Guid.NewGuid().ToString(),
                    erxResponse,
                    RabbitMqBindings.ErxExchange,
                    RabbitMqBindings.ErxRoutingKey,
                    new DhAddressDto(Constants.LocalizationCodeDeu, dhcConfig.AuthenticationConfiguration.TenantId, dhcConfig.AuthenticationConfiguration.DeviceId),
                    type);
                return erxMessage;
            }
        }

        /// <summary>
        /// All billing routes are blocking: each passes its request DTO to one billingService
        /// method and returns that method's result. SignQes returns a sequence of
        /// SignQesResponseDto rather than a single item.
        /// </summary>
        private static DhRoute RegisterBillingRoutes(this DhRoute dhRoute, IBillingService billingService)
        {
            return dhRoute
                .BlockingRoute<ReceiptDto, ReceiptResponseDto>(BillingReceipt, dto => Task.Run(() => billingService.ReceiptAsync(dto)).GetAwaiter().GetResult())
                .DescribeRoute("Retrieve a receipt from the Gematik service", RouteCategoryEnum.ServiceMonitoring, billingService.Describe)
                .BlockingRoute<SignQesDto, IEnumerable<SignQesResponseDto>>(SignQes, dto => Task.Run(() => billingService.SignQesAsync(dto)).GetAwaiter().GetResult())
                .DescribeRoute("Sign data with Qes signature", RouteCategoryEnum.ServiceMonitoring, billingService.Describe)
                .BlockingRoute<ChargeItemAddDto, ChargeItemAddResponseDto>(ChargeItemAdd, dto => Task.Run(() => billingService.AddChargeItemAsync(dto)).GetAwaiter().GetResult())
                .DescribeRoute("Add charge item on the Gematik service", RouteCategoryEnum.ServiceMonitoring, billingService.Describe)
                .BlockingRoute<ChargeItemEditDto, ChargeItemEditResponseDto>(ChargeItemEdit, dto => Task.Run(() => billingService.EditChargeItemAsync(dto)).GetAwaiter().GetResult())
                .DescribeRoute("Update charge item on the Gematik service", RouteCategoryEnum.ServiceMonitoring, billingService.Describe)
                .BlockingRoute<ChargeItemGetDto, ChargeItemGetResponseDto>(ChargeItemGet, dto => Task.Run(() => billingService.GetChargeItemAsync(dto)).GetAwaiter().GetResult())
                .DescribeRoute("Update charge item on the Gematik service", RouteCategoryEnum.ServiceMonitoring, billingService.Describe);
        }

        /// <summary>
        /// All communication routes are blocking and return the service's response; the
        /// unread-messages route ignores its object input.
        /// </summary>
        private static DhRoute RegisterCommunicationRoutes(this DhRoute dhRoute, ICommunicationService communicationService)
        {
            // The first two routes pass CancellationToken.None to Task.Run, which behaves the same
            // as the overloads without a token used by the other three: the scheduled work cannot
            // be cancelled through it.
            return dhRoute
                .BlockingRoute<GetMessagesDto, IEnumerable<MessagesResponseDto>>(
                    domain: GetMessages,
                    work: dto => Task.Run(() => communicationService.GetMessagesAsync(dto), CancellationToken.None).GetAwaiter().GetResult())
                .DescribeRoute(
                    description: "Retrieve filtered messages from the Gematik service",
                    category: RouteCategoryEnum.ServiceMonitoring,
                    communicationService.Describe)
                .BlockingRoute<object, IEnumerable<MessagesResponseDto>>(
                    domain: GetUnreadMessages,
                    work: _ => Task.Run(communicationService.GetUnreadMessagesAsync, CancellationToken.None).GetAwaiter().GetResult())
                .DescribeRoute(
                    description: "Retrieve unread messages from the Gematik service",
                    category: RouteCategoryEnum.ServiceMonitoring,
                    communicationService.Describe)
                .BlockingRoute<GetMessagesForDateDto, IEnumerable<MessagesResponseDto>>(
                    domain: GetMessagesForDate,
                    work: dto => Task.Run(() => communicationService.GetMessagesForDateAsync(dto)).GetAwaiter().GetResult())
                .DescribeRoute(
                    description: "Retrieve messages for date range from the Gematik service",
                    category: RouteCategoryEnum.ServiceMonitoring,
                    communicationService.Describe)
                .BlockingRoute<SendMessageDto, MessagesResponseDto>(
                    domain: SendMessage,
                    work: dto => Task.Run(() => communicationService.SendMessageAsync(dto)).GetAwaiter().GetResult())
                .DescribeRoute(
                    description: "Send a message to the Gematik service",
                    category: RouteCategoryEnum.ServiceMonitoring,
                    communicationService.Describe)
                .BlockingRoute<DeleteMessageDto, DeleteMessageResponseDto>(
                    domain: DeleteMessage,
                    work: dto => Task.Run(() => communicationService.DeleteMessageAsync(dto)).GetAwaiter().GetResult())
                .DescribeRoute(
                    description: "Delete a message on the Gematik service",
                    category: RouteCategoryEnum.ServiceMonitoring,
                    communicationService.Describe);
        }

        /// <summary>
        /// Crypto routes: non-QES signing returns a sequence of SignNonQesResponseDto, and
        /// decryption returns a single DecryptMessageResponseDto, both through the same blocking
        /// bridge.
        /// </summary>
        private static DhRoute RegisterCryptoRoutes(this DhRoute dhRoute, ICryptoService cryptoService)
        {
            return dhRoute
                .BlockingRoute<SignNonQesDto, IEnumerable<SignNonQesResponseDto>>(
                    domain: SignNonQes,
                    work: dto => Task.Run(() => cryptoService.SignNonQesAsync(dto)).GetAwaiter().GetResult())
                .DescribeRoute(
                    description: "Sign data with non-Qes signature",
                    category: RouteCategoryEnum.ServiceMonitoring,
                    cryptoService.Describe)
                .BlockingRoute<DecryptMessageDto, DecryptMessageResponseDto>(
                    domain: DecryptMessage,
                    work: dto => Task.Run(() => cryptoService.DecryptMessageAsync(dto)).GetAwaiter().GetResult())
                .DescribeRoute(
                    description: "Decrypt an encrypted communication message",
                    category: RouteCategoryEnum.ServiceMonitoring,
                    cryptoService.Describe);
        }

        /// <summary>
        /// Telematik routes: reading the Telematik-Id is a blocking route whose object input is
        /// ignored, while setting the configuration is a RouteAction that blocks until
        /// SetConfigurationAsync completes.
        /// </summary>
        private static DhRoute RegisterTelematikRoutes(this DhRoute dhRoute, ITelematikService telematikService)
        {
            // GetTelematikIdAsync takes no argument, so Task.Run receives the method group
            // directly instead of a lambda wrapping a request DTO.
            return dhRoute
                .BlockingRoute<object, TelematikIdResponseDto>(
                    domain: GetTelematikId,
                    work: _ => Task.Run(telematikService.GetTelematikIdAsync).GetAwaiter().GetResult())
                .DescribeRoute(
                    description: "Retrieve the Telematik-Id of the SMCB card",
                    category: RouteCategoryEnum.ServiceMonitoring,
                    telematikService.Describe)
                .RouteAction<TelematikConfigurationDto>(
                    domain: SetConfiguration,
                    work: dto => Task.Run(() => telematikService.SetConfigurationAsync(dto)).GetAwaiter().GetResult())
                .DescribeRoute(
                    description: "Set TI configuration maintained in Stella config",
                    category: RouteCategoryEnum.ServiceMonitoring,
                    telematikService.Describe);
        }
    }
}
