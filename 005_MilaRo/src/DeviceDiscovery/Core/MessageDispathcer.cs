/*
 * Queues incoming Message objects and hands them, one at a time, to subscribers of
 * NewMessageArriveEvent on one background thread. Callers of Append enqueue under a lock on the
 * instance and set _newMessageArriveEvent. The worker thread started by Start waits on that event
 * and on _stopRequestEvent. It takes the whole queue in one locked step and then raises the event
 * for each message outside the lock. Stop sets the stop event, which ends the loop at the next
 * wait or before the next message of the current batch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using MilaRo.Common.Diagnostics;

namespace MilaRo.DeviceDiscovery.Core
{
    public sealed class MessageDispathcer
    {
        private const String TAG = "MessageDispatcher";

        public event EventHandler<NewMessageArriveEventArgs> NewMessageArriveEvent;

        private Queue<Message> _messages = null;
        private Thread _handlerThd = null;
        /// <summary>
        /// Shared instance returned by Instance, created on the first read of that property.
        /// </summary>
        private static MessageDispathcer _instance;
        private ManualResetEvent _newMessageArriveEvent = null;
        private ManualResetEvent _stopRequestEvent = null;
        public MessageDispathcer()
        {
            _messages = new Queue<Message>();
            _newMessageArriveEvent = new ManualResetEvent(false);
            _stopRequestEvent = new ManualResetEvent(false);
        }

        /// <summary>
        /// Finalizer that releases the two wait handles.
        /// </summary>
        ~MessageDispathcer()
        {
            _newMessageArriveEvent.Close();
            _stopRequestEvent.Close();
        }

        public void Start()
        {
            _handlerThd = new Thread(handleMessage);
            _handlerThd.IsBackground = true;
            _handlerThd.Name = "HandleMessageThread";
            _handlerThd.Start();
        }

        public void Stop()
        {
            _stopRequestEvent.Set();
        }

        private void handleMessage()
        {
            WaitHandle[] hndls = new WaitHandle[2];
            hndls[0] = _newMessageArriveEvent;
            hndls[1] = _stopRequestEvent;

            try
            {
                while (true)
                {
                    // WaitAny reports the lowest signaled index, so a pending new-message signal
                    // is taken ahead of a stop signal; index 1 ends the thread.
                    int index = WaitHandle.WaitAny(hndls);
                    if (index != 0)
                    {
                        break;
                    }

                    // Reset before draining: a message appended after this point sets the event
                    // again, so it is picked up on the next pass and not left waiting.
                    _newMessageArriveEvent.Reset();

                    Message[] messages = null;
                    // Copy and clear under the same lock Append takes, so handlers run without
                    // holding it and can call Append themselves without blocking.
                    lock (this)
                    {
                        messages = _messages.ToArray();
                        _messages.Clear();
                    }

                    foreach (var msg in messages)
                    {
                        // Zero-timeout poll, so a stop request drops the rest of the drained
                        // batch.
                        if (_stopRequestEvent.WaitOne(0))
                        {
                            break;
                        }

                        // A throwing subscriber is logged and the loop goes on to the next
                        // message.
                        try
                        {
                            if (NewMessageArriveEvent != null)
                               NewMessageArriveEvent(this, new NewMessageArriveEventArgs(msg));
                        }
                        catch (Exception e)
                        {
                            Logger.W(TAG, "OnRaiseNewMessageArriveEvent error:{0}", e);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logger.W(TAG, "handleMessage exception:{0}", e);
            }
        }

        public void Append(Message msg)
        {
            Assert.NotNull(msg);

            try
            {
                lock (this)
                {
                    _messages.Enqueue(msg);
                    _newMessageArriveEvent.Set();
                }
            }
            catch (Exception e)
            {
                Logger.W(TAG, "Add poll response error:" + e.Message);
            }
        }

        public void Append(List<Message> msgs)
        {
            Assert.NotNull(msgs);

            try
            {
                // Every message of the list is enqueued before the single Set under one lock, so
                // the worker drains them together in one batch.
                lock (this)
                {
                    foreach (var msg in msgs)
                        _messages.Enqueue(msg);

                    _newMessageArriveEvent.Set();
                }
            }
            catch (Exception e)
            {
                Logger.W(TAG, "Add poll response error:" + e.Message);
            }
        }

        public static MessageDispathcer Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new MessageDispathcer();

                return _instance;
            }
        }
    }
}
