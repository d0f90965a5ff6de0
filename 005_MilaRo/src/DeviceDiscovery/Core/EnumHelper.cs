/*
 * Converts the text and integer values used in discovery messages into the device-discovery enums,
 * and turns a connection type into its numeric text. Each converter returns a fixed default for
 * unrecognised input instead of failing.
 */
namespace MilaRo.DeviceDiscovery.Core
{
    using System;

    using MilaRo.DeviceDiscovery.Cloud;
    using MilaRo.Common.Diagnostics;

    public class EnumHelper
    {
        /// <summary>
        /// Matching ignores case, so "ONLINE" gives ONLINE, while any other text such as "idle"
        /// gives OFFLINE. A null argument throws NullReferenceException from ToLower.
        /// </summary>
        public static DEVICE_STATUS StringToStatus(string status)
        {
            return status.ToLower() == "online" ? DEVICE_STATUS.ONLINE : DEVICE_STATUS.OFFLINE;
        }

        public static DEVICE_TYPE Int32ToDeviceType(int deviceType)
        {
            // Codes outside 0–3, for example 7 or -1, match no case and leave this UNKNOWN
            // default.
            DEVICE_TYPE type = DEVICE_TYPE.UNKNOWN;
            switch (deviceType)
            {
                case 0:
                    type = DEVICE_TYPE.PC;
                    break;
                case 1:
                    type = DEVICE_TYPE.PHONE;
                    break;
                case 2:
                    type = DEVICE_TYPE.PAD;
                    break;
                case 3:
                    type = DEVICE_TYPE.TV;
                    break;
            }

            return type;
        }

        public static string NetTypeToString(CONNECTION_TYPE connType)
        {
            // Returns the enum's underlying integer as decimal text, so a member whose value is 2
            // becomes "2" rather than its name.
            return Convert.ToInt32(connType).ToString();
        }

        public static ServiceType StringToServiceType(string serviceType)
        {
            // Names that match no case, such as "video", fall back to DEVICE, the same result as
            // an explicit "device".
            ServiceType type = ServiceType.DEVICE;

            switch (serviceType.ToLower())
            {
                case "device":
                    type = ServiceType.DEVICE;
                    break;
                case "content":
                    type = ServiceType.CONTENT;
                    break;
                case "render":
                    type = ServiceType.RENDER;
                    break;
                case "clipboard":
                    type = ServiceType.CLIPBOARD;
                    break;
            }
            return type;
        }

        public static DeviceMessageType StringToDeviceMessageType(string msgType)
        {
            // Matching ignores case, so "Request" gives REQUEST; unmatched text stays at this
            // OFFLINE default, and null input throws from ToLower.
            DeviceMessageType type = DeviceMessageType.OFFLINE;

            switch (msgType.ToLower())
            {
                case "offline":
                    type = DeviceMessageType.OFFLINE;
                    break;
                case "online":
                    type = DeviceMessageType.ONLINE;
                    break;
                case "request":
                    type = DeviceMessageType.REQUEST;
                    break;
                case "response":
                    type = DeviceMessageType.RESPONSE;
                    break;
            }

            return type;
        }

    }
}
