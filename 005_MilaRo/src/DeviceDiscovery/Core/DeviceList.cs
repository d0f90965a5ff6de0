/*
 * Holds the process-wide list of known remote devices and keeps it in step with presence messages
 * and cloud device lists. Devices are matched by DeviceId, ignoring case. Each device's reachable
 * routes are flag bits on its DeviceInfo, and its status follows from whether any route is left.
 * UpdateDevice adds or refreshes one device from a presence message, while UpdateCloudDevices
 * merges a whole cloud snapshot and drops the CLOUD route from devices missing from it. Changes
 * are reported through DeviceServer.Instance.RaiseDeviceEvent as ONLINE, OFFLINE or UPDATE. Alias,
 * type, model, MACs and service URLs go into a Settings store, and UpdateMissingDeviceInfoByCache
 * fills blank fields back from it.
 */
using MilaRo.Common;
using MilaRo.Common.Diagnostics;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MilaRo.DeviceDiscovery.Core
{
    sealed class DeviceList : List<Device>
    {
        const string TAG = "DeviceList";

        /// <summary>
        /// Returns null when no device has a matching id, because List.Find returns the default
        /// value.
        /// </summary>
        public Device Get(string deviceId)
        {
            Assert.NotNEWS(deviceId);
            return Find(d => string.Compare(d.Info.DeviceId, deviceId, true) == 0);
        }

        #region private methods

        private Device AddNewDevice(PresenceMessage msg)
        {
            Device d = new Device();
            d.Info = msg.DeviceInfo;
            d.Services = msg.Services;
            return AddNewDevice(d, msg.Route);
        }

        /// <summary>
        /// The device is added to the list before its route bit is set, so listeners of the raised
        /// event already find it through Get.
        /// </summary>
        private Device AddNewDevice(Device device, CONNECTION_TYPE connectionType)
        {
            Assert.IsTrue(connectionType == CONNECTION_TYPE.CLOUD
                || connectionType == CONNECTION_TYPE.INTRANET ||
                 connectionType == CONNECTION_TYPE.CABLE);
            Assert.IsTrue(device.Info.Status == DEVICE_STATUS.ONLINE);

            Add(device);

            // Status is recomputed after the assert. If Assert does not stop execution, an offline
            // device can still be added, and it then raises an OFFLINE event.
            bool online = device.Info.Status == DEVICE_STATUS.ONLINE;
            device.Info.ChangeConnectionType(connectionType, online);

            if (online) CacheDeviceInfo(device);

            DEVICE_EVENT type = online ? DEVICE_EVENT.ONLINE : DEVICE_EVENT.OFFLINE;

            DeviceServer.Instance.RaiseDeviceEvent(new DeviceEventArgs(
                type,
                device));

            return device;
        }

        private Device UpdateExistDevice(Device device, PresenceMessage msg)
        {
            // An OFFLINE message skips the info refresh only. Whether the route bit is set or
            // cleared depends on DeviceInfo.Status inside the message, not on its MessageType.
            var offline = msg.MessageType == DeviceMessageType.OFFLINE;
            return UpdateExistDevice(device, offline, msg.Route, msg.DeviceInfo, msg.Services);
        }
        private Device UpdateExistDevice(Device device, bool offline, CONNECTION_TYPE route, DeviceInfo newDeviceInfo, Dictionary<ServiceType, string> newServices)
        {
            DEVICE_STATUS oldStatus;
            var infoUpdated = false;
            var newStatus = newDeviceInfo.Status == DEVICE_STATUS.ONLINE;
            // Fields are copied and the route is changed under the device's lock, so concurrent
            // messages for one device do not interleave. Caching and events happen after the lock
            // is released.
            lock (device)
            {
                // not offline, update info
                if (!offline)
                {
                    device.Info.DeviceType = newDeviceInfo.DeviceType;
                    device.Info.MacAddrs = newDeviceInfo.MacAddrs;
                    if (device.Info.Alias != newDeviceInfo.Alias) device.Info.Alias = newDeviceInfo.Alias;
                    device.Services = newServices;
                    infoUpdated = true;
                }
                oldStatus = device.Info.Status;
                // Only this message's route is touched. For example, a device on INTRANET and
                // CLOUD that gets a CLOUD message with an offline status keeps INTRANET, so it
                // stays ONLINE and no status event is raised for it.
                device.Info.ChangeConnectionType(route, newStatus);
            }

            if (infoUpdated) CacheDeviceInfo(device);

            // A status change reports ONLINE or OFFLINE. A refresh without a status change reports
            // UPDATE. An offline message that leaves the status unchanged reports nothing.
            if (oldStatus != device.Info.Status || infoUpdated)
            {
                DEVICE_EVENT type = DEVICE_EVENT.UPDATE;
                if (oldStatus != device.Info.Status)
                {
                    type = device.Info.Status == DEVICE_STATUS.ONLINE ? DEVICE_EVENT.ONLINE : DEVICE_EVENT.OFFLINE;
                }

                DeviceServer.Instance.RaiseDeviceEvent(new DeviceEventArgs(
                type,
                device));
            }

            return device;
        }

        public Device UpdateDevice(PresenceMessage msg)
        {
            // filter itself
            if (msg.DeviceInfo == null) return null;// (line discovery may be null)
            // Announcements of this machine's own id, compared ignoring case, are dropped so the
            // local device never enters the list.
            if (string.Compare(msg.DeviceInfo.DeviceId, LocalDevice.Instance.Info.DeviceId, true) == 0) return null;

            // For senders that carry a built-in server, the host in every service URL is rewritten
            // to the packet's source address, unless that address is empty, link-local
            // (169.254.x.x) or 0.0.0.0.
            if (!string.IsNullOrEmpty(msg.Extensions) && msg.Extensions.Contains("builtin-server")) // device with built-in server
            {
                // fix temporary self-assigned IPv4 address, eg: 169.254.0.0
                if (msg.Services.Count > 0 && !string.IsNullOrEmpty(msg.fromIP) && !msg.fromIP.StartsWith("169.254.") && msg.fromIP != "0.0.0.0")
                {
                    var oldIP = msg.Services.First().Value.Split(new string[]{ "//", ":" }, StringSplitOptions.RemoveEmptyEntries)[1];
                    if (oldIP != msg.fromIP) // unlikely but necessary
                    {
                        // The keys are copied into an array first, so the dictionary is not
                        // written to while its key collection is being enumerated.
                        var servicesTypes = new ServiceType[msg.Services.Count];
                        msg.Services.Keys.CopyTo(servicesTypes, 0);
                        foreach (var st in servicesTypes)
                        {
                            // A plain string Replace swaps every occurrence of the old host text
                            // in each URL, not just the host part.
                            msg.Services[st] = msg.Services[st].Replace(oldIP, msg.fromIP);
                        }
                        Logger.I(TAG, "auto fix service url: {0} -> {1}", oldIP, msg.fromIP);
                    }
                }
            }

            var device = Find(d => string.Compare(d.Info.DeviceId, msg.DeviceInfo.DeviceId, true) == 0);
            if (device == null)
            {
                return AddNewDevice(msg);
            }
            else
            {
                return UpdateExistDevice(device, msg);
            }
        }

        #endregion

        /// <summary>
        /// The cloud devices are captured before merging, so devices added from this snapshot are
        /// never treated as vanished in the same call. An exception is logged as a warning and
        /// abandons the rest of the merge.
        /// </summary>
        public void UpdateCloudDevices(List<Device> newCloudDevices)
        {
            try
            {
                // 获取旧的云端设备
                var oldCloudDevices = FindAll(d => { return d.Info.IsConnectedBy(CONNECTION_TYPE.CLOUD); });

                // 合并云端设备
                foreach (var cloudDevice in newCloudDevices)
                {
                    var device = this.Find(d => { return string.Compare(d.Info.DeviceId, cloudDevice.Info.DeviceId, true) == 0; });
                    if (device == null)
                    {
                        // A new cloud device is stored as given and gets its event, but unlike
                        // UpdateDevice it is not written to the cache.
                        device = cloudDevice;
                        this.Add(device);
                    }
                    else
                    {
                        var s = device.Info.Status;
                        var ct = device.Info.ConnectionType;
                        MergeDeviceInfo(device, cloudDevice);
                        // A merge that changes neither status nor route bits raises no event.
                        if (s == device.Info.Status && ct == device.Info.ConnectionType)
                        {
                            continue;
                        }
                    }

                    // The event kind follows the cloud entry's status, not the merged device's
                    // status.
                    if (cloudDevice.Info.Status == DEVICE_STATUS.ONLINE)
                        DeviceServer.Instance.RaiseDeviceEvent(new DeviceEventArgs(DEVICE_EVENT.ONLINE, device));
                    else
                        DeviceServer.Instance.RaiseDeviceEvent(new DeviceEventArgs(DEVICE_EVENT.OFFLINE, device));
                }

                // 检查不存在的设备
                var offlineDevices = oldCloudDevices.FindAll(dOld => !newCloudDevices.Exists(dNew => string.Compare(dNew.Info.DeviceId, dOld.Info.DeviceId, true) == 0));
                foreach (var offlineDevice in offlineDevices)
                {
                    // Only the CLOUD bit is cleared. A device still reachable by another route
                    // stays ONLINE, and no event is raised for it.
                    offlineDevice.Info.ChangeConnectionType(CONNECTION_TYPE.CLOUD, false);
                    if (offlineDevice.Info.Status == DEVICE_STATUS.OFFLINE)
                        DeviceServer.Instance.RaiseDeviceEvent(new DeviceEventArgs(DEVICE_EVENT.OFFLINE, offlineDevice));
                }
            }
            catch (Exception e)
            {
                Logger.W(TAG, "e = " + e);
            }
        }

        /// <summary>
        /// Only the route bits and the status derived from them are merged. Alias, model and
        /// services from the cloud copy are not copied.
        /// </summary>
        private static void MergeDeviceInfo(Device targetDevice, Device tempDevice)
        {
            bool online = tempDevice.Info.Status == DEVICE_STATUS.ONLINE;
            targetDevice.Info.ChangeConnectionType(tempDevice.Info.ConnectionType, online);
        }

        /// <summary>
        /// Each device is a settings section named by its DeviceId, holding the keys written by
        /// CacheDeviceInfo.
        /// </summary>
        Settings _cachedDevices = new Settings(Common.Consts.DEVICE_CACHE_SETTINGS);
        // 缓存的设备信息, 暂时缓存如下字段: Alias, Type, Model, MacAddr, ServiceUrl
        public void CacheDeviceInfo(Device device)
        {
            // Only non-empty fields are written, so blank values never overwrite earlier cached
            // ones. MACs are stored as "MacAddr.0", "MacAddr.1" and so on, and services as
            // "ServiceUrl." plus the key's string form. Any exception, such as a null MacAddrs, is
            // swallowed.
            Assert.NotNull(device);

            try
            {
                var section = device.Info.DeviceId;
                if (!string.IsNullOrWhiteSpace(device.Info.Alias)) _cachedDevices.Set(section, "Alias", device.Info.Alias);
                if (device.Info.DeviceType != DEVICE_TYPE.UNKNOWN) _cachedDevices.Set(section, "Type", ((int)device.Info.DeviceType).ToString());
                if (!string.IsNullOrWhiteSpace(device.Info.Model)) _cachedDevices.Set(section, "Model", device.Info.Model);
                if (device.Info.MacAddrs.Length > 0)
                {
                    var i = 0;
                    foreach (var mac in device.Info.MacAddrs)
                        _cachedDevices.Set(section, "MacAddr." + i++, mac);
                }
                if (device.Services.Count > 0)
                {
                    foreach (var service in device.Services)
                        _cachedDevices.Set(section, "ServiceUrl." + service.Key, service.Value);
                }
            }
            catch { }
        }

        /// <summary>
        /// Fills in only a blank Alias, an UNKNOWN type and a blank Model. The cached MACs and
        /// service URLs are not read back here. There is no try/catch, so a failing Get or
        /// int.Parse escapes to the caller.
        /// </summary>
        public void UpdateMissingDeviceInfoByCache(Device device)
        {
            Assert.NotNull(device);
            Assert.NotNEWS(device.Info.DeviceId);

            var section = device.Info.DeviceId;

            if (string.IsNullOrWhiteSpace(device.Info.Alias))
            {
                var alias = _cachedDevices.Get(section, "Alias");
                if (!string.IsNullOrWhiteSpace(alias)) device.Info.Alias = alias;
            }
            if (device.Info.DeviceType == DEVICE_TYPE.UNKNOWN)
            {
                var type = _cachedDevices.Get(section, "Type");
                // Type was cached as the enum's integer value, so it is parsed back and cast.
                if (!string.IsNullOrWhiteSpace(type)) device.Info.DeviceType = (DEVICE_TYPE)int.Parse(type);
            }
            if (string.IsNullOrWhiteSpace(device.Info.Model))
            {
                var model = _cachedDevices.Get(section, "Model");
                if (!string.IsNullOrWhiteSpace(model)) device.Info.Model = model;
            }
        }

        public DeviceList() : base() { }

        /// <summary>
        /// The singleton is created on first access to Instance.
        /// </summary>
        static DeviceList _instance = null;
        public static DeviceList Instance
        {
            get
            {
                if (_instance == null) _instance = new DeviceList();
                return _instance;
            }
        }

    }
}
