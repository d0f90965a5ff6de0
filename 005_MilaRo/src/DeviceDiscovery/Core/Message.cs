/*
 * Defines messages passed from transports into device discovery. The base class carries the route
 * it came by, the sender's IP and its kind. PresenceMessage adds the device info, service URLs,
 * session id and extension text read by DeviceList.UpdateDevice. CloudPushMessage carries an
 * action with string parameters for one device, and its constructor fixes the kind to PUSH.
 */
using MilaRo.Common.Diagnostics;
using System;
using System.Collections.Generic;

namespace MilaRo.DeviceDiscovery.Core
{
    public abstract class Message
    {
        public CONNECTION_TYPE Route { get; set; }
        public string fromIP { get; set; }

        // 消息类型, 由子类实现
        public DeviceMessageType MessageType { get; set; }
    }

    public class PresenceMessage : Message
    {
        public DeviceInfo DeviceInfo { get; set; }  // 设备信息
        /// <summary>
        /// SessionId and Extensions are public fields rather than properties. Extensions is
        /// searched for "builtin-server" by DeviceList.UpdateDevice.
        /// </summary>
        public int SessionId;
        public Dictionary<ServiceType, string> Services { get; set; }
        public string Extensions;
    }

    public class CloudPushMessage : Message
    {
        public string DeviceId { get; private set; }
        public string Action { get; private set; }
        public Dictionary<string, string> Parameters { get; private set; }

        public CloudPushMessage(string deviceId,
            string action, Dictionary<string, string> parameters)
        {
            MessageType = DeviceMessageType.PUSH;

            DeviceId = deviceId;
            Action = action;
            Parameters = parameters;
        }
    }
}
