/*
 * Declares the device server contract and the enums and delegate its members use. Through it
 * callers start and stop the server, manage the bound account, list devices and exchange messages
 * with them. It also covers per-device tokens and waking a remote device.
 */
using System;
using System.Collections.Generic;
using MilaRo.DeviceDiscovery.Core;
using MilaRo.Common;
using System.Threading;

namespace MilaRo
{
    /// <summary>
    /// Handlers registered on OnApplyToken have this signature and return one ApplyTokenResult for
    /// the given remote device id.
    /// </summary>
    public delegate ApplyTokenResult ApplyTokenHandler(string remoteDeviceId);

    public enum ApplyTokenResult
    {
        /// <summary>
        /// The values are set explicitly, so casting to and from int gives 0, 1 and 2.
        /// </summary>
        AcceptPermanently = 0,

        AcceptTemporary = 1,

        Decline = 2
    }

    /// <summary>
    /// Flag values combine bitwise, so CLOUD | INTRANET is 3. Because NONE is 0, HasFlag(NONE) is
    /// true for any value; test a connection with a nonzero mask instead.
    /// </summary>
    [Flags]
    public enum CONNECTION_TYPE
    {
        NONE = 0,

        CLOUD = 1,

        INTRANET = 2,

        CABLE = 4
    }

    public enum DEVICE_EVENT
    {
        ONLINE = 0,

        OFFLINE = 1,

        UPDATE = 2
    }

    public enum DEVICE_STATUS
    {
        OFFLINE = 0,

        ONLINE = 1
    }

    public enum DEVICE_TYPE
    {
        PC = 0,

        PHONE = 1,

        PAD = 2,

        TV = 3,

        /// <summary>
        /// UNKNOWN is 9, so 4 to 8 are left unassigned.
        /// </summary>
        UNKNOWN = 9
    }

    public enum LOCALDEVICE_EVENT
    {
        LOGGED_IN = 0,

        LOGINING = 1,

        LOGGED_OUT = 2
    }

    public enum ServiceType {
        DEVICE,

        CONTENT,

        RENDER,

        CLIPBOARD
    }

    public interface IDeviceServer
    {
        /// <summary>
        /// Start device server.
        /// </summary>
        void Start();

        /// <summary>
        /// Stop device server
        /// </summary>
        void Stop();

        /// <summary>
        /// Bind user account
        /// </summary>
        /// <param name="account"></param>
        /// <param name="password"></param>
        /// <returns>成功返回0，其它值代表失败</returns>
        int BindAccount(string account, string password, WaitHandle cancelRequested = null);

        /// <summary>
        /// Unbind account
        /// </summary>
        bool UnbindAccount(WaitHandle cancelRequested);

        bool IsLoggedIn();

        /// <summary>
        /// 刷新所有设备状态（比如心跳超时未收到检测为离线）
        /// </summary>
        void Refresh();

        /// <summary>
        /// List all devices
        /// </summary>
        Device[] ListDevices();

        /// <summary>
        /// Get device by id.
        /// </summary>
        Device GetDevice(string deviceId, bool useCachedInfo = false);

        /// <summary>
        /// Get current local device
        /// </summary>
        Device GetLocalDevice();

        void RegisterService(ServiceType serviceType, int port, string urlSuffix);

        /// <summary>
        /// Receive device event
        /// </summary>
        event EventHandler<DeviceEventArgs> DeviceEvent;

        /// <summary>
        /// 本地设备登陆、登出通知
        /// </summary>
        event EventHandler<LocalDeviceEventArgs> LocalDeviceEvent;

        /// <summary>
        /// Send message to remote device
        /// </summary>
        int SendMessage(string deviceId, string action, Dictionary<string, string> parameters);

        /// <summary>
        /// Receive message form remote device
        /// </summary>
        event EventHandler<MessageEventArgs> MessageEvent;

        string GetCloudToken(string realm);

        string GetAppliedToken(string remoteDeviceId);

        /// <summary>
        /// isPermanent is passed by ref, so an implementation can both read and overwrite the
        /// caller's variable.
        /// </summary>
        string GetIssuedToken(string remoteDeviceId, ref bool isPermanent);

        bool IsIssuedTokenValid(string token);

        bool IsAppliedTokenValid(string remoteDeviceId, string appliedToken, CancellationToken ct);

        void RevokeIssuedToken(string remoteDeviceId);

        void DropAppliedToken(string remoteDeviceId);

        string CreateIssuedToken(string remoteDeviceId, bool isPermanent = false);

        /// <summary>
        /// The applied token comes back through the out parameter, alongside the bool result.
        /// </summary>
        bool ApplyToken(string remoteDeviceId, out string appliedToken, CancellationToken ct);

        List<Device> ListDeviceWithIssuedToken();

        event ApplyTokenHandler OnApplyToken;

        void Wakeup(string remoteDeviceId);
    }

     
}
