/*
 * Gathers application-wide constants: settings store names, the device server port, request
 * timeout, fetch count, upload size cap, feature switches, and refresh and timeout intervals.
 */
namespace MilaRo.Common
{
    public sealed class Consts
    {
        public static readonly string APP_REG_ROOT = @"Software\Evritra\MagicShare";
        public static readonly string CRED_SETTINGS_PREFIX = "MagicShare.3.";
        public static readonly string DEVICE_CACHE_SETTINGS = "Devices.3";
        public static readonly string APP_SETTINGS = "Settings.3";

        public const int DEVICE_SERVER_PORT = 9090;

        /// <summary>
        /// Default timeout for ClientBase.Req and PostReq.
        /// </summary>
        public const int HTTP_REQUEST_TIMEOUT = 900;

        public const int DEVICE_FETCH_FILE_COUNT = 100;

        /// <summary>
        /// Equals 2^31, one more than int.MaxValue, so it needs a long.
        /// </summary>
        public const long MAX_SIZE_UPLODE_SUPPORT = 2147483648; // 2G/1K/1K/1K

        /// <summary>
        /// These four switches are plain static fields, not readonly, so code can change them at
        /// run time.
        /// </summary>
        public static bool DebugFeatures = false;

        public static bool SecurityFeatures = true;

        public static bool CloudFeatures = false;

        public static bool LanFeatures = true;

        public static readonly string APP_UPDATE_XML_URL = "https://update-server.example/upgrade/magicshare.xml";

        public static readonly string CLOUD_ACCESS_REALM = "cloud-realm.example";

        public static readonly int CLOUD_DEVICE_REFRESH_INTERVAL = 113000;

        public static readonly int LAN_DEVICE_REFRESH_INTERVAL = 29000; // broadcast iterval

        public static readonly int LAN_DEVICE_OFLFINE_TIMEOUT = 90000; // 3x broadcast ineteval

        public static readonly int RESTART_LAN_NETWORK_LISTENER = 57000;
    }
}
