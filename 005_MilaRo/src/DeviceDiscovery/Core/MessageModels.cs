/*
 * Defines the JSON shapes of version 1 presence messages and converts each between its fields and
 * a JsonObject. Serialization goes outward through nested ToJson calls, the message writing its
 * device info and each non-null service. Parsing goes inward through static FromJson methods that
 * catch every exception and return null. A device info that fails to parse makes its parent fail,
 * while an invalid service entry only leaves a null slot in the services array.
 * CloudDeviceListModel applies the body parser to each entry of a devicelist array.
 */
using System;
using System.Text;
using MilaRo.Common;

namespace MilaRo.DeviceDiscovery.Core
{
    /// <summary>
    /// One service entry, written as an object with "type" and "url" keys.
    /// </summary>
    public class ServiceModel
    {
        public string ServiceType;
        public string ServiceUrl;

        public override string ToString()
        {
            return this.ToJson().ToString();
        }

        public JsonObject ToJson()
        {
            JsonObject jo = new JsonObject();
            jo["type"] = new JsonValue(this.ServiceType);
            jo["url"] = new JsonValue(ServiceUrl);
            return jo;
        }

        /// <summary>
        /// Try parse JsonObject to ServiceModel.
        /// </summary>
        /// <param name="jo">JsonObject</param>
        /// <returns>null - if failed. other - success</returns>
        public static ServiceModel FromJson(JsonObject jo)
        {
            try
            {
                ServiceModel sm = new ServiceModel();
                sm.ServiceType = jo.GetString("type");
                sm.ServiceUrl = jo.GetString("url");

                // An entry with either field missing or empty is invalid and gives null, which the
                // parent parsers keep as a null slot.
                if (string.IsNullOrEmpty(sm.ServiceType) || string.IsNullOrEmpty(sm.ServiceUrl))
                    return null;

                return sm;
            }
            catch
            {
                return null;
            }
        }
    }

    /// <summary>
    /// Device description; ToJson leaves out empty string fields but writes devicetype and mac
    /// whenever it completes.
    /// </summary>
    public class DeviceInfoModel
    {
        public string DeviceId;
        public string Alias;
        public string ConnectionType;
        public string Status;
        public int DeviceType;
        public string Model;
        public string Pid;
        public string[] Mac; // Mac Addrs

        public override string ToString()
        {
            return this.ToJson().ToString();
        }

        public JsonObject ToJson()
        {
            JsonObject jo = new JsonObject();
            if (!string.IsNullOrEmpty(DeviceId))
                jo["deviceid"] = new JsonValue(DeviceId);

            if (!string.IsNullOrEmpty(Alias))
                jo["alias"] = new JsonValue(Alias);

            if (!string.IsNullOrEmpty(ConnectionType))
                jo["nettype"] = new JsonValue(ConnectionType);

            if (!string.IsNullOrEmpty(Status))
                jo["status"] = new JsonValue(Status);

            // DeviceType is written as a string, so 3 becomes "3", which FromJson reads back with
            // Int32.Parse.
            jo["devicetype"] = new JsonValue(DeviceType.ToString());

            if (!string.IsNullOrEmpty(Model))
                jo["devicemodel"] = new JsonValue(Model);

            if (!string.IsNullOrEmpty(Pid))
                jo["pid"] = new JsonValue(Pid);
            
            // Add Mac Adress Array
            JsonArray ja = new JsonArray();
            // Mac has to be non-null here, since a foreach over a null array throws; FromJson sets
            // it to an empty array when "mac" is absent.
            foreach (String mac in Mac)
                ja.Add(new JsonValue(mac));
            jo["mac"] = ja;

            return jo;
        }

