/*
 * Models this PC as a Device, built once on first access to Instance. Its info holds a persistent
 * DeviceId, the machine name as alias, an empty model, the adapter MACs, type PC, status ONLINE
 * and no connection routes. The id is read from the DeviceId value under HKCU\Software\Evritra.
 * When that value is missing, the id comes from Helper.StringToMD5 over a MAC address, or over a
 * new GUID if no MAC is found, and is written back so later runs reuse it. The remaining
 * descriptive properties start as fixed literal strings that callers can overwrite through their
 * setters.
 */
using MilaRo.Common;
using System;
using MilaRo.Common.Diagnostics;
using MilaRo.DeviceDiscovery.Presence;
using System.Net.NetworkInformation;
using Microsoft.Win32;
using MilaRo.Common.Security;

namespace MilaRo.DeviceDiscovery.Core
{
    public sealed class LocalDevice : Device
    {
        const string TAG = "LocalDevice";

        private static LocalDevice _instance;
        public static int SessionId = 0;

        public string DeviceCategory { get; set; }
        public string DeviceVendor { get; set; }   // device的厂商, ro.com.vendor
        public string DeviceFamily { get; set; }    // 对应android object  device
        public string DeviceModel { get; set; }    // 对应android object  model
        public string Source { get; set; }

        public string ExtraInfo { get; set; }

        public string DeviceImsi { get; set; }    // imsi for old 
        public string DeviceLang { get; set; }    // eg:"zh-CN" for old

        public LocalDevice()
        {
            string deviceId = GetDeviceId();

            // 设备MAC地址
            string[] macs = Helper.GetMacs();
            // The status is ONLINE even though the routes are NONE, because the constructor sets
            // it directly rather than deriving it through ChangeConnectionType.
            Info = new DeviceInfo(
                deviceId,
                Environment.MachineName,
                "",
                macs,
                DEVICE_TYPE.PC,
                DEVICE_STATUS.ONLINE,
                CONNECTION_TYPE.NONE
            );

            DeviceCategory = "dc";
            DeviceFamily = "df";
            DeviceImsi = "imsi";
            DeviceModel = "dm";
            DeviceVendor = "dv";
            DeviceLang = "zh-CN";

            Source = "s";
            ExtraInfo = "extrinfo";
        }

        private static string GetDeviceId()
        {
            string deviceId = null;

            // 安装时写入注册表，比单纯用MAC更可靠
            RegistryKey key;
            try
            {
                // The key is opened read-only. If the key or value is absent, OpenSubKey or
                // GetValue yields null, the call then throws, and the empty catch leaves deviceId
                // null.
                key = Registry.CurrentUser.OpenSubKey(@"Software\Evritra", false);
                deviceId = key.GetValue("DeviceId").ToString();
                if (!string.IsNullOrEmpty(deviceId))
                    Logger.I(TAG, "Use Saved DeviceId: " + deviceId);
            }
            catch
            { }

            if (string.IsNullOrWhiteSpace(deviceId))
            {
                var mac = Helper.GetMac();              // 可克隆或伪造的(eg:虚拟机中)
                // The GUID fallback makes a different id on every run unless the registry write
                // below succeeds.
                if (string.IsNullOrWhiteSpace(mac)) mac = Guid.NewGuid().ToString();  //network are all disabled
                deviceId = Helper.StringToMD5(mac);
                try
                {
                    // OpenSubKey does not create the key. If it is absent, SetValue throws on null
                    // and the failure is only logged, so the id is derived again on each start.
                    key = Registry.CurrentUser.OpenSubKey(@"Software\Evritra", true);
                    key.SetValue("DeviceId", deviceId);
                    Logger.I(TAG, "Generated DeviceId Saved: " + deviceId);
                }
                catch (Exception e)
                {
                    Logger.E(TAG, "Save Generated DeviceId Failed: DeviceId = " + deviceId + ", e = " + e);
                }
            }

            Assert.IsTrue(!string.IsNullOrWhiteSpace(deviceId));

            return deviceId;
        }


        /// <summary>
        /// The instance is created on first access.
        /// </summary>
        public static LocalDevice Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new LocalDevice();
                return _instance;
            }
        }
    }

}
