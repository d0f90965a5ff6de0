using System;
using System.Collections.Generic;
using MilaRo.Common;

namespace MilaRo.DeviceDiscovery.Cloud
{
    public class TicketsStore
    {
        public static void Save(string key,  Ticket tgt)
        {
            try
            {
                var set = new CredStringMap(Consts.CRED_SETTINGS_PREFIX + "Tickets");
                var value = string.Format("{0}&{1}&{2}",tgt.Value, tgt.BeginTime.ToString("s"),tgt.TTL.ToString());
                
                set.Set(key, value);
            }
            catch (Exception)
            {
            }
        }

        public static Ticket Load(string key)
        {
            try
            {
                var set = new CredStringMap(Consts.CRED_SETTINGS_PREFIX + "Tickets");
                var value = set.Get(key);
                if (string.IsNullOrEmpty(value)) return null;

                Ticket tgt = new Ticket();
                string [] arry = value.Split('&');
                if (string.IsNullOrEmpty(arry[0])) return null;
                tgt.Value = arry[0];
                
                if (string.IsNullOrEmpty(arry[1])) return null;
                tgt.BeginTime = DateTime.Parse(arry[1]);
                
                if (string.IsNullOrEmpty(arry[2])) return null;
                tgt.TTL = System.Convert.ToUInt32(arry[2]);

                return tgt;
            }
            catch (Exception)
            {
            }
            return null;
        }

        public static void Clear()
        {
            try
            {
                CredStringMap set = new CredStringMap(Consts.CRED_SETTINGS_PREFIX + "Tickets");
                string[] keys = set.List();
                if (keys != null)
                {
                    foreach (var key in keys)
                    {
                        set.Delete(key);
                    }
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
