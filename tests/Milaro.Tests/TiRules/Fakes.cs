/*
 * Hand-written fakes for the TI tests; each implements one service interface, returns fixed data
 * or fails on demand, and records what it was asked so tests can assert on the calls. CardChannel
 * stands in for the connector's card-service channel as a DispatchProxy, and ChannelFactory hands
 * it out; UserContext echoes the requested user id. PinStatuses, Terminals and Certificates feed
 * TiDeviceInformationService with PIN states, terminals and cards, and certificate expirations.
 * Members outside a fake's purpose throw NotSupportedException, so an unexpected call fails the
 * test.
 */
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using GematikAdapter.EPrescription.Workflows;
using Milaro.Functionalities.Services.Ti.TiConnector.Domain;
using Milaro.Functionalities.Services.Ti.TiConnector.Infrastructure;
using Milaro.Functionalities.Services.Ti.TiConnector.Interfaces;
using global::TiConnector.Communication.CardService;
using global::TiConnector.Communication.Conn.EventService;
using PinStatus = Milaro.Functionalities.Services.Ti.TiConnector.Domain.PinStatus;

namespace Milaro.Tests.TiRules;

/// <summary>
/// Every call fails with the same exception given to the constructor.
/// </summary>
internal class FailingWorkflows(Exception failure) : IWorkflowFactory
{
    public List<object> Requests { get; } = new();

    public Task<TResult> ExecuteAsync<TResult, TRequest>(TRequest request)
    {
        // The request is recorded before the failure, so a non-empty list shows that the workflow
        // was reached.
        Requests.Add(request);
        // Task.FromException returns a faulted task instead of throwing at once, so the failure
        // surfaces where the caller awaits, as a failed asynchronous call would.
        return Task.FromException<TResult>(failure);
    }
}

/// <summary>
/// Each Guid becomes a workstation entry under its ToString form; the other three strings are fixed
/// values.
/// </summary>
internal class WorkstationConfiguration(params Guid[] workstations) : ITiConnectorConfigurationProvider
{
    /// <summary>
    /// A new configuration object is built on every call.
    /// </summary>
    public Task<TiConnectorConfiguration> GetConfigurationAsync() => Task.FromResult(new TiConnectorConfiguration
    {
        Workstations = workstations.Select(ws => new TiConnectorConfigurationWorkstation(ws.ToString(), "n", "wp", "ip")).ToList()
    });

    public void SetConfiguration(string url, string tenantId, string clientSystemId, string workstationId,
        X509Certificate2 clientCert, X509Certificate2Collection serverCertificates,
        List<TiConnectorConfigurationWorkstation> workstations) => throw new NotSupportedException();
}

// The connector's card service channel: the set PIN status; an unblock is OK with 3 tries left.
public class CardChannel : DispatchProxy
{
    /// <summary>
    /// Set by the test before each call and returned in every status answer.
    /// </summary>
    public global::TiConnector.Communication.CardService.PinStatusEnum PinStatus { get; set; }
    public List<object> Requests { get; } = new();

    /// <summary>
    /// Each call's first argument, the request object, is recorded in call order. Only the status
    /// query and the unblock are answered; any other method name throws. The status answer also
    /// reports "3" tries left.
    /// </summary>
    protected override object Invoke(MethodInfo method, object[] args)
    {
        Requests.Add(args[0]);
        return method.Name switch
        {
            nameof(CardServicePortType.GetPinStatusAsync) => Task.FromResult(new GetPinStatusResponse1
            {
                GetPinStatusResponse = new GetPinStatusResponse
                    { Status = new Status { Result = ResultEnum.OK }, PinStatus = PinStatus, LeftTries = "3" }
            }),
            nameof(CardServicePortType.UnblockPinAsync) => Task.FromResult(new UnblockPinResponse
            {
                UnblockPinResponse1 = new PinResponseType { PinResult = PinResultEnum.OK, LeftTries = "3" }
            }),
            _ => throw new NotSupportedException(method.Name)
        };
    }
}

/// <summary>
/// Any requested channel type gets the same object; the cast throws InvalidCastException if that
/// object does not implement the type.
/// </summary>
internal class ChannelFactory(object channel) : ITiConnectorChannelFactory
{
    public Task<TClientChannel> CreateCommunicationAsync<TClientChannel>() where TClientChannel : System.ServiceModel.IClientChannel =>
        Task.FromResult((TClientChannel)channel);
}

internal class UserContext : ITiContextProvider
{
    /// <summary>
    /// UserId is whatever the caller passes, and null when it passes nothing.
    /// </summary>
    public Task<ContextType> GetContextAsync(string userId = null) => Task.FromResult(new ContextType { UserId = userId });
}

// PIN statuses by "handle pinType"; each query is kept as "handle pinType userId".
internal class PinStatuses(Dictionary<string, Milaro.Functionalities.Services.Ti.TiConnector.Domain.PinStatusEnum> statuses) : ICardService
{
    public List<string> Queries { get; } = new();

    public Task<PinStatus> GetPinStatusAsync(string cardHandle, string pinType, string userId = null)
    {
        // The lock keeps the list consistent if queries arrive concurrently; a null userId formats
        // as empty, which leaves a trailing space.
        lock (Queries) Queries.Add($"{cardHandle} {pinType} {userId}");
        // The lookup key leaves out the user id, and a pair with no entry throws
        // KeyNotFoundException, so a test's dictionary also limits which PINs may be queried.
        return Task.FromResult(new PinStatus { Status = statuses[$"{cardHandle} {pinType}"] });
    }

    public Task<bool> VerifyPinAsync(string cardHandle, string pinType) => throw new NotSupportedException();
    public Task<TiCardPinUnBlockResponse> UnblockCardPinAndSetNewPinAsync(string cardHandle, string pinType) => throw new NotSupportedException();
    public Task<TiChangeCardPinResponse> ChangeCardPinAsync(string cardHandle, string pinType) => throw new NotSupportedException();
}

/// <summary>
/// Both lists are returned as given, with no filtering, so matching cards to terminals is left to
/// the service under test.
/// </summary>
internal class Terminals(IList<TiDeviceInformation> terminals, IList<CardInformation> cards) : IEventService
{
    public Task<IList<TiDeviceInformation>> GetCardTerminalsAsync(ContextType context = null) => Task.FromResult(terminals);
    public Task<IList<CardInformation>> GetCardsAsync() => Task.FromResult(cards);
    public Task<IList<CardInformation>> GetCardsAsync(CardTypeEnum cardType) => throw new NotSupportedException();
    public Task<Subscription> SubscribeAsync(string topic) => throw new NotSupportedException();
    public Task<IList<Subscription>> GetSubscriptionsAsync() => throw new NotSupportedException();
    public Task UnsubscribeAllAsync() => throw new NotSupportedException();
    public Task<ConnectorStatus> GetResourceInfoAsync() => throw new NotSupportedException();
    public Task UnsubscribeAsync(Subscription subscription) => throw new NotSupportedException();
    public Task RenewSubscriptionsAsync(IList<Subscription> subscriptions) => throw new NotSupportedException();
    public Task<(string smcB, string egk)> GetHandlesAsync() => throw new NotSupportedException();
}

internal class Certificates(CertificateExpirationResponse response) : ICertificateService
{
    public Task<CertificateExpirationResponse> GetCertificateExpirationAsync() => Task.FromResult(response);
}
