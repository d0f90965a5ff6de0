/*
 * Reads the eGK's insurance data through the connector's VSD service and passes it on in two ways.
 * ReadVsdAsync gets the SMC-B and eGK handles from the event service, opens a channel and asks for
 * the online check and its receipt. SendVSDInformationToBEAsync unzips each gzip document and
 * posts them with the current bearer token. GetVerificationProofData takes the KVNR from the
 * personal data and returns the proof as Base64.
 */
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using System.Xml.Linq;
using Milaro.Functionalities.Exceptions;
using Milaro.Functionalities.Models;
using Milaro.Functionalities.Services.Ti.TiConnector.Infrastructure;
using Milaro.Functionalities.Services.Ti.TiConnector.Interfaces;
using Microsoft.Extensions.Logging;
using TiConnector.Communication.Vsds.VSDService;

namespace Milaro.Functionalities.Services.Ti.TiConnector.Services;

/// <summary>
/// Reads the insurance data (VSD) of the inserted eGK, authorised by the SMC-B, with an online
/// check so the connector also returns the proof of that check (Pruefungsnachweis).
/// </summary>
public class VsdService : IVsdService
{
    private readonly ITiConnectorChannelFactory _tiConnectorChannelFactory;
    private readonly ITiContextProvider _contextProvider;
    private readonly IEventService _eventService;
    private readonly MilaRoClientConfig _dhcConfig;
    private readonly HttpClient _httpClient;
    private readonly ILogger<VsdService> _logger;

    public VsdService(ITiConnectorChannelFactory tiConnectorChannelFactory, ITiContextProvider contextProvider,
        IEventService eventService, MilaRoClientConfig dhcConfig, HttpClient httpClient, ILogger<VsdService> logger)
    {
        _tiConnectorChannelFactory = tiConnectorChannelFactory;
        _contextProvider = contextProvider;
        _eventService = eventService;
        _dhcConfig = dhcConfig;
        _httpClient = httpClient;
        _logger = logger;
    }

    public async Task<ReadVSDResponse> ReadVsdAsync()
    {
        // The first handle is sent as HpcHandle and the second as EhcHandle, so the order of the
        // tuple from GetHandlesAsync matters.
        var (smcB, egk) = await _eventService.GetHandlesAsync();
        var channel = await _tiConnectorChannelFactory.CreateCommunicationAsync<VSDServicePortTypeChannel>();

        var response = await channel.ReadVSDAsync(new ReadVSDRequest
        {
            ReadVSD = new ReadVSD
            {
                EhcHandle = egk,
                HpcHandle = smcB,
                PerformOnlineCheck = true,
                ReadOnlineReceipt = true,
                Context = await _contextProvider.GetContextAsync()
            }
        });

        return response.ReadVSDResponse;
    }

    /// <summary>
    /// Posts the decompressed VSD documents as JSON to the backend's VSD sink.
    /// </summary>
    public async Task SendVSDInformationToBEAsync(ReadVSDResponse readVsdResponseDto)
    {
        var url = TiHelper.GetBaseUri(_dhcConfig.G3BackendLogConfig.G3BackendLogApiUrl) + "/api/ti/vsdSink";
        // The token is read at each call, so the CurrentToken value at the time of the call is the
        // one sent.
        _httpClient.DefaultRequestHeaders.Authorization =
            new("Bearer", _dhcConfig.CurrentToken);
        // A null section stays null in the JSON instead of failing in Decompress.
        var response = await _httpClient.PostAsJsonAsync(url, new
        {
            PersoenlicheVersichertendaten = Decompress(readVsdResponseDto.PersoenlicheVersichertendaten),
            AllgemeineVersicherungsdaten = Decompress(readVsdResponseDto.AllgemeineVersicherungsdaten),
            GeschuetzteVersichertendaten = Decompress(readVsdResponseDto.GeschuetzteVersichertendaten),
            Pruefungsnachweis = Decompress(readVsdResponseDto.Pruefungsnachweis)
        });
        // A failed post is only logged; the method neither throws nor retries.
        if (!response.IsSuccessStatusCode)
        {
            _logger.LogError("Failed to post VSD information to backend");
        }
    }

    /// <summary>
    /// Data is the insured person's KVNR (Versicherten_ID of the personal data) and Signature is
    /// the proof of the online check, Base64 of its gzip form as the connector returns it.
    /// </summary>
    public async Task<(string Data, string Signature)> GetVerificationProofData()
    {
        var vsd = await ReadVsdAsync();
        // Both parts are needed: the KVNR comes from the personal data and the signature from the
        // proof.
        if (vsd?.PersoenlicheVersichertendaten == null || vsd.Pruefungsnachweis == null)
        {
            throw new VsdOperationException("The connector returned no personal data or no proof of the online check.");
        }

        // First throws if the decompressed XML has no Versicherten_ID element; the name is matched
        // without its namespace.
        var kvnr = XDocument.Parse(TiHelper.DecompressGzip(vsd.PersoenlicheVersichertendaten))
            .Descendants()
            .First(element => element.Name.LocalName == "Versicherten_ID")
            .Value;

        // The proof is Base64 of the bytes as received, still gzip-compressed, unlike the
        // decompressed text sent to the backend.
        return (kvnr, Convert.ToBase64String(vsd.Pruefungsnachweis));
    }

    /// <summary>
    /// Lets absent VSD sections pass through as null.
    /// </summary>
    private static string Decompress(byte[] data) => data == null ? null : TiHelper.DecompressGzip(data);
}
