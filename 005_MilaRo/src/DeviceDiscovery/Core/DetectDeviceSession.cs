/*
 * Watches one target device over one route with a one-shot timer. Start arms the timer for timeOut
 * milliseconds, and each OnResponse rearms it and updates DeviceList with the received
 * PresenceMessage. When the timer fires, the device's HTTP service is probed. If the device
 * answers, the timer is rearmed; if not, the route is cleared on the device and an OFFLINE event
 * is raised when that changes its status. Dispose stops the timer.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Xml.Serialization;

namespace MilaRo.DeviceDiscovery.Core
{
    public class DetectDeviceSession : Session
    {
        public const string LanDetectSessionPrefix = "lan";

        /// <summary>
        /// 超时
        /// </summary>
        private int timeOut;
        /// <summary>
        /// 路由方式
        /// </summary>
        private CONNECTION_TYPE router;
        /// <summary>
        /// 计时器
        /// </summary>
        private System.Threading.Timer timer = null;
        /// <summary>
        /// 路由方式
        /// </summary>
        public CONNECTION_TYPE Router
        {
            get { return router; }
            protected set { router = value; }
        }

        private Device targetDevice;
        public Device TargetDevice
        {
            get { return targetDevice; }
            protected set { targetDevice = value; }
        }

        public DetectDeviceSession(string sessionId, int timeOut, Device targetDevice, CONNECTION_TYPE router)
            : base(sessionId)
        {
            this.timeOut = timeOut;
            TargetDevice = targetDevice;
            Router = router;
        }

        public override void Start()
        {
            // A timeOut of zero or less creates no timer, so OnTimeout never fires and ResetTimer
            // does nothing.
            if (timeOut > 0)
                timer = new System.Threading.Timer(new System.Threading.TimerCallback(OnTimeout), TargetDevice, timeOut, System.Threading.Timeout.Infinite);
        }

        /// <summary>
        /// Any reply counts as alive, and so does a WebException other than ConnectFailure or
        /// Timeout, such as an HTTP error status, because the server still answered. Any other
        /// exception, including a failed lookup of the DEVICE service URL, counts as not alive.
        /// </summary>
        private bool IsHttpServerAlive()
        {
            try
            {
                string serviceUrl = TargetDevice.Services[ServiceType.DEVICE];
                string url = String.Format("{0}verify?deviceid={1}&token=test", serviceUrl, LocalDevice.Instance.Info.DeviceId);

                string response = Utilities.DiscoveryHttp.DeviceGet(url, 5);
                return true;
            }
            catch (System.Net.WebException we)
            {
                if (we.Status == WebExceptionStatus.ConnectFailure ||
                    we.Status == WebExceptionStatus.Timeout)
                    return false;
                else
                    return true;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        protected override void OnTimeout(object responseInfo)
        {
            if (IsHttpServerAlive())
            {
                ResetTimer(timeOut);
                return;
            }

            // The status is compared before and after ChangeConnectionType, so OFFLINE is raised
            // only when clearing this route actually altered Status.
            DEVICE_STATUS oldStatus = TargetDevice.Info.Status;
            TargetDevice.Info.ChangeConnectionType(Router, false);

            if (TargetDevice.Info.Status != oldStatus )
                DeviceServer.Instance.RaiseDeviceEvent(new DeviceEventArgs(DEVICE_EVENT.OFFLINE, TargetDevice));
        }

        public override void OnResponse(object responseInfo)
        {
            base.OnResponse(responseInfo);
            ResetTimer(timeOut);

            // responseInfo must be a PresenceMessage; any other object makes the cast throw after
            // the timer has already been rearmed.
            DeviceList.Instance.UpdateDevice((PresenceMessage)responseInfo);
        }

        public override void Dispose()
        {
            if (timer != null)
                timer.Dispose();
        }

        public void ResetTimer(int timeOut)
        {
            if (timer != null)
                timer.Change(this.timeOut, System.Threading.Timeout.Infinite);
        }
    }
}
