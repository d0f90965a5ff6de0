/*
 * Captures Trace output in memory for display. Register adds it to Trace.Listeners, Start switches
 * capture on, and Stop makes writes no-ops while it stays registered. Every captured write and
 * every Clear raises NewTraceEvent so a viewer can reread LogText.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace MilaRo.Common.Diagnostics
{
    public class MemoryTraceListener : TraceListener
    {
        private string logText = string.Empty;

        public event Action NewTraceEvent;
        private bool isStarted;
        private StreamWriter sw;
        private MemoryStream ms;

        public MemoryTraceListener()
        {
            ms = new MemoryStream();
            sw = new StreamWriter(ms);
            isStarted = false;
        }

        public void Register()
        {
            Trace.Listeners.Add(this);
        }

        public void UnRegister()
        {
            Trace.Listeners.Remove(this);
        }

        public void Start()
        {
            isStarted = true;
        }

        public void Stop()
        {
            isStarted = false;
        }

        public void Clear()
        {
            // Locking ms serialises Clear against writers; resetting Position as well as length
            // makes the next write start at offset 0.
            lock (this.ms)
            {
                logText = string.Empty;
                this.ms.Position = 0;
                this.ms.SetLength(0);
            }
            if (NewTraceEvent != null)
            {
                NewTraceEvent();
            }
        }

        public override void Write(string message)
        {
            if (!isStarted)
                return;
            lock (this.ms)
            {
                sw.Write(message);
                // Flushing each time puts the text in ms at once, so LogText sees it.
                sw.Flush();
            }
            if (NewTraceEvent != null)
            {
                NewTraceEvent();
            }
        }

        public override void WriteLine(string message)
        {
            if (!isStarted)
                return;
            lock (this.ms)
            {
                sw.WriteLine(message);
                sw.Flush();
            }
            if (NewTraceEvent != null)
            {
                NewTraceEvent();
            }
        }

        public string LogText
        {
            get
            {
                // Decodes the whole buffer on every read, so the cost grows with the captured
                // text; logText only keeps the last result.
                logText = Encoding.Default.GetString(this.ms.ToArray());
                return logText;
            }
        }
    }
}
