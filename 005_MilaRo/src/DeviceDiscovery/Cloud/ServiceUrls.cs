/*
 * Keeps the base addresses of three cloud services and builds their endpoint URLs from them.
 * LocateAllUrls runs LocateUrls for each service. LocateUrls first applies any base address cached
 * in _settings, then asks the service locator for a fresh one when there is none or it has
 * expired. The answer is cached with an expiry and written into the nested class's baseUrl. The
 * endpoint properties concatenate baseUrl on every read, so they reflect the latest located
 * address and fall back to the built-in defaults until one is found.
 */
using System;
using System.Web;
using System.Xml.Serialization;


using MilaRo.Common;
using MilaRo.Common.Http;
using MilaRo.Common.Diagnostics;
using MilaRo.DeviceDiscovery.Interface;
using MilaRo.DeviceDiscovery.Utilities;

namespace MilaRo.DeviceDiscovery.Cloud
{
    public sealed class ServiceUrls
    {
        private const string TAG = "ServiceUrls";

        // Note: Don't let the url in this string ends with "/" except root domain name.
        public const string SERVICE_LOCATOR_URL = "https://lds.devicecloud.example/addr/1.0/query";//-->interface of API URL

        /// <summary>
        /// Holds two entries per service, "&lt;DisplayName&gt;.BaseUrl" and
        /// "&lt;DisplayName&gt;.ExpireTime", both stored as strings.
        /// </summary>
        private static Settings _settings = new Settings("ServiceUrls");

        /// <summary>
        /// A null or empty key throws ArgumentNullException. Otherwise it sends a GET with sid set
        /// to the key and a limit argument of 10, returns null for an empty reply and else
        /// deserializes a Services document.
        /// </summary>
        private static Services Locate(string key)
        {
            if (String.IsNullOrEmpty(key))
            {
                throw new ArgumentNullException();
            }

            string url = string.Format("{0}?sid={1}&didt=sn", SERVICE_LOCATOR_URL, key);
            string response = Utilities.DiscoveryHttp.CloudGet(url, 10);
            if (String.IsNullOrEmpty(response))
                return null;

            return XmlUilities.ReadXml<Services>(response);
        }

        /// <summary>
        /// Services are located in the fixed order DC, USS, Push, and the first failure returns
        /// false at once, so the remaining services keep whatever base address they already had.
        /// </summary>
        public static bool LocateAllUrls()
        {
            if (!LocateUrls(ServiceUrls.DC.DisplayName, ServiceUrls.DC.ServiceIdentifier))
                return false;

            if (!LocateUrls(ServiceUrls.USS.DisplayName, ServiceUrls.USS.ServiceIdentifier))
                return false;
            
            if (!LocateUrls(ServiceUrls.Push.DisplayName, ServiceUrls.Push.ServiceIdentifier))
                return false;

            return true;
        }

        private static bool LocateUrls(string servicDisplayName, string serviceIdentifier)
        {
            string baseUrl = _settings.Get(servicDisplayName + ".BaseUrl");
            // Defaulting to now means a missing or unparsable stored time counts as expired,
            // because the check below compares it against a later or equal DateTime.Now.
            DateTime expireTime = DateTime.Now;
            try
            {
                expireTime = DateTime.Parse(_settings.Get(servicDisplayName + ".ExpireTime"));
            }
            catch
            {

            }

            // The cached address is applied even when expired, so if the refresh below fails the
            // service keeps using the stale cached value.
            if (!String.IsNullOrEmpty(baseUrl))
            {
                switch (servicDisplayName)
                {
                    case DC.DisplayName:
                        DC.baseUrl = baseUrl;
                        break;
                    case USS.DisplayName:
                        USS.baseUrl = baseUrl;
                        break;
                    case Push.DisplayName:
                        Push.baseUrl = baseUrl;
                        break;
                }
            }

            // A refresh happens when no address is stored at all or the stored expiry has passed;
            // a stored empty string is not null and is only refreshed once it expires.
            if (baseUrl == null || expireTime <= DateTime.Now)
            {
                try
                {
                    Services services = Locate(serviceIdentifier);
                    // Rejects a missing result, an empty Service list, an empty Address list or an
                    // empty first address, logging the service id and reporting failure.
                    if (services == null || services.ServiceAddress.Length == 0 || services.ServiceAddress[0].Address.Length == 0
                        || String.IsNullOrEmpty(services.ServiceAddress[0].Address[0]))
                    {
                        Logger.W(TAG, "can't locate service url for: " + serviceIdentifier);
                        return false;
                    }

                    // Only the first address of the first Service element is used.
                    baseUrl = services.ServiceAddress[0].Address[0];
                    // Ttl is read as seconds: for a Ttl of "3600" the entry expires one hour from
                    // now. A non-numeric Ttl makes Convert.ToInt32 throw, which the catch below
                    // turns into a false result.
                    expireTime = DateTime.Now.Add(new TimeSpan(0, 0, Convert.ToInt32(services.Ttl)));

                    _settings.Set(servicDisplayName + ".BaseUrl", baseUrl);
                    _settings.Set(servicDisplayName + ".ExpireTime", expireTime.ToString());

                    // The switch matches on the DisplayName constants; a name not listed still
                    // gets its settings written but changes no base address.
                    switch (servicDisplayName)
                    {
                        case DC.DisplayName:
                            DC.baseUrl = baseUrl;
                            break;
                        case USS.DisplayName:
                            USS.baseUrl = baseUrl;
                            break;
                        case Push.DisplayName:
                            Push.baseUrl = baseUrl;
                            break;
                    }
                }
                catch (Exception e)
                {
                    Logger.W(TAG, "can't locate service url for: " + serviceIdentifier + ", e=" + e.ToString());
                    return false;
                }
            }

            return true;
        }

