/*
 * Wraps the connector's event service port: each public method gets the shared channel through
 * GetChannel, builds a request carrying a context from the context provider, awaits the call,
 * writes a readable summary of the response status to the trace log, and maps the response into
 * domain models. Subscriptions are registered with a cetp callback address built from
 * configuration or from the host's first IPv4 address. GetHandlesAsync and UnsubscribeAllAsync
 * build on the card and subscription queries in the same class, so they share the same channel and
 * context source.
 */
using Milaro.Functionalities.Exceptions;
using Milaro.Functionalities.Models;
using Milaro.Functionalities.Services.Ti.TiConnector.Domain;
using Milaro.Functionalities.Services.Ti.TiConnector.Infrastructure;
using Milaro.Functionalities.Services.Ti.TiConnector.Interfaces;
using Milaro.Functionalities.Services.Ti.TiConnector.Mappers;
using Microsoft.Extensions.Logging;
using System.Net;
using System.Net.Sockets;
using LanguageExt;
using TiConnector.Communication.Conn.EventService;
using TiConnector.Communication.Conn.EventService.ConnectorServices;
using EventServicePortTypeChannel = TiConnector.Communication.Conn.EventService.EventServicePortTypeChannel;

namespace Milaro.Functionalities.Services.Ti.TiConnector.Services;

public class EventService : IEventService
{
    private readonly ITiConnectorChannelFactory _tiConnectorChannelFactory;
    private readonly ITiContextProvider _contextProvider;
    private readonly ILogger<EventService> _logger;
    /// <summary>
    /// Created on the first GetChannel call and reused by every later call on this instance.
    /// </summary>
    private EventServicePortTypeChannel _channel;
    private readonly MilaRoClientConfig _config;
    
    public EventService(ITiConnectorChannelFactory tiConnectorChannelFactory, ITiContextProvider contextProvider, ILogger<EventService> logger, MilaRoClientConfig config)
    {
        _tiConnectorChannelFactory = tiConnectorChannelFactory;
        _contextProvider = contextProvider;
        _logger = logger;
        _config = config;
    }

    /// <summary>
    /// Returns the cached channel, asking the factory for a new one only while the field is still
    /// null.
    /// </summary>
    private async Task<EventServicePortTypeChannel> GetChannel()
    {
        return _channel ??= await _tiConnectorChannelFactory.CreateCommunicationAsync<EventServicePortTypeChannel>();
    }
    
    /// <summary>
    /// Lists all cards without a type filter, because CardTypeSpecified is left unset; the trace
    /// log gets one line per card with type, handle and holder name.
    /// </summary>
    public async Task<IList<CardInformation>> GetCardsAsync()
    {
        var channel = await GetChannel();
        var getCardsRequest = new GetCardsRequest
        {
            GetCards = new GetCards
            {
                Context = await _contextProvider.GetContextAsync()
            },
        };

        var resp = await channel.GetCardsAsync(getCardsRequest);
        var result = $"Status: {resp.GetCardsResponse.Status.Result}\r\n{string.Join("\r\n", resp.GetCardsResponse.Cards.Select(crd => $"{crd.CardType}: {crd.CardHandle} {crd.CardHolderName}"))}";
        _logger.LogTrace(result);
        
        return resp.GetCardsResponse.Cards.Select(c => c.ToCardInformation()).ToList();
    }

    /// <summary>
    /// A caller-supplied context is used as is; only when it is null is one fetched from the
    /// provider, so callers can query terminals under a context other than the default.
    /// </summary>
    public async Task<IList<TiDeviceInformation>> GetCardTerminalsAsync(ContextType context = null)
    {
        var channel = await GetChannel();
        context ??= await _contextProvider.GetContextAsync();
        var req = new GetCardTerminalsRequest
        {
            GetCardTerminals = new GetCardTerminals
            {
                Context = context
            },
        };

        var resp = await channel.GetCardTerminalsAsync(req);
        var result = $"Status: {resp.GetCardTerminalsResponse.Status.Result}\r\n{string.Join("\r\n", resp.GetCardTerminalsResponse.CardTerminals.Select(trm => $"{trm.Name}: Connected: {trm.Connected} {trm.Slots}"))}";
        _logger.LogTrace(result);
        
        return resp.GetCardTerminalsResponse.CardTerminals.Select(t => t.ToCardTerminalInformation()).ToList();
    }

    public async Task<IList<CardInformation>> GetCardsAsync(CardTypeEnum cardType)
    {
        var channel = await GetChannel();
        var getCardsRequest = new GetCardsRequest
        {
            GetCards = new GetCards
            {
                CardTypeSpecified = true,
                CardType = cardType.ToTiType(),
                Context = await _contextProvider.GetContextAsync()
            },
        };

        var resp = await channel.GetCardsAsync(getCardsRequest);
        var retVal = resp.GetCardsResponse.Cards.Select(c => c.ToCardInformation()).ToList();
        
        var result = $"Status: {resp.GetCardsResponse.Status.Result}\r\n{string.Join("\r\n", resp.GetCardsResponse.Cards.Select(crd => $"{crd.CardType}: {crd.CardHandle} {crd.CardHolderName}"))}";
        _logger.LogTrace(result);

        return retVal;
    }

