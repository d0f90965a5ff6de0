/*
 * Keeps one static table of active sessions keyed by session id string, with every access taken
 * under a single static lock. Remove and Clear dispose sessions as they leave the table.
 */
using System.Collections.Generic;
using MilaRo.Common.Diagnostics;

namespace MilaRo.DeviceDiscovery.Core
{
    internal sealed class SessionManager
    {
        private static readonly object objLock = new object();
        private static Dictionary<string, Session> sessions = new Dictionary<string, Session>();
        private const string TAG = "SessionManager";

        public static bool TryGetValue(string sessionId, out Session session)
        {
            lock (objLock)
            {
                // A null sessionId makes the lookup throw ArgumentNullException.
                return sessions.TryGetValue(sessionId, out session);
            }
        }

        public static void Add(string sessionId, Session session)
        {
            lock (objLock)
            {
                // Add throws ArgumentException on an id already present, keeping the existing
                // session.
                sessions.Add(sessionId, session);
            }
        }

        public static bool Remove(string sessionId)
        {

            // Null or empty ids return false before the lock is taken.
            if (string.IsNullOrEmpty(sessionId)) return false;

            lock (objLock)
            {
                if (sessions.ContainsKey(sessionId))
                {
                    // Dispose runs before removal, both under the lock.
                    sessions[sessionId].Dispose();
                    return sessions.Remove(sessionId);
                }

                return false;
            }
        }

        public static void Clear()
        {
            lock (objLock)
            {
                // Every session is disposed before the table is emptied; an exception from one
                // Dispose leaves the table uncleared.
                foreach (KeyValuePair<string, Session> pair in sessions)
                {
                    pair.Value.Dispose();
                }

                sessions.Clear();
            }
        }
    }
}