        //Service for discovery center

        public sealed class DC
        {
            /// <summary>
            /// DisplayName is the settings key prefix and switch label, and ServiceIdentifier is
            /// the sid sent to the locator.
            /// </summary>
            public const string DisplayName = "Discover";
            public const string ServiceIdentifier = "rdcd001";
            public const int DetectDeviceTimeoutSeconds = 10;

            /// <summary>
            /// Internal so LocateUrls can overwrite it; the value here is used until a location
            /// succeeds.
            /// </summary>
            internal static string baseUrl = "http://203.0.113.46/dcdd/";

            /// <summary>
            /// For a located base B, this yields B followed by "1.0/checkin"; the other properties
            /// follow the same pattern.
            /// </summary>
            public static string checkinUrl
            {
                get
                {
                    return ServiceUrls.DC.baseUrl + "1.0/checkin";
                }
            }

            public static string sendMesageUrl
            {
                get
                {
                    return ServiceUrls.DC.baseUrl + "1.0/sendmsg";
                }
            }

            public static string listDevicesUrl
            {
                get
                {
                    return ServiceUrls.DC.baseUrl + "1.0/listdevices";
                }
            }
            public static string updatePTUrl
            {
                get
                {
                    return ServiceUrls.DC.baseUrl + "1.0/updatept";
                }
            }

            public static string checkoutUrl
            {
                get
                {
                    return ServiceUrls.DC.baseUrl + "1.0/checkout";
                }
            }
        }

        //Service for push message, include logon/logout...
        public sealed class Push
        {
            public const string DisplayName = "Push";
            public const string ServiceIdentifier = "rpsb001";
            public const int MinSenconds = 90;
            public const int MaxSenconds = 90;
            public const int TicketTimeoutOffset = 60;
            internal static string baseUrl = "http://psb.devicecloud.example/";

            public static string PollUrl
            {
                get
                {
                    return ServiceUrls.Push.baseUrl + "pushservice/2.0/poll";
                }
            }

            public static string GetPTUrl
            {
                get
                {
                    return ServiceUrls.Push.baseUrl + "pushservice/2.0/gettickets";
                }
            }

        }
        //Service for user management 
        public sealed class USS
        {
            public const string DisplayName = "User";
            public const string ServiceIdentifier = "russ001";
            internal static string baseUrl = "https://uss.devicecloud.example/";

            public static string newDeviceAccountUrl
            {
                get
                {
                    return ServiceUrls.USS.baseUrl + "accounts/1.2/pid/new";
                }
            }

            public static string evritraAccountGetTgtUrl
            {
                get
                {
                    return ServiceUrls.USS.baseUrl + "authen/1.2/tgt/user/get";
                }
            }

            /// <summary>
            /// Produces the same path as GetStUrl below.
            /// </summary>
            public static string lenovoaccountGetStByTgtUrl
            {
                get
                {
                    return ServiceUrls.USS.baseUrl + "authen/1.2/st/get";
                }
            }
            public static string lenovoaccountGetStByPwdUrl
            {
                get
                {
                    return ServiceUrls.USS.baseUrl + "authen/1.2/st/user/getbypwd";
                }
            }

            public static string lenovoaccountLogoutUrl
            {
                get
                {
                    return ServiceUrls.USS.baseUrl + "authen/1.2/clientlogout";
                }
            }

            public static string pidaccountGetTgtUrl
            {
                get
                {
                    return ServiceUrls.USS.baseUrl + "authen/1.2/tgt/pid/get";
                }
            }

            public static string GetStUrl
            {
                get
                {
                    return ServiceUrls.USS.baseUrl + "authen/1.2/st/get";
                }
            }

            public static string updateTgtUrl
            {
                get
                {
                    return ServiceUrls.USS.baseUrl + "authen/1.2/tgt/renew";
                }
            }
        }
    }
}