    /// <summary>
    /// Registers a subscription for the topic and tells the connector to deliver events to this
    /// host's cetp address.
    /// </summary>
    public async Task<Subscription> SubscribeAsync(string topic)
    {
        var channel = await GetChannel();
        var request = new SubscribeRequest
        {
            Subscribe = new Subscribe
            {
                Context = await _contextProvider.GetContextAsync(),
                Subscription = new SubscriptionType
                {
                    EventTo = GetEventToUri(),
                    Topic = topic
                }
            },
        };
        var resp = await channel.SubscribeAsync(request);
        var result = 
            $"Status: {resp.SubscribeResponse.Status.Result}\r\n" +
            $"Error: {resp.SubscribeResponse.Status.Error}\r\n" +
            $"SubscriptionID: {resp.SubscribeResponse.SubscriptionID}";
        _logger.LogTrace(result);

        // The returned subscription is built from the request that was sent, so it carries the
        // topic and EventTo address; the SubscriptionID in the response is only written to the
        // trace log.
        return request.Subscribe.Subscription.ToDomain();
    }

    /// <summary>
    /// Renews all given subscriptions in one request, identified only by their SubscriptionId; the
    /// topics appear only in the log line.
    /// </summary>
    public async Task RenewSubscriptionsAsync(IList<Subscription> subscriptions)
    {
        var channel = await GetChannel();
        var req = new RenewSubscriptionsRequest
        {
            RenewSubscriptions = new RenewSubscriptions
            {
                Context = await _contextProvider.GetContextAsync(),
                SubscriptionID = subscriptions.Select(s => s.SubscriptionId).ToArray()
            }
        };
        
        _logger.LogTrace($"Renewing subscriptions {string.Join(", ", subscriptions.Select(s => $"[Id: {s.SubscriptionId}, Topic: {s.Topic}]"))}");
        var resp = await channel.RenewSubscriptionsAsync(req);
        var result = 
            $"Status: {resp.RenewSubscriptionsResponse.Status.Result}\r\n" +
            $"Error: {resp.RenewSubscriptionsResponse.Status.Error}";
        _logger.LogTrace(result);
    }

    public async Task<IList<Subscription>> GetSubscriptionsAsync()
    {
        var resp = await GetSubscriptionsInternalAsync();
        var result = 
            $"Status: {resp.GetSubscriptionResponse.Status.Result}\r\n" +
            $"Error: {resp.GetSubscriptionResponse.Status.Error}\r\n" +
            $"Subscriptions: \r\n{string.Join("\r\n", resp.GetSubscriptionResponse.Subscriptions.Select(sub => $" - {sub.Topic} - {sub.EventTo} - {sub.TerminationTime} - {sub.SubscriptionID}"))}\r\n";
        _logger.LogTrace(result);

        return resp.GetSubscriptionResponse.Subscriptions.Select(s => s.ToDomain()).ToList();
    }
    
    /// <summary>
    /// Shared by GetSubscriptionsAsync and UnsubscribeAllAsync so both read the raw response, which
    /// still holds the connector's SubscriptionID and Topic fields.
    /// </summary>
    private async Task<GetSubscriptionResponse1> GetSubscriptionsInternalAsync()
    {
        var channel = await GetChannel();
        var getSubscriptionRequest = new GetSubscriptionRequest
        {
            GetSubscription = new GetSubscription
            {
                Context = await _contextProvider.GetContextAsync()
            }
        };

        return await channel.GetSubscriptionAsync(getSubscriptionRequest);
    }

    public async Task UnsubscribeAsync(Subscription subscription)
    {
        var channel = await GetChannel();
        var unsubscribeRequest = new UnsubscribeRequest
        {
            Unsubscribe = new Unsubscribe
            {
                Context = await _contextProvider.GetContextAsync(),
                Item = subscription.SubscriptionId,
                ItemElementName = ItemChoiceType.SubscriptionID
            }
        };

        var resp = await channel.UnsubscribeAsync(unsubscribeRequest);
        var result = 
            $"Status: {resp.UnsubscribeResponse.Status.Result}\r\n" +
            $"Error: {resp.UnsubscribeResponse.Status.Error}";
        _logger.LogTrace(result);
    }

