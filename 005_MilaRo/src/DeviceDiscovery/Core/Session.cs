/*
 * Base for sessions identified by a string id. Start, OnResponse, OnTimeout and Dispose are all
 * empty virtual hooks here, so a subclass can override only the ones it needs.
 */
using System;

namespace MilaRo.DeviceDiscovery.Core
{
    public abstract class Session : IDisposable
    {
        protected const string TAG = "Session";
        public string SessionId { get; protected set; }

        public Session(string sessionID)
        {
            this.SessionId = sessionID;
        }

        public virtual void Start() { }

        public virtual void OnResponse(object responseInfo) { }
        protected virtual void OnTimeout(object responseInfo)
        {
        }

        public virtual void Dispose()
        {
        }
    }
}
