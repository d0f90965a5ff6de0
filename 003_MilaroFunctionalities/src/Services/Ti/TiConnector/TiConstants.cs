/*
 * String identifiers for the tiConnector function domain. They hold a default user id and the
 * names used for status, connection tests, card insert and remove events, PIN handling, device
 * information, workstation mapping, e-prescription steps, charge items, messaging, signing,
 * decryption, telematik id, configuration and VSD reading.
 */
namespace Milaro.Functionalities.Services.Ti.TiConnector;

public static class TiConstants
{
    /// <summary>
    /// The default user id is the string "0", not an integer.
    /// </summary>
    public const string DefaultUserId = "0";
    /// <summary>
    /// The domain name; every other constant except DefaultUserId is a camelCase name.
    /// </summary>
    public const string FunctionDomain = "tiConnector";
    public const string StatusFunction = "getStatus";
    public const string AnnounceStatusFunction = "announceStatus";
    public const string RefreshStatusFunction = "refreshStatus";
    public const string TestConnectionFunction = "testConnection";
    public const string CardInsertedFunction = "cardInserted";
    public const string CardRemovedFunction = "cardRemoved";
    public const string VerifyPinFunction = "verifyPin";
    public const string TiDevicesInformationFunction = "tiDevicesInformation";
    public const string TiCardUnblockPinFunction = "unblockCardPin";
    public const string TiChangeCardPinFunction = "changeCardPin";
    public const string TestWorkstationMappingFunction = "testWorkstationMapping";
    /// <summary>
    /// From here on the identifiers drop the Function suffix, but their values keep the same
    /// camelCase form.
    /// </summary>
    public const string AcceptErx = "acceptErx";
    public const string RejectErx = "rejectErx";
    public const string AbortErx = "abortErx";
    public const string CloseErx = "closeErx";
    public const string FetchTokens = "fetchTokens";
    public const string Receipt = "receipt";
    /// <summary>
    /// QES and non-QES signing have separate names; see SignNonQes below.
    /// </summary>
    public const string SignQes = "signQes";
    public const string ChargeItemAdd = "chargeItemAdd";
    public const string ChargeItemEdit = "chargeItemEdit";
    public const string ChargeItemGet = "chargeItemGet";
    public const string GetMessages = "getMessages";
    public const string GetUnreadMessages = "getUnreadMessages";
    public const string GetMessagesForDate = "getMessagesForDate";
    public const string SendMessage = "sendMessage";
    public const string DeleteMessage = "deleteMessage";
    public const string SignNonQes = "signNonQes";
    public const string DecryptMessage = "decryptMessage";
    public const string GetTelematikId = "getTelematikId";
    public const string SetConfiguration = "setConfiguration";
    /// <summary>
    /// The value uses uppercase VSD, unlike the identifier's Vsd.
    /// </summary>
    public const string ReadVsdFunction = "readVSD";
}