    /// <summary>
    /// Fetches the current subscription list first, then sends one unsubscribe per entry
    /// concurrently; each request fetches its own context.
    /// </summary>
    public async Task UnsubscribeAllAsync()
    {
        var subscriptions = await GetSubscriptionsInternalAsync();
        var channel = await GetChannel();
        var unsubscribes = await Task.WhenAll(subscriptions.GetSubscriptionResponse.Subscriptions.Select(async (sub) =>
        {
            var unsubscribeRequest = new UnsubscribeRequest
            {
                Unsubscribe = new Unsubscribe
                {
                    Context = await _contextProvider.GetContextAsync(),
                    Item = sub.SubscriptionID,
                    ItemElementName = ItemChoiceType.SubscriptionID
                }
            };

            var resp = await channel.UnsubscribeAsync(unsubscribeRequest);
            return $"Unsubscribe\r\n" +
                   $"SubscriptionID: {sub.SubscriptionID}\r\n" +
                   $"Topic: {sub.Topic}\r\n" +
                   $"Status: {resp.UnsubscribeResponse.Status.Result}\r\n" +
                   $"Error: {resp.UnsubscribeResponse.Status.Error}";
        }));
        
        // The per-subscription summaries are logged together only after every call has finished;
        // if any call throws, Task.WhenAll rethrows and nothing is logged.
        _logger.LogTrace(string.Join("\r\n", unsubscribes));
    }

    public async Task<ConnectorStatus> GetResourceInfoAsync()
    {
        var channel = await GetChannel();
        var getResourceInformationRequest = new GetResourceInformationRequest
        {
            GetResourceInformation = new GetResourceInformation
            {
                Context = await _contextProvider.GetContextAsync()
            }
        };
        
        var resp = await channel.GetResourceInformationAsync(getResourceInformationRequest);
        var result = 
            $"Status: {resp.GetResourceInformationResponse.Status.Result}\r\n" +
            $"Error: {resp.GetResourceInformationResponse.Status.Error}\r\n" +
            $"ErrorState: {string.Join(',', resp.GetResourceInformationResponse.Connector.OperatingState.ErrorState.Select(err => err.ErrorCondition))}\r\n" +
            $"ConnectionStatus: {resp.GetResourceInformationResponse.Connector.VPNTIStatus.ConnectionStatus}\r\n";
        _logger.LogTrace(result);

        // Only the VPN TI connection status is carried into ConnectorStatus; the error states are
        // logged but not returned.
        return new ConnectorStatus { VpnStatus = resp.GetResourceInformationResponse.Connector.VPNTIStatus.ConnectionStatus.ToConnectionStatus() };
    }

    /// <summary>
    /// Returns the handle of the first SMC-B card and of the first eGK card in the unfiltered card
    /// list.
    /// </summary>
    public async Task<(string smcB, string egk)> GetHandlesAsync()
    {
        var handles = await GetCardsAsync();
        string smcb = null, egk = null;
        
        foreach( var handle in handles )
        {
            switch (handle.CardType)
            {
                case CardTypeEnum.SMCB:
                    if (smcb == null)
                    {
                        smcb = handle.CardHandle;
                    }
                    break;
                case CardTypeEnum.EGK:
                    if (egk == null)
                    {
                        egk = handle.CardHandle;
                    }
                    break;
            }

            // Stops scanning once both are found; for cards [EGK a, SMCB b, EGK c] the loop ends
            // at b and returns (b, a).
            if (smcb != null && egk != null)
            {
                break;
            }
        }

        // The SMC-B check runs first, so when both card types are missing NoSmcbCardFoundException
        // is thrown.
        if (smcb == null)
        {
            throw new NoSmcbCardFoundException();
        }

        if (egk == null)
        {
            throw new NoEgkCardFoundException();
        }

        return (smcb, egk);
    }

    /// <summary>
    /// Picks the address the connector should send events to: a configured EventIpAddress wins when
    /// it parses, otherwise the first IPv4 address resolved for the local host name.
    /// </summary>
    private IPAddress GetLocalIpAddress()
    {
        var explicitAdapter = _config.TiConnectorConfiguration.EventIpAddress;
        
        if (!string.IsNullOrEmpty(explicitAdapter))
        {
            _logger.LogInformation("Found a configured explicit IP address ('" + explicitAdapter + "') to listen on for events.");
            try
            {
                var parsed = IPAddress.Parse(explicitAdapter);
                _logger.LogInformation($"Parsed explicit IP address to '{parsed}'");
                return parsed;
            }
            catch (Exception e)
            {
                // A parse failure is not fatal; execution continues to the automatic detection
                // below.
                _logger.LogError("Failed to parse explicit IP address. Falling back to find an address automatically: {}", e.Message);
            }
        }

        // IPv6 addresses are skipped, and the order follows the DNS result, so with several IPv4
        // adapters the first one listed is used.
        var ip = Dns.GetHostEntry(Dns.GetHostName()).AddressList.FirstOrDefault(addr => addr.AddressFamily == AddressFamily.InterNetwork);
        if (ip != null)
        {
            return ip;
        }

        // Without any IPv4 address no callback URI can be built, so subscribing fails with this
        // exception.
        var ex = new Exception("No network adapters with IPv4 address found.");
        _logger.LogError("No network adapters with IPv4 address found.");
        throw ex;
    }

    private string GetEventToUri()
    {
        return $"cetp://{GetLocalIpAddress()}:{_config.TiConnectorConfiguration.EventPort}";
    }
}
