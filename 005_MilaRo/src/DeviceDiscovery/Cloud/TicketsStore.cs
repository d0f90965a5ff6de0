/*
 * Persists Ticket objects as single strings in a CredStringMap named by
 * Consts.CRED_SETTINGS_PREFIX plus "Tickets", one entry per caller-chosen key. Save packs the
 * ticket as "value&beginTime&ttl", with the time in the sortable "s" format, and Load splits that
 * string on '&' to rebuild it. Clear lists the map's keys and deletes each one. All three methods
 * swallow every exception, so a failed write or delete is silent and a failed read looks like a
 * missing ticket.
 */
using System;
using System.Collections.Generic;
using MilaRo.Common;

namespace MilaRo.DeviceDiscovery.Cloud
{
    public class TicketsStore
    {
        public static void Save(string key,  Ticket ticket)
        {
            try
            {
                var set = new CredStringMap(Consts.CRED_SETTINGS_PREFIX + "Tickets");
                // The "s" format turns the time into a culture-independent, sortable string, so
                // DateTime.Parse in Load can read it back.
                var value = string.Format("{0}&{1}&{2}",ticket.Value, ticket.BeginTime.ToString("s"),ticket.TTL.ToString());
                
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

                Ticket ticket = new Ticket();
                string [] fields = value.Split('&');
                // If the stored string splits into fewer than three parts, indexing fields[1] or
                // fields[2] throws, and the catch below turns that into null.
                if (string.IsNullOrEmpty(fields[0])) return null;
                ticket.Value = fields[0];
                
                if (string.IsNullOrEmpty(fields[1])) return null;
                ticket.BeginTime = DateTime.Parse(fields[1]);
                
                if (string.IsNullOrEmpty(fields[2])) return null;
                // Convert.ToUInt32 throws on negative or non-numeric text, and the catch then
                // returns null.
                ticket.TTL = System.Convert.ToUInt32(fields[2]);

                return ticket;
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
                // The null check means a map that lists no keys leaves nothing to delete.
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
