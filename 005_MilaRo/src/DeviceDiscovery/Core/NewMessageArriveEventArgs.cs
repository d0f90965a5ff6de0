/*
 * Carries one arrived Message to event handlers. It is set once in the constructor and read
 * through Msg.
 */
using System;
using MilaRo.DeviceDiscovery.Core;

namespace MilaRo.DeviceDiscovery.Core
{
    /// <summary>
    /// 消息到达事件的参数
    /// </summary>
    public class NewMessageArriveEventArgs : EventArgs
    {
        /// <summary>
        /// 消息
        /// </summary>
        Message msg;
        public Message Msg
        {
            get { return msg; }
            private set { msg = value; }
        }

        public NewMessageArriveEventArgs(Message _Msg)
        {
            Msg = _Msg;
        }
    }
}
