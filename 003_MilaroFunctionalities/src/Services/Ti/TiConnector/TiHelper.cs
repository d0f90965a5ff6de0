/*
 * Shared static helpers for the connector code: named callback identifiers, readers for three
 * boolean configuration switches, reduction of a URI to scheme, host and non-default port, and a
 * UTF-8 gzip round trip. The identifiers are dotted strings under "tiConnector.onSuccess." or
 * "tiConnector.onError."; only getStatus, announceStatus and refreshStatus have an error
 * counterpart. CompressGzip and DecompressGzip are inverses: text compressed by one comes back
 * unchanged from the other.
 */
using System.IO.Compression;
using System.Text;
using Microsoft.Extensions.Configuration;
using TiConnector.Communication.Conn.EventService;
using TiConnector.Communication.Management;

namespace Milaro.Functionalities.Services.Ti.TiConnector;

public static class TiHelper
{
    /// <summary>
    /// Success and error identifiers are kept as pairs so a caller can report either outcome of the
    /// same operation.
    /// </summary>
    public const string GetStatusFunctionName = "tiConnector.onSuccess.getStatus";
    public const string GetStatusErrorFunctionName = "tiConnector.onError.getStatus";

    public const string AnnounceStatusFunctionName = "tiConnector.onSuccess.announceStatus";
    public const string AnnounceStatusErrorFunctionName = "tiConnector.onError.announceStatus";

    public const string RefreshStatusFunctionName = "tiConnector.onSuccess.refreshStatus";
    public const string RefreshStatusErrorFunctionName = "tiConnector.onError.refreshStatus";

    public const string TestConnectionFunctionName = "tiConnector.onSuccess.testConnection";

    public const string CardInsertedFunctionName = "tiConnector.onSuccess.cardInserted";
    public const string CardRemovedFunctionName = "tiConnector.onSuccess.cardRemoved";

    public const string VerifyPinFunctionName = "tiConnector.onSuccess.verifyPin";

    public const string TiDevicesInformationFunctionName = "tiConnector.onSuccess.tiDevicesInformation";

    public const string TiCardUnblockPinFunctionName = "tiConnector.onSuccess.unblockCardPin";
    public const string TiChangeCardPinFunctionName = "tiConnector.onSuccess.changeCardPin";

    public const string TestWorkstationMappingFunctionName = "tiConnector.onSuccess.testWorkstationMapping";

    //eRx
    public const string AcceptErxFunctionName = "tiConnector.onSuccess.acceptErx";
    public const string RejectErxFunctionName = "tiConnector.onSuccess.rejectErx";
    public const string AbortErxFunctionName = "tiConnector.onSuccess.abortErx";
    public const string CloseErxFunctionName = "tiConnector.onSuccess.closeErx";
    public const string FetchTokensFunctionName = "tiConnector.onSuccess.fetchTokens";
    public const string ReceiptFunctionName = "tiConnector.onSuccess.receipt";

    //QES
    public const string SignQesFunctionName = "tiConnector.onSuccess.signQes";

    //ChargeItem
    public const string ChargeItemAddFunctionName = "tiConnector.onSuccess.chargeItemAdd";
    public const string ChargeItemEditFunctionName = "tiConnector.onSuccess.chargeItemEdit";
    public const string ChargeItemGetFunctionName = "tiConnector.onSuccess.chargeItemGet";

    //KOM-LE
    public const string GetMessagesFunctionName = "tiConnector.onSuccess.getMessages";
    public const string GetUnreadMessagesFunctionName = "tiConnector.onSuccess.getUnreadMessages";
    public const string GetMessagesForDateFunctionName = "tiConnector.onSuccess.getMessagesForDate";
    public const string SendMessageFunctionName = "tiConnector.onSuccess.sendMessage";
    public const string DeleteMessageFunctionName = "tiConnector.onSuccess.deleteMessage";
    public const string SignNonQesFunctionName = "tiConnector.onSuccess.signNonQes";
    public const string DecryptMessageFunctionName = "tiConnector.onSuccess.decryptMessage";
    public const string GetTelematikIdFunctionName = "tiConnector.onSuccess.getTelematikId";


    //Configuration
    public const string SetConfigurationFunctionName = "tiConnector.onSuccess.setConfiguration";

    public const string ReadVsdFunctionName = "tiConnector.onSuccess.readVSD";

    /// <summary>
    /// GetValue&lt;bool&gt; yields false when the key is missing, so Ti stays off unless
    /// configured; a value that is not a valid bool makes the binder throw.
    /// </summary>
    public static bool TiEnabled(IConfiguration configuration)
    {
        return configuration.GetValue<bool>("TiConnectorConfiguration:EnableTi");
    }

    public static bool ConfigurationProviderEnabled(IConfiguration configuration)
    {
        // Same false-when-missing behaviour as TiEnabled, under the ConfigurationProvider section.
        return configuration.GetValue<bool>("TiConnectorConfiguration:ConfigurationProvider:Enabled");
    }

    public static bool ConnectorSimulatorEnabled(IConfiguration configuration)
    {
        return configuration.GetValue<bool>("TiConnectorConfiguration:TiConnector:Simulator");
    }

    public static string GetBaseUri(string input)
    {
        var uri = new Uri(input);
        var baseUri = uri.Scheme + "://" + uri.Host;
        // Uri reports the scheme's default port when none is written, so an explicit default port
        // is also dropped; for schemes other than http and https the port is never appended.
        if ((uri.Scheme == "http" && uri.Port != 80) ||
            (uri.Scheme == "https" && uri.Port != 443))
        {
            baseUri += $":{uri.Port}";
        }

        return baseUri;
    }


    /// <summary>
    /// Inflates the whole payload into memory and decodes it as UTF-8; input that is not valid gzip
    /// throws during CopyTo.
    /// </summary>
    public static string DecompressGzip(byte[] compressedData)
    {
        using var compressedStream = new MemoryStream(compressedData);
        using var gzipStream = new GZipStream(compressedStream, CompressionMode.Decompress);
        using var resultStream = new MemoryStream();
        // CopyTo reads until the gzip stream ends, so the result holds all of the decompressed
        // bytes.
        gzipStream.CopyTo(resultStream);
        return Encoding.UTF8.GetString(resultStream.ToArray());
    }

    public static byte[] CompressGzip(string data)
    {
        var bytes = Encoding.UTF8.GetBytes(data);
        using var resultStream = new MemoryStream();
        // The explicit block matters: GZipStream writes its final block and trailer only when
        // disposed, so ToArray must run after it closes or the output would be truncated.
        // MemoryStream.ToArray still works after the gzip stream has closed the underlying stream.
        using (var gzipStream = new GZipStream(resultStream, CompressionMode.Compress))
        {
            gzipStream.Write(bytes, 0, bytes.Length);
        }
        return resultStream.ToArray();
    }
}