        /// <summary>
        /// Try parse JsonObject to DeviceInfoModel.
        /// </summary>
        /// <param name="jo">JsonObject</param>
        /// <returns>null - if failed. other - success</returns>
        public static DeviceInfoModel FromJson(JsonObject jo)
        {
            try
            {
                DeviceInfoModel pi = new DeviceInfoModel();
                pi.DeviceId = jo.GetString("deviceid");
                pi.Alias = jo.GetString("alias");
                pi.ConnectionType = jo.GetString("nettype");
                pi.Status = jo.GetString("status");
                // Int32.Parse throws on a null or non-numeric devicetype, and the catch turns that
                // into a null result, so a usable devicetype is needed for the whole model.
                pi.DeviceType = Int32.Parse(jo.GetString("devicetype"));
                // ToJson writes "devicemodel"; "model" is still read when "devicemodel" is missing.
                pi.Model = jo.GetString("devicemodel") ?? jo.GetString("model");
                pi.Pid = jo.GetString("pid");

                // Without a "mac" array, Mac is an empty array.
                if (jo.IsArray("mac"))
                {
                    JsonArray array = jo.GetArray("mac");
                    pi.Mac = new String[array.Length];
                    for (Int32 i = 0; i < array.Length; i++)
                        pi.Mac[i] = array.GetString(i);
                }
                else
                    pi.Mac = new String[0];
                
                return pi;
            }
            catch
            {
                return null;
            }
        }
    }

    /// <summary>
    /// Device info and services without a message header, the shape of each entry in the cloud
    /// device list.
    /// </summary>
    public class Version1MessagePresenceBodyModel
    {
        public DeviceInfoModel deviceInfoModel;
        public ServiceModel[] services;

        public override string ToString()
        {
            return this.ToJson().ToString();
        }

        public JsonObject ToJson()
        {
            JsonObject jo = new JsonObject();
            // deviceInfoModel and services have to be set before ToJson, since a null in either
            // throws here.
            jo["deviceinfo"] = this.deviceInfoModel.ToJson();

            JsonArray serviceArray = new JsonArray();
            foreach (ServiceModel sm in this.services)
                if (sm != null) serviceArray.Add(sm.ToJson());
            jo["services"] = serviceArray;

            return jo;
        }

        /// <summary>
        /// Try parse JsonObject to Version1MessagePresenceBodyModel.
        /// </summary>
        /// <param name="jo">JsonObject</param>
        /// <returns>null - if failed. other - success</returns>
        public static Version1MessagePresenceBodyModel FromJson(JsonObject jo)
        {
            try
            {
                Version1MessagePresenceBodyModel dm = new Version1MessagePresenceBodyModel();

                if (!jo.IsObject("deviceinfo"))
                    return null;

                dm.deviceInfoModel = DeviceInfoModel.FromJson(jo.GetObject("deviceinfo"));

                if (dm.deviceInfoModel == null)
                    return null;

                // A missing services array becomes an empty array here, while the online model
                // leaves services null.
                if (jo.IsArray("services"))
                {
                    JsonArray array = jo.GetArray("services");
                    dm.services = new ServiceModel[array.Length];
                    for (Int32 i = 0; i < array.Length; i++)
                        dm.services[i] = ServiceModel.FromJson(array.GetObject(i));
                }
                else
                    dm.services = new ServiceModel[0];

                return dm;
            }
            catch
            {
                return null;
            }
        }
    }

    /// <summary>
    /// Parse Device Offline Message
    /// </summary>
    public class Version1MessagePresenceOfflineModel
    {
        public string Version;
        public string MessageType;
        public string DeviceId;

        /// <summary>
        /// Try to convert a JsonObject to Version1MessagePresenceOfflineModel
        /// </summary>
        /// <param name="jo">jsonObject</param>
        /// <returns>null - if failed. other - success.</returns>
        public static Version1MessagePresenceOfflineModel FromJson(JsonObject jo)
        {
            // No field is checked here; the null result comes only from an exception thrown while
            // reading.
            try
            {
                return new Version1MessagePresenceOfflineModel()
                {
                    Version = jo.GetString("version"),
                    MessageType = jo.GetString("messagetype"),
                    DeviceId = jo.GetString("deviceid")
                };
            }
            catch
            {
                return null;
            }
        }
    }

