/*
 * Holds an account id and password with two tickets, the TGT and the UST. Save persists the
 * credentials in a CredStringMap, and TicketsStore caches the tickets under 'USER.TGT' and
 * 'USER.ST'. Login reuses unexpired cached tickets and fetches new ones only when needed: the TGT
 * through EvritraAccountHelper, the UST through CloudHelper. UpdateST later refreshes the UST from
 * the held TGT.
 */
using System;
using System.Threading;

using MilaRo.Common;
using MilaRo.Common.Diagnostics;
using MilaRo.Common.Collection;
using MilaRo.DeviceDiscovery.Utilities;
using MilaRo.DeviceDiscovery.Core;

namespace MilaRo.DeviceDiscovery.Cloud
{
    /// <summary>
    /// EvritraAccount of the device
    /// </summary>
    public sealed class EvritraAccount
    {
        private const string TAG = "EvritraAccount";

        public string Id { get; internal set; }
        public string Password { get; internal set; }

        public Ticket Tgt { get; internal set; }
        public Ticket Ust { get; internal set; }

        internal EvritraAccount() { }

        /// <summary>
        /// Wipes credentials and cached tickets, then Save deletes the stored Id and Password
        /// because they are now empty.
        /// </summary>
        public void Clear()
        {
            Id = null;
            Password = null;
            //
            Tgt = null;
            Ust = null;
            // 
            TicketsStore.Clear();
            //
            Save();
        }
        public bool IsEmpty()
        {
            return string.IsNullOrEmpty(Id) || string.IsNullOrEmpty(Password);
        }
        //
        public bool Login(DeviceAccount deviceAccount, WaitHandle cancelRequested)
        {
            // The device account must log in first. Tgt and Ust are assigned only after both
            // tickets are in hand, so a false return or an exception leaves the old values.
            Assert.IsFalse(IsEmpty());
            //
            try
            {
                // 
                if (!deviceAccount.Login())
                {
                    Logger.W(TAG, "pid account login fail");
                    return false;
                }
                // Step3. Tickets
                Ticket tgt = TicketsStore.Load("USER.TGT");
                if (tgt == null || Helper.IsExpired(tgt.BeginTime, tgt.TTL))
                {
                    // 
                    tgt = EvritraAccountHelper.FetchTGT(Id, Password, deviceAccount, cancelRequested);
                    if (tgt == null)
                        return false;
                    //
                    if (!string.IsNullOrEmpty(tgt.Error))
                        throw new CloudException(tgt.Error);
                    // save TGT
                    TicketsStore.Save("USER.TGT", tgt);
                }
                // The UST is taken from whichever TGT is current, cached or just fetched.
                Ticket ust = TicketsStore.Load("USER.ST");
                if (ust == null || Helper.IsExpired(ust.BeginTime, ust.TTL))
                {
                    //
                    ust = CloudHelper.UpdateTicket(tgt, "lpsust", cancelRequested);
                    if (ust == null)
                        return false;

                    if (!string.IsNullOrEmpty(ust.Error))
                        throw new CloudException(ust.Error);

                    TicketsStore.Save("USER.ST", ust);
                }

                // Success
                Tgt = tgt;
                Ust = ust;
                return true;
            }
            catch (Exception ex)
            {
                Logger.W(TAG, "login error: " + ex.Message);
                throw ex;
            }
        }
        /// <summary>
        /// Returns true without any request when there are no credentials or no TGT. Otherwise
        /// returns true for any non-null reply and false on an exception.
        /// </summary>
        public bool Logout()
        {
            //
            if (IsEmpty())
                return true;

            if(Tgt == null)
                return true;
            //
            string url = string.Format(
                "{0}?lpsutgt={1}&source={2}&lang={3}",
                ServiceUrls.USS.lenovoaccountLogoutUrl,
                Tgt.Value,
                LocalDevice.Instance.Source, LocalDevice.Instance.DeviceLang);

            try
            {
                string cloudRes = DiscoveryHttp.CloudPost(url, null, 300, null, null);
                //
                return null != cloudRes;
            }
            catch (Exception ex)
            {
                Logger.W(TAG, "logout failed: " + ex.ToString());
                return false;
            }
        }
        //
        public void Save()
        {
            try
            {
                // The key prefix ends in TAG, which must stay 'EvritraAccount' for
                // EvritraAccountHelper.Load to find these values. Tickets are not written here.
                CredStringMap map = new CredStringMap(Consts.CRED_SETTINGS_PREFIX + TAG);
                //
                if (string.IsNullOrEmpty(Id))
                    map.Delete("Id");
                else
                    map.Set("Id", Id);
                if (string.IsNullOrEmpty(Password))
                    map.Delete("Password");
                else
                    map.Set("Password", Password);
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, so callers can't tell that a save failed.
                Logger.E(TAG, "save account failed:{0}", ex);
            }
        }


        
        public void UpdateST(WaitHandle cancelRequested)
        {
            // Needs a TGT from Login or Create. The UST is refreshed only when it is missing or
            // expired, and a failed refresh throws instead of returning false as Login does.
            Assert.NotNull(Tgt);
            //
            if (Ust == null || Helper.IsExpired(Ust.BeginTime, Ust.TTL))
            {
                //
                Ticket ust = CloudHelper.UpdateTicket(Tgt, "lpsust", cancelRequested);
                if (ust == null)
                    throw new CloudException("fetch ust fail");

                if (!string.IsNullOrEmpty(ust.Error))
                    throw new CloudException(ust.Error);

                Ust = ust;
                //
                TicketsStore.Save("USER.ST", ust);
            }
        }
    }
}
