/*
 * Renews or gets a ticket from the account cloud service. UpdateTicket picks the URL from the
 * ticket name. 'lpstgt' and 'lpsutgt' go to the TGT update URL, while 'lpsst' and 'lpsust' go to
 * the ST URL with a realm added; any other name returns null. It posts the device source and
 * language, then reads the XML reply as a LoginResponse for the first two names or as an ST for
 * the last two.
 */
using System;
using System.Threading;

using MilaRo.Common;
using MilaRo.Common.Collection;
using MilaRo.Common.Diagnostics;

using MilaRo.DeviceDiscovery.Utilities;
using MilaRo.DeviceDiscovery.Core;

namespace MilaRo.DeviceDiscovery.Cloud
{
    public sealed class CloudHelper
    {
        private const string TAG = "CloudHelper";

        // ticketName: {"lpstgt" | "lpsutgt" | "lpsst" | "lpsust"}
        public static Ticket UpdateTicket(Ticket tgt, string ticketName, WaitHandle cancelRequested = null)
        {
            // The given ticket's Value goes into every URL, so tgt must not be null.
            Assert.IsTrue(tgt != null);
            //
            string url = null;
            switch (ticketName)
            {
                case "lpstgt":
                    url = string.Format("{0}?lpstgt={1}", ServiceUrls.USS.updateTgtUrl, tgt.Value);
                    break;
                case "lpsutgt":
                    url = string.Format("{0}?lpsutgt={1}", ServiceUrls.USS.updateTgtUrl, tgt.Value);
                    break;
                case "lpsst":
                    url = string.Format("{0}?lpstgt={1}&realm=pushservice.realm.example", ServiceUrls.USS.GetStUrl, tgt.Value);
                    break;
                case "lpsust":
                    url = string.Format("{0}?lpsutgt={1}&realm=dcd.realm.example", ServiceUrls.USS.GetStUrl, tgt.Value);
                    break;
                default:
                    return null;
            }
            //
            string postData = string.Format(
                "source={0}&lang={1}",
                LocalDevice.Instance.Source, LocalDevice.Instance.DeviceLang);
            //
            try
            {
                // A null or empty reply returns null, while a ticket carrying an Error throws
                // CloudException. Callers thus see null for no answer and an exception for a
                // refusal.
                string cloudResponse = DiscoveryHttp.CloudPost(url, postData, cancelRequested);
                //
                if (string.IsNullOrEmpty(cloudResponse))
                    return null;
                //
                switch (ticketName)
                {
                    case "lpstgt":
                    case "lpsutgt":
                        LoginResponse loginResponse = XmlUilities.ReadXml<LoginResponse>(cloudResponse);
                        if (loginResponse == null || loginResponse.Ticket == null)
                            return null;
                        //
                        if (!string.IsNullOrEmpty(loginResponse.Ticket.Error))
                            throw new CloudException(loginResponse.Ticket.Error);
                        //
                        return loginResponse.Ticket;
                    case "lpsst" :
                    case "lpsust":
                        // Only the first ticket of the ST reply is used.
                        ST stResponse = XmlUilities.ReadXml<ST>(cloudResponse);
                        if (stResponse == null || stResponse.Tickets[0] == null)
                            return null;
                        if (!string.IsNullOrEmpty(stResponse.Tickets[0].Error))
                            throw new CloudException(stResponse.Tickets[0].Error);
                        return stResponse.Tickets[0];
                        
                }
                
                return null;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
