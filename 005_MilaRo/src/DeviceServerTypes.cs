/*
 * Holds shared types for the device server: integer result codes, cloud error code strings, event
 * argument classes, the DeviceInfo/Device model and CloudException. DeviceInfo keeps the routes a
 * device is reachable by as bits in ConnectionType. ChangeConnectionType sets or clears one route
 * and then derives Status from whether any route remains, and DeviceList builds its ONLINE/OFFLINE
 * decisions on that. Device pairs the info with service URLs keyed by ServiceType, and
 * GetServiceUrl resolves them only for intranet devices.
 */
using MilaRo.Common.Diagnostics;
using System;
using System.Collections.Generic;

namespace MilaRo
{
    /// <summary>
    /// Some names share a value, so a code cannot be mapped back to one name. SUCC and
    /// LESHARE_LOGIN_SUCCESS are both 1000, and NOT_LOGGED_IN and NOT_LOGIN_CLOUD are both 10005.
    /// </summary>
    public class ResultCode
    {
        //分享电视成功
        public const int LESHARE_LOGIN_SUCCESS = 1000;
        //分享电视到云端失败
        public const int REGISTER_LESHARE_FAIL = 10001;
        //更新push token失败
        public const int UPDATE_PT_FAIL = 10002;
        //listdevice失败
        public const int LIST_DEVICE_FAIL = 10003;
        //退出登录云端成功
        public const int LOGOUT_CLOUD_SUCCESS = 10004;
        //没有登录云端
        public const int NOT_LOGIN_CLOUD = 10005;
        //账号登录云端失败
        public const int EVRITRA_ACCOUNT_LOGIN_FAIL = 10006;

        // for the UI

        public const int SUCC = 1000;
        public const int NOT_LOGGED_IN = 10005;
        public const int REGISTER_DEVICE_ACCOUNT_FAILED = 1;
        public const int VERIFY_EVRITRA_ACCOUNT_FAILED = 2;
        public const int LOCATE_SERVICE_URLS_FAILED = 3;

        public const int FAIL = 9;
    }

    /// <summary>
    /// These error strings fill CloudException.ErrorCode.
    /// </summary>
    public class CloudError
    {
        public const string DEVICE_REGISTER_FAIL = "DC-001";
        public const string USER_REFUSE = "DC-002";
        public const string UNKNOWN = "999";
    }

    /// <summary>
    /// Both members are public mutable fields, so any handler can change them for the handlers that
    /// run after it.
    /// </summary>
    public class DeviceEventArgs : EventArgs
    {
        public DEVICE_EVENT EventType;
        public Device Device;

        public DeviceEventArgs(DEVICE_EVENT eventType, Device device)
        {
            EventType = eventType;
            this.Device = device;
        }
    }

    public class LocalDeviceEventArgs : EventArgs
    {
        public LOCALDEVICE_EVENT EventType;

        public LocalDeviceEventArgs(LOCALDEVICE_EVENT eventType)
        {
            EventType = eventType;
        }
    }
    /// <summary>
    /// 向本地设备推送的消息参数
    /// </summary>
    public class MessageEventArgs : EventArgs
    {
        public string DeviceId { get; private set; }
        public string Action { get; private set; }
        public Dictionary<string, string> Parameters { get; private set; }

        public MessageEventArgs(string deviceId, string action, Dictionary<string, string> parameters)
        {
            DeviceId = deviceId;
            Action = action;
            Parameters = parameters;
        }
    }

    public class DeviceInfo
    {
        public DeviceInfo(string deviceId)
        {
            DeviceId = deviceId;
        }

        /// <summary>
        /// The status passed in is stored without checking it against ct, so the two can disagree
        /// until ChangeConnectionType is first called.
        /// </summary>
        public DeviceInfo(string deviceId, string alias, string model, string[] macs, DEVICE_TYPE dt, DEVICE_STATUS ds, CONNECTION_TYPE ct)
        {
            DeviceId = deviceId;
            Alias = alias;
            Model = model;
            MacAddrs = macs;
            DeviceType = dt;
            _status = ds;
            ConnectionType = ct;
        }

        public string DeviceId { get; internal set; }
        public string Alias { get; internal set; }
        public string Model { get; internal set; }
        public string[] MacAddrs { get; internal set; }
        public DEVICE_TYPE DeviceType { get; internal set; }

        public DEVICE_STATUS Status
        {
            get { return _status; }
            internal set
            {
                if (_status == value) return;
                _status = value;
            }
        }
        DEVICE_STATUS _status; 
       
        public CONNECTION_TYPE ConnectionType { get; internal set; }

        /// <summary>
        /// With addOrRemove true the route bits are ORed in, and with false they are masked out.
        /// For example, INTRANET|CLOUD with (CLOUD, false) leaves INTRANET and stays ONLINE, and a
        /// later (INTRANET, false) leaves NONE, so the status becomes OFFLINE.
        /// </summary>
        public void ChangeConnectionType(CONNECTION_TYPE connectionType, bool addOrRemove)
        {
            lock (this)
            {
                if (addOrRemove) ConnectionType |= connectionType;
                else ConnectionType &= ~connectionType;
            }
            // Status is assigned outside the lock, from the ConnectionType value read at that
            // moment.
            Status = (ConnectionType == CONNECTION_TYPE.NONE ? DEVICE_STATUS.OFFLINE : DEVICE_STATUS.ONLINE);
        }

        /// <summary>
        /// Returns true if any bit of ct is set, so passing a combined value tests for any one of
        /// those routes.
        /// </summary>
        public bool IsConnectedBy(CONNECTION_TYPE ct)
        {
            return (ConnectionType & ct) != CONNECTION_TYPE.NONE;
        }
    }
    /// <summary>
    /// 设备模型
    /// </summary>
    public class Device
    {
        public DeviceInfo Info { get; internal set; }

        public Dictionary<ServiceType, string> Services { get; internal set; }

        public Device()
        {
            Services = new Dictionary<ServiceType, string>();
        }

        /// <summary>
        /// Intranet devices return the stored URL, and the dictionary indexer throws
        /// KeyNotFoundException if that service is absent. Cloud-only devices throw
        /// NotSupportedException, and devices with no route return null.
        /// </summary>
        public string GetServiceUrl(ServiceType serviceType)
        {
            if (Info.IsConnectedBy(CONNECTION_TYPE.INTRANET))
            {
                return Services[serviceType];
            }
            else
            {
                if (Info.IsConnectedBy(CONNECTION_TYPE.CLOUD))
                    throw new NotSupportedException("cloud-based service url is not supported");
                return null;
            }
        }
    }

    /// <summary>
    /// The error code is one of the CloudError strings, such as "DC-001".
    /// </summary>
    public class CloudException : CustomException
    {
        public string ErrorCode { get; protected set; }

        public CloudException(string errorCode)
        {
            ErrorCode = errorCode;
        }
    }
}