    /// <summary>
    /// Header and body of an announce or response message.
    /// </summary>
    public class Version1MessagePresenceOnlineModel
    {
        public string Version;
        public string MessageType;
        public string SessionId;
        public DeviceInfoModel deviceInfoModel;
        public ServiceModel[] services;
        public string Extensions;

        public override string ToString()
        {
            return this.ToJson().ToString();
        }

        public JsonObject ToJson()
        {
            JsonObject jo = new JsonObject();
            jo["version"] = new JsonValue(Version);
            jo["messagetype"] = new JsonValue(MessageType);
            // sessionid is written only when set; BuildDeviceMessage sets it on every message it
            // builds.
            if (SessionId != null)
                jo["sessionid"] = new JsonValue(SessionId);
            jo["deviceinfo"] = this.deviceInfoModel.ToJson();

            // The services key is left out when there are none, and FromJson then reads back a
            // null services array.
            if (services != null && services.Length > 0)
            {
                JsonArray serviceArray = new JsonArray();
                foreach (ServiceModel sm in this.services)
                    if (sm != null) serviceArray.Add(sm.ToJson());
                jo["services"] = serviceArray;
            }

            if(!string.IsNullOrEmpty(Extensions))
                jo["extensions"] = new JsonValue(Extensions);

            return jo;
        }

        /// <summary>
        /// Try parse JsonObject to Version1MessagePresenceOnlineModel.
        /// </summary>
        /// <param name="jo">JsonObject</param>
        /// <returns>null - if failed. other - success</returns>
        public static Version1MessagePresenceOnlineModel FromJson(JsonObject jo)
        {
            try
            {
                Version1MessagePresenceOnlineModel om = new Version1MessagePresenceOnlineModel();

                om.Version = jo.GetString("version");
                om.MessageType = jo.GetString("messagetype");

                // sessionid is kept only when it is a JSON string; a numeric one is skipped,
                // SessionId stays null, and ParseDevicePresenseMessage converts that to 0.
                if (jo.IsString("sessionid"))
                    om.SessionId = jo.GetString("sessionid");

                if (!jo.IsObject("deviceinfo"))
                    return null;

                // A malformed deviceinfo gives null, and the message is rejected, as in the body model.
                om.deviceInfoModel = DeviceInfoModel.FromJson(jo.GetObject("deviceinfo"));
                if (om.deviceInfoModel == null)
                    return null;
                if (jo.IsArray("services"))
                {
                    JsonArray array = jo.GetArray("services");
                    om.services = new ServiceModel[array.Length];
                    for (Int32 i = 0; i < array.Length; i++)
                        om.services[i] = ServiceModel.FromJson(array.GetObject(i));
                }

                // Like sessionid, extensions is taken only as a JSON string and otherwise stays
                // null.
                if (jo.IsString("extensions"))
                    om.Extensions = jo.GetString("extensions");

                return om;
            }
            catch
            {
                return null;
            }
        }
    }
    
    public class CloudDeviceListModel
    {
        public Version1MessagePresenceBodyModel[] DeviceList;

        public static CloudDeviceListModel FromJson(String json)
        {
            try
            {
                CloudDeviceListModel cdm = new CloudDeviceListModel();

                JsonObject jo = JsonObject.Parse(json);
                // Without a devicelist array the result is null, not an empty list.
                if (!jo.IsArray("devicelist"))
                    return null;

                JsonArray array = jo.GetArray("devicelist");
                cdm.DeviceList = new Version1MessagePresenceBodyModel[array.Length];
                for (Int32 i = 0; i < array.Length; i++)
                    cdm.DeviceList[i] = Version1MessagePresenceBodyModel.FromJson(array[i] as JsonObject);

                return cdm;
            }
            catch
            {
                return null;
            }
        }
    }
}
