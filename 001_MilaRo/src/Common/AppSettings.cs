/*
 * Gives static access to one settings store for plain key/value settings, the local document
 * folder, the installed version read from the registry, and two lists of shared paths. Each share
 * list lives under its own section (FileShareSetting or MediaShareSetting) as values named by
 * index "0", "1" and so on. AddSharePath appends at the index equal to the current count, and
 * RemoveSharePath shifts later entries down, so indices stay contiguous when ListValueNames lists
 * them in index order. All three share methods take _sharePathsLock, so an add cannot interleave
 * with a removal's shifting.
 */
using System;
using System.IO;
using MilaRo.Common.Diagnostics;
using Microsoft.Win32;

namespace MilaRo.Common
{
    public class ReleaseInfo
    {
        public String Version { get; set; }
        public String PackageURL { get; set; }
        public String InfoURL { get; set; }
    }

    public static class AppSetting
    {
        private const string TAG = "AppSetting";

        /// <summary>
        /// All settings go to the store named by Consts.APP_SETTINGS. _sharePathsLock serialises
        /// changes to the share lists.
        /// </summary>
        private static Settings _instance = new Settings(Consts.APP_SETTINGS);
        private static object _sharePathsLock = new object();

        public static bool Set(string key, string value)
        {
            return _instance.Set(key, value);
        }

        public static string Get(string key)
        {
            return _instance.Get(key);
        }

        /// <summary>
        /// 得到保存本地数据的路径，默认是“我的文档\Evritra\MagicShare”
        /// </summary>
        /// <returns></returns>
        public static string GetLocalDocPath()
        {
            // On first use this defaults to "Documents\Evritra\MagicShare", creates it, and saves
            // it, so later calls return the stored value.
            string path = Get("LocalDocPath");
            if (String.IsNullOrEmpty(path))
            {
                path = Path.Combine(System.Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Evritra\\MagicShare");

                if (!Directory.Exists(path))
                {
                    // A creation failure propagates, so nothing is saved and the next call tries
                    // again.
                    try { Directory.CreateDirectory(path); }
                    catch { throw; }
                }

                Set("LocalDocPath", path);
            }
            return path;
        }

        public static string GetAppVersion()
        {
            // Adding the RegistryKey to a string uses its name, giving a full key path that starts
            // with the hive name, as Registry.GetValue requires.
            var regPath = Registry.LocalMachine + @"\Software\Evritra\MagicShare";
            // On a 64-bit OS the value is read from the 32-bit registry view under Wow6432Node.
            if (Environment.Is64BitOperatingSystem)
            {
                // For x64 host
                regPath = Registry.LocalMachine + @"\Software\Wow6432Node\Evritra\MagicShare";
            }

            try
            {
                // GetValue returns "0.0.0" when the value is missing but null when the key itself
                // is missing; a non-string value throws InvalidCastException and falls to the
                // catch.
                return (string)Registry.GetValue(regPath, "ProductVersion", "0.0.0");
            }
            catch (Exception ex)
            {
                Logger.E(TAG, "Failed to load product version" + ex);
            }

            return "0.0.0";
        }

        public static bool AddSharePath(bool isFileShare, string path)
        {
            string shareType;
            if (isFileShare)
            {
                shareType = "FileShareSetting";
            }
            else
            {
                shareType = "MediaShareSetting";
            }
            lock (_sharePathsLock)
            {
                var runtimePathes = _instance.ListValueNames(shareType);
                // With names "0" to "2" present, the new path is stored under "3"; a null name
                // list starts at "0". Duplicates are not checked, so the same path can be added
                // twice.
                return _instance.Set(shareType, runtimePathes == null ? "0" : runtimePathes.Length.ToString(), path);
            }
        }

        public static bool RemoveSharePath(bool isFileShare, string path)
        {
            string shareType;
            if (isFileShare)
            {
                shareType = "FileShareSetting";
            }
            else
            {
                shareType = "MediaShareSetting";
            }
            lock (_sharePathsLock)
            {

                try
                {
                    var regValuePath = _instance.ListValueNames(shareType);
                    var lastValue = string.Empty;
                    // Trace with names 0, 1, 2 holding A, B, C and path B: 0 is skipped, 1 matches
                    // and is remembered, 2's value C is copied into 1, then 2 is deleted, leaving
                    // A, C. Only the first match is removed, because after it every later entry is
                    // just shifted.
                    foreach (var value in regValuePath)
                    {
                        if (String.IsNullOrEmpty(lastValue))
                        {
                            // cur is to be remove value
                            var valuePath = _instance.Get(shareType, value);
                            if (valuePath == path)
                            {
                                lastValue = value;
                            }
                        }
                        else
                        {
                            _instance.Set(shareType, lastValue, _instance.Get(shareType, value));
                            lastValue = value;
                        }
                    }
                    // A path that is not found leaves lastValue empty, so nothing is deleted and
                    // true is still returned.
                    if (!String.IsNullOrEmpty(lastValue))
                        _instance.Delete(shareType, lastValue);
                    return true;
                }
                catch (Exception ex)
                {
                    // A failure, such as a null name list in the foreach, is logged and reported
                    // as false.
                    Logger.E(TAG, ex);
                }
                return false;
            }
        }

        public static string[] GetSharePaths(bool isFileShare)
        {
            string shareType;
            if (isFileShare)
            {
                shareType = "FileShareSetting";
            }
            else
            {
                shareType = "MediaShareSetting";
            }
            var paths = new System.Collections.Generic.List<string>();
            lock (_sharePathsLock)
            {
                var pathNames = _instance.ListValueNames(shareType);
                // The returned order follows ListValueNames.
                foreach (var pathName in pathNames)
                {
                    paths.Add(_instance.Get(shareType, pathName));
                }
            }
            return paths.ToArray();
        }
    }
}
