/*
 * Converts between JSON text and the presence and push message objects used by discovery.
 * ParseDevicePresenseMessage reads messagetype to choose the offline or the online model. It drops
 * messages whose device id equals the local one, flagging them through sentByLocalDevice, and
 * otherwise fills a PresenceMessage; any failure is logged and gives null. ParseCloudPushMessage
 * copies five fields of a push payload into a parameter dictionary. The Build methods go the other
 * way, filling models from LocalDevice.Instance and serializing them, with
 * GeneratePresenceBodyMessageModel supplying the device info and services.
 */
using System;
using System.Collections.Generic;
using System.Text;
using MilaRo.Common.Diagnostics;
using MilaRo.Common;

namespace MilaRo.DeviceDiscovery.Core
{
    public static class MessageHelper
    {
        private const String TAG = "MessageHelper";

        public static PresenceMessage ParseDevicePresenseMessage(String json, CONNECTION_TYPE route, String fromIp,  out bool sentByLocalDevice)
        {
            // Set first so that every return path, the catch included, leaves the out value
            // defined.
            sentByLocalDevice = false;

            try
            {
                PresenceMessage msg = new PresenceMessage();
                msg.Route = route;

                JsonObject jo = JsonObject.Parse(json);

                // Offline Message
                String messageType = null;
                // messagetype is read only when it is a JSON string; otherwise messageType stays
                // null.
                if (jo.IsString("messagetype"))
                    messageType = jo.GetString("messagetype");

                // Case-insensitive match, so "Offline" or "OFFLINE" takes this branch; a null
                // messageType compares unequal and goes to the online branch.
                if (String.Compare(messageType, "offline",true)== 0)
                {
                    Version1MessagePresenceOfflineModel offline = Version1MessagePresenceOfflineModel.FromJson(jo);
                    if (offline == null)
                        return null;

                    msg.MessageType = EnumHelper.StringToDeviceMessageType(offline.MessageType);
                    // An offline message carries only a device id, so DeviceInfo is built from it
                    // alone and SessionId, Services and fromIP stay unset.
                    msg.DeviceInfo = new DeviceInfo(offline.DeviceId);

                    // String == is ordinal and case-sensitive, unlike the case-insensitive self
                    // check in MessageHandler.HandleRequestMsg.
                    if (offline.DeviceId == LocalDevice.Instance.Info.DeviceId)
                    {
                        sentByLocalDevice = true;
                        return null;
                    }
                }
                else // Announce and Response Message
                {
                    Version1MessagePresenceOnlineModel online = Version1MessagePresenceOnlineModel.FromJson(jo);
                    if (online == null)
                        return null;

                    // Skip messages that sent by local device.
                    if (online.deviceInfoModel.DeviceId == LocalDevice.Instance.Info.DeviceId)
                    {
                        sentByLocalDevice = true;
                        return null;
                    }

                    msg.MessageType = EnumHelper.StringToDeviceMessageType(online.MessageType);

                    DeviceInfo info = new DeviceInfo(online.deviceInfoModel.DeviceId, online.deviceInfoModel.Alias,
                        online.deviceInfoModel.Model, online.deviceInfoModel.Mac,
                        EnumHelper.Int32ToDeviceType(online.deviceInfoModel.DeviceType), EnumHelper.StringToStatus(online.deviceInfoModel.Status), route);

                    msg.DeviceInfo = info;
                    // Convert.ToInt32 turns a null session id into 0; a non-numeric one throws
                    // FormatException, and the catch turns that into a logged null result.
                    msg.SessionId = Convert.ToInt32(online.SessionId);
                    msg.Extensions = online.Extensions;
                    msg.Services = new Dictionary<ServiceType, string>();

                    if (online.services != null)
                    {
                        // Null entries, which ServiceModel.FromJson leaves for invalid services,
                        // are skipped; two entries with the same ServiceType make Add throw, so
                        // the whole message is rejected through the catch.
                        foreach (ServiceModel sm in online.services)
                            if (sm != null) msg.Services.Add(EnumHelper.StringToServiceType(sm.ServiceType),sm.ServiceUrl);
                    }

                    msg.MessageType = EnumHelper.StringToDeviceMessageType(online.MessageType);
                    msg.fromIP = fromIp;
                }

                return msg;
            }
            catch (Exception e)
            {
                Logger.W(TAG, "Parse Message Failed: json = {0}\n e = {1}", json, e);
                return null;
            }
        }

