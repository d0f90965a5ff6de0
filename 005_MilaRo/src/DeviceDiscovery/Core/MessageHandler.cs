/*
 * Routes each message raised by the dispatcher by its MessageType. REQUEST goes to
 * HandleRequestMsg, while ONLINE, OFFLINE and RESPONSE go to HandleNoResponseMsg. PUSH is
 * repackaged as MessageEventArgs for DeviceServer. A request from another device updates the
 * device list and, on the intranet route, gets a response sent to the sender's IP. A response is
 * matched to a waiting Session by a key built from its route; an unmatched one updates the device
 * list. Each step logs its exceptions instead of rethrowing, and any other MessageType matches no
 * case and is dropped.
 */
using System;
using MilaRo.Common.Diagnostics;
using MilaRo.DeviceDiscovery.Lan;

namespace MilaRo.DeviceDiscovery.Core
{
    public sealed class MessageHandler
    {
        private const String TAG = "MessageHandler";

        public void HandleNewMessageArriveEvent(object sender, NewMessageArriveEventArgs e)
        {
            Assert.NotNull(e);
            Assert.NotNull(e.Msg);

            try
            {
                // dispatch the message
                switch (e.Msg.MessageType)
                {
                    case DeviceMessageType.REQUEST:
                        HandleRequestMsg(e.Msg);
                        break;
                    case DeviceMessageType.ONLINE:
                    case DeviceMessageType.OFFLINE:
                    case DeviceMessageType.RESPONSE:
                        HandleNoResponseMsg(e.Msg);
                        break;
                    case DeviceMessageType.PUSH:
                        // If a PUSH message is not a CloudPushMessage, msg is null here and the
                        // property reads below throw into the catch, which logs it.
                        CloudPushMessage msg = e.Msg as CloudPushMessage;
                        MessageEventArgs nme = new MessageEventArgs(msg.DeviceId, msg.Action, msg.Parameters);
                        DeviceServer.Instance.RaiseMessageEvent(nme);
                        break;
                }
            }
            catch (Exception ex)
            {
                Logger.W(TAG, "HandleNewMessageArrieEvent error:" + ex.ToString());
            }

        }


        public void HandleRequestMsg(Message msg)
        {
            try
            {
                PresenceMessage pe = msg as PresenceMessage;
                Assert.NotNull(pe);

                // Ignore sending to self.
                if (String.Compare(pe.DeviceInfo.DeviceId, LocalDevice.Instance.Info.DeviceId, true) == 0)
                    return;

                // 收到远端设备的查询请求消息
                Device dev = Core.DeviceList.Instance.UpdateDevice(pe);

                // With no device record back from UpdateDevice, no reply is sent.
                if (dev != null)
                {
                    switch (msg.Route)
                    {

                        // Only intranet requests are answered, by sending the local device's
                        // response to the IP the request came from; any other route only updates
                        // the list.
                        case CONNECTION_TYPE.INTRANET:
                            {
                                String responseMessage = MessageHelper.BuildResponseMessage(MilaRo.DeviceDiscovery.Core.LocalDevice.Instance, pe.SessionId.ToString());
                                LanEngine.SendAdvertiseResponseMessage(responseMessage, msg.fromIP);
                            }
                            break;

                        default:
                            break;
                    }
                }

            }
            catch (Exception e)
            {
                Logger.W(TAG, "HandleRequestMsg error:{0}", e);
            }
        }


        public void HandleNoResponseMsg(Message msg)
        {

            String sessionId = null;
            Session ss = null;
            // Direct cast outside the try: a message that is not a PresenceMessage throws
            // InvalidCastException here, and the catch in HandleNewMessageArriveEvent logs it.
            PresenceMessage pe = (PresenceMessage)msg;

            try
            {

                // dispatch the message
                switch (msg.MessageType)
                {
                    // Online and offline announcements update the device list directly.
                    case DeviceMessageType.ONLINE:
                    case DeviceMessageType.OFFLINE:
                        Core.DeviceList.Instance.UpdateDevice(pe);
                        break;

                    case DeviceMessageType.RESPONSE:
                        // The session key depends on the route: a cloud response uses the numeric
                        // session id, so 42 gives "42"; an intranet response uses the LAN detect
                        // prefix, an ampersand and the responder's device id, so device "abc"
                        // gives prefix + "&abc".
                        if (msg.Route == CONNECTION_TYPE.CLOUD)
                            sessionId = pe.SessionId.ToString();

                        if (msg.Route == CONNECTION_TYPE.INTRANET)
                            sessionId = string.Format("{0}&{1}", DetectDeviceSession.LanDetectSessionPrefix, pe.DeviceInfo.DeviceId);

                        // If the route is neither cloud nor intranet, sessionId is still null and
                        // the dictionary lookup throws ArgumentNullException, which the catch
                        // logs.
                        if (SessionManager.TryGetValue(sessionId, out ss))
                            ss.OnResponse(pe);
                        else
                            Core.DeviceList.Instance.UpdateDevice(pe);
                        break;
                }

            }
            catch (Exception e)
            {
                Logger.W(TAG, "HandleNoResponseMsg error:{0}", e);
            }
        }
    }
}
