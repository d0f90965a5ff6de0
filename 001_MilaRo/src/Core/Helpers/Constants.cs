/*
 * Shared string constants: websocket and HTTP endpoint paths, a transport id key, localization
 * codes, HTTP header names, and config and client file names along with their new and backup
 * variants.
 */
namespace Milaro.Core.Helpers;

public static class Constants
{
    /// <summary>
    /// Both endpoint paths are relative and have no leading slash.
    /// </summary>
    public const string MilaroWebsocketEndpoint = "api/milaro/v1";
    public const string MilaroHttpEndpoint = "internal/milaro/v1";

    public const string TransportIdKey = "transportId";

    public const string LocalizationCodeIta = "ITA";
    public const string LocalizationCodeDeu = "DEU";

    public const string AesPassphrase = "<AES_PASSPHRASE>";
    public const string Salt = "<SALT>";
    
    // Http headers constants
    public const string AuthorizationHeader = "Authorization";
    public const string ContentType = "Content-Type";
    public const string ApplicationZip = "application/zip";
    
    // File names and paths
    public const string ConfigDirectory = "config";
    public const string AuthenticationConfigFile = "authentication.json";
    public const string UpdateConfigFile = "update-config.json";
    public const string ReplicaIdKey = "ReplicaId";
    public const string DhcBatchName = "DHC.bat";
    public const string DhcManifestName = "MANIFEST";
    public const string NewFileExt = ".new";
    public const string BackupFileExt = ".bck";
    /// <summary>
    /// These names are built by concatenation at compile time. For example, DhcBatchName plus
    /// NewFileExt gives "DHC.bat.new" and the backup form gives "DHC.bat.bck", and the manifest
    /// names follow the same pattern. Changing a base name or an extension changes every name
    /// derived from it.
    /// </summary>
    public const string DhcBatchNewVersionName = DhcBatchName + NewFileExt;
    public const string DhcBatchBackupName = DhcBatchName + BackupFileExt;
    public const string DhcNewManifestName = DhcManifestName + NewFileExt;
    public const string DhcBackupManifestName = DhcManifestName + BackupFileExt;

}
