/*
 * Builds EvritraAccount objects and makes the cloud login calls. Load reads back the id and
 * password that EvritraAccount.Save wrote, and Create assembles an account from values already in
 * hand. Login gets a TGT through FetchTGT and then a UST through CloudHelper.UpdateTicket.
 * FetchTGT posts the credentials with the device account and LocalDevice details, and accepts only
 * an 'lpsutgt' ticket.
 */
using System;
using System.Threading;
using System.Web;

using MilaRo.Common;
using MilaRo.Common.Collection;
using MilaRo.Common.Diagnostics;
using MilaRo.DeviceDiscovery.Core;
using MilaRo.DeviceDiscovery.Utilities;

namespace MilaRo.DeviceDiscovery.Cloud
{
    public static class EvritraAccountHelper
    {
        private const string TAG = "EvritraAccountHelper";
        /// <summary>
        /// Returns null unless both Id and Password are stored, and also when reading throws, since
        /// the exception is swallowed. Tickets are not restored, so Tgt and Ust start null.
        /// </summary>
        public static EvritraAccount Load()
        {
            try
            {
                CredStringMap map = new CredStringMap(Consts.CRED_SETTINGS_PREFIX + "EvritraAccount");
                //
                string id = map.Get("Id");
                string password = map.Get("Password");
                
                if (!string.IsNullOrEmpty(id)
                    && !string.IsNullOrEmpty(password))
                {
                    EvritraAccount la = new EvritraAccount();
                    la.Id = id;
                    la.Password = password;
                    //
                    return la;
                }
            }
            catch { }
            //
            return null;
        }
        public static EvritraAccount Create(string id, string password, Ticket tgt, Ticket ust)
        {
            EvritraAccount la = new EvritraAccount();
            la.Id = id;
            la.Password = password;
            la.Tgt = tgt;
            la.Ust = ust;
            //
            return la;
        }
        /// <summary>
        /// Unlike EvritraAccount.Login, this always fetches new tickets and does not cache them in
        /// TicketsStore. The out values are reset first; on a false return tgt may still hold the
        /// fetched TGT while ust is null.
        /// </summary>
        public static bool Login(string accountId, string accountPassword, DeviceAccount deviceAccount, out Ticket tgt, out Ticket ust, WaitHandle cancelRequested)
        {
            tgt = null;
            ust = null;
            //
            try
            {
                tgt = FetchTGT(accountId, accountPassword, deviceAccount, cancelRequested);
                //
                if (tgt == null)
                    return false;

                if (!string.IsNullOrEmpty(tgt.Error))
                    throw new CloudException(tgt.Error);
               
                //
                ust = CloudHelper.UpdateTicket(tgt, "lpsust", cancelRequested);
                if (ust == null)
                    return false;
                //
                if (!string.IsNullOrEmpty(ust.Error))
                    throw new CloudException(ust.Error);
                
                //
                return true;
            }
            catch (Exception ex)
            {
                Logger.W(TAG, "login error: " + ex.Message);
                throw ex;
            }
        }
        //
        public static Ticket FetchTGT(string accountId, string accountPassword, DeviceAccount deviceAccount, WaitHandle cancelRequested)
        {
            // Requires a non-empty id and password and a device account with an Id.
            Assert.IsFalse(string.IsNullOrEmpty(accountId));
            Assert.IsFalse(string.IsNullOrEmpty(accountPassword));
            //
            Assert.IsTrue(deviceAccount != null);
            Assert.IsTrue(deviceAccount.Id != null);


            string url = string.Format("{0}?email={1}",
                ServiceUrls.USS.evritraAccountGetTgtUrl,
                HttpUtility.UrlEncode(accountId));

            // Only the user name and password are URL-encoded in the form body; the device account
            // and LocalDevice values are inserted as they are.
            LocalDevice ld = LocalDevice.Instance;
			//imsi
            string postData = string.Format(
                "accounttype=email&username={0}&password={1}"
                + "&deviceidtype=sn&deviceid={2}&realm=dcd.realm.example&bindpid={3}&pidpwd={4}"
                + "&lang={5}&devicecategory={6}&devicevendor={7}&devicefamily={8}&devicemodel={9}&source={10}&extrainfo={11}&imsi={12}",
                HttpUtility.UrlEncode(accountId), HttpUtility.UrlEncode(accountPassword),
                deviceAccount.DeviceId, deviceAccount.Id, deviceAccount.Password,
                ld.DeviceLang, ld.DeviceCategory, ld.DeviceVendor, ld.DeviceFamily, ld.DeviceModel, ld.Source, ld.ExtraInfo, ld.DeviceImsi);


            string cloudRes = DiscoveryHttp.CloudPost(url, postData, cancelRequested);
            //
            if (string.IsNullOrEmpty(cloudRes))
            {
                Logger.W(TAG, "fetch TGT failed: CloudPost return nothing");
                return null;
            }
            //
            LoginResponse loginResponse = XmlUilities.ReadXml<LoginResponse>(cloudRes);

            // A reply with no ticket, or with a ticket whose Name is not exactly 'lpsutgt', is
            // logged and returns null; a ticket carrying an Error throws.
            if (loginResponse == null 
                || loginResponse.Ticket == null 
                || 0 != string.Compare(loginResponse.Ticket.Name, "lpsutgt"))
            {
                Logger.W(TAG, "fetch TGT failed: invalid response");
                return null;
            }
            //
            if (!string.IsNullOrEmpty(loginResponse.Ticket.Error))
                    throw new CloudException(loginResponse.Ticket.Error);
            
            //
            return loginResponse.Ticket;
        }
    }
}