        public static CloudPushMessage ParseCloudPushMessage(String json)
        {
            try
            {
                // Every parameter is stored as text: offset and size are read as integers and
                // written back as strings, so 1024 becomes "1024".
                JsonResult jr = JsonResult.Parse(json);

                Dictionary<String, String> parameters = new Dictionary<string, string>();
                parameters.Add("type", jr.GetString("type"));
                parameters.Add("id", jr.GetString("id"));
                parameters.Add("offset", jr.GetInt("offset").ToString());
                parameters.Add("size", jr.GetInt("size").ToString());
                parameters.Add("temp_url", jr.GetString("temp_url"));

                // The push message has a null device id and the fixed action "upload".
                return new CloudPushMessage(null, "upload", parameters);
            }
            catch(Exception e)
            {
                Logger.W(TAG, "Parse Message Failed: json = {0}\n e = {1}", json, e);
                return null;
            }
        }

        /// <summary>
        /// Builds the device info and service models from the given local device; status and
        /// service type are lowercased enum names, and pid is written only when
        /// Consts.CloudFeatures is on.
        /// </summary>
        public static bool GeneratePresenceBodyMessageModel(LocalDevice ld,String pid, out DeviceInfoModel deviceInfo, out ServiceModel[] services)
        {
            DeviceInfoModel pi = new DeviceInfoModel
            {
                DeviceType = Convert.ToInt32(ld.Info.DeviceType),
                Model = ld.Info.Model,
                Alias = ld.Info.Alias,
                DeviceId = ld.Info.DeviceId,
                Status = ld.Info.Status.ToString().ToLower(),
                ConnectionType = EnumHelper.NetTypeToString(ld.Info.ConnectionType),
                Mac = ld.Info.MacAddrs
            };

            // Put pid only when cloud features are enabled
            if (Consts.CloudFeatures)
                pi.Pid = pid;

            // The array has one slot per service, and the loop fills them in dictionary order.
            ServiceModel[] si = new ServiceModel[ld.Services.Count];
            int index = 0;
            foreach (KeyValuePair<ServiceType, String> pair in ld.Services)
            {
                ServiceModel sm = new ServiceModel();
                sm.ServiceType = pair.Key.ToString().ToLower();
                sm.ServiceUrl = pair.Value;
                si[index++] = sm;
            }

            deviceInfo = pi;
            services = si;

            // Returns true on every path.
            return true;
        }

        /// <summary>
        /// SessionId is a post-increment of LocalDevice.SessionId, so a counter at 7 sends "7" and
        /// leaves 8 for the next message. The pid passed is null, so DeviceInfoModel.ToJson writes
        /// no pid even with cloud features on.
        /// </summary>
        public static string BuildDeviceMessage(DeviceMessageType deviceMessageType)
        {
            Version1MessagePresenceOnlineModel dm = new Version1MessagePresenceOnlineModel()
            {
                MessageType = deviceMessageType.ToString().ToLower(),
                Version = "1.0",
                SessionId = (LocalDevice.SessionId++).ToString(),
                Extensions = "builtin-server"
            };

            DeviceInfoModel deviceInfo;
            ServiceModel[] services;
            if (MessageHelper.GeneratePresenceBodyMessageModel(LocalDevice.Instance,null, out deviceInfo, out services))
            {
                dm.deviceInfoModel = deviceInfo;
                dm.services = services;
            }

            return dm.ToString();
        }

        /// <summary>
        /// A minimal object of version, messagetype and deviceid, the three fields
        /// Version1MessagePresenceOfflineModel.FromJson reads.
        /// </summary>
        public static string BuildOfflineMessage()
        {
            JsonObject jo = new JsonObject();
            jo["version"] = new JsonValue("1.0");
            jo["messagetype"] = new JsonValue("offline");
            jo["deviceid"] = new JsonValue(LocalDevice.Instance.Info.DeviceId);

            return jo.ToString();
        }

        public static string BuildResponseMessage(Device device, String sessionId)
        {
            return MessageHelper.BuildDeviceMessage(DeviceMessageType.RESPONSE);
        }
    }
}
