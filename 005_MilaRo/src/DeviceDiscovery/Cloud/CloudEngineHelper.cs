/*
 * Turns three cloud account steps into single calls: registering the local device for a device
 * account, logging a user account in for that device account, and fetching a ticket by password.
 * The first two turn a false helper result into an exception, log any exception under TAG and
 * rethrow it. The third signals an empty or unreadable reply by returning null.
 */
using System;
using System.Threading;
using System.Web;
using MilaRo.DeviceDiscovery.Interface;
using MilaRo.Common;
using MilaRo.Common.Diagnostics;
using MilaRo.DeviceDiscovery.Core;

namespace MilaRo.DeviceDiscovery.Cloud
{
    public static class CloudEngineHelper
    {
        private const string TAG = "CloudEngineHelper";

        /// <summary>
        /// Needs a non-null device whose Info.DeviceId passes Assert.NotNEWS; Register fills in pid
        /// and accountToken, and the DeviceAccount is built from those two plus that same device
        /// id.
        /// </summary>
        public static DeviceAccount RegisterDeviceAccount(LocalDevice ld, WaitHandle cancelRequested)
        {
            Assert.NotNull(ld, null);
            Assert.NotNEWS(ld.Info.DeviceId, null);

            try
            {
                string pid, accountToken;
                if (!DeviceAccountHelper.Register(ld, out pid, out accountToken, cancelRequested))
                    throw new Exception("register device account failed");

                return DeviceAccountHelper.Create(pid, accountToken, ld.Info.DeviceId);
            }
            catch (Exception e)
            {
                Logger.E(TAG, "create device account failed: {0}", e);
                throw e;
            }
        }

        /// <summary>
        /// Login fills in two tickets, tgt and pt; pt is then used to report the device account as
        /// OFFLINE before the account object is built. If that status call throws, no account is
        /// returned.
        /// </summary>
        public static EvritraAccount VerifyEvritraAccount(
            string accountId, string accountPassword,
            LocalDevice ld, DeviceAccount deviceAccount, WaitHandle cancelRequested)
        {
            Assert.NotNEWS(accountId, null); 
            Assert.NotNEWS(accountPassword, null);
            Assert.NotNull(ld, null);
            Assert.NotNull(deviceAccount, null);

            try
            {
                Ticket tgt, pt;
                if (!EvritraAccountHelper.Login(accountId, accountPassword, deviceAccount, out tgt, out pt, cancelRequested))
                    throw new CloudException(ResultCode.EVRITRA_ACCOUNT_LOGIN_FAIL.ToString());

                // The group id is the Windows user domain name of the running process, not a value
                // taken from the account.
                string groupId = System.Environment.UserDomainName;
                EldeTiaAccount.SetDeviceStatus(groupId, pt, deviceAccount.Id, DEVICE_EVENT.OFFLINE, false, cancelRequested);
                return EvritraAccountHelper.Create(accountId, accountPassword, tgt, pt);
            }
            catch (Exception e)
            {
                Logger.E(TAG, "login failed and result = {0}", e);
                throw e;
            }
        }

        /// <summary>
        /// Puts the account in the email query parameter and the rest in a form body; only the
        /// password and account are URL-encoded, while the device fields, device id and realm go in
        /// as given. An empty reply or one without parsed tickets gives null. Otherwise only the
        /// first ticket is read, and a non-empty Error in it becomes a CloudException with that
        /// text.
        /// </summary>
        public static Ticket FetchSTByPwd(string lenovoaccount, string password, DeviceAccount deviceAccount, string realm)
        {
            Assert.IsFalse(String.IsNullOrEmpty(lenovoaccount), null);
            Assert.IsFalse(String.IsNullOrEmpty(password), null);

            string url = String.Format("{0}?email={1}",
                ServiceUrls.USS.lenovoaccountGetStByPwdUrl, HttpUtility.UrlEncode(lenovoaccount));

            LocalDevice ld = LocalDevice.Instance;
            string postData = String.Format("password={0}&lang={1}&devicecategory={2}&devicevendor={3}&devicefamily={4}&devicemodel={5}&source={6}&extrainfo={7}&imsi={8}&username={9}&deviceidtype=sn&deviceid={10}&realm={11}&accounttype=email",
                HttpUtility.UrlEncode(password), ld.DeviceLang, ld.DeviceCategory, ld.DeviceVendor, ld.DeviceFamily, ld.DeviceModel, ld.Source, ld.ExtraInfo, ld.DeviceImsi, HttpUtility.UrlEncode(lenovoaccount), deviceAccount.DeviceId, realm);
            try
            {
                string response = Utilities.DiscoveryHttp.CloudPost(url, postData, 300);
                if (String.IsNullOrEmpty(response))
                    return null;

                ST st = XmlUilities.ReadXml<ST>(response);
                if (st == null || st.Tickets == null)
                    return null;

                if (!String.IsNullOrEmpty(st.Tickets[0].Error))
                {
                    throw new CloudException(st.Tickets[0].Error);
                }

                return st.Tickets[0];
            }
            catch (Exception e)
            {
                throw e;
            }
        }

    }
}
