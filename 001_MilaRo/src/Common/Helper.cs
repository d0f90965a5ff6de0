/*
 * Static helpers for strings, hashing, expiry checks, network adapters, file-system permissions
 * and drive types, each standing on its own. The only shared state is a compiled regex for URL id
 * values and the shell folder paths captured when the class is first used, which WriteAccess
 * consults. GetMac and GetMacs return null on any exception, and IsPathInFixedDrive falls back to
 * true when its lookup fails.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Web;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Management;

namespace MilaRo.Common
{
    public class Helper
    {

        /// <summary>
        /// The lookbehind matches the text after "id=" up to the next ampersand or the end, leaving
        /// "id=" itself out of the match.
        /// </summary>
        private static Regex re = new Regex(@"(?<=id=)[^&]*",
               RegexOptions.Compiled);

        /// <summary>
        /// Read once at type initialization; WriteAccess lets these folders pass even when they are
        /// marked read-only.
        /// </summary>
        private static string myDesktop = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
        private static string myDocuments = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        private static string myMusic = Environment.GetFolderPath(Environment.SpecialFolder.MyMusic);
        private static string myPictures = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
        private static string myVideos = Environment.GetFolderPath(Environment.SpecialFolder.MyVideos);

        public static string[] Split(string from)
        {
            return Split(from, new string[] { Environment.NewLine });
        }

        public static string[] Split(string from, string[] seperators)
        {
            // Empty pieces are dropped, so consecutive separators or a trailing newline add no
            // blank entries.
            return from.Split(seperators, StringSplitOptions.RemoveEmptyEntries);
        }
        public static void CreateFolder(string filePath)
        {

            // Takes everything before the last backslash, e.g. "C:\a\b\f.txt" gives "C:\a\b"; a
            // path with no backslash makes Substring throw ArgumentOutOfRangeException.
            string dirPath = filePath.Substring(0, filePath.LastIndexOf(@"\"));

            if (!Directory.Exists(dirPath))
                Directory.CreateDirectory(dirPath);
        }

        /// <summary>
        /// Returns the MD5 of the UTF-8 bytes as 32 uppercase hex characters.
        /// </summary>
        public static string StringToMD5(string s)
        {
            MD5 md5 = MD5.Create();
            byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(s));
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < hash.Length; i++)
            {
                sb.Append(hash[i].ToString("X2"));
            }
            return sb.ToString();
        }

        public static bool IsExpired(DateTime beginTime, uint duration)
        {
            // Elapsed seconds are truncated, so with duration 60 an elapsed 60.9 s gives 60 and is
            // not expired, while 61.2 s gives 61 and is.
            if (duration < (DateTime.Now.Ticks - beginTime.Ticks) / TimeSpan.TicksPerSecond)
                return true;
            return false;
        }

        /// <summary>
        /// utcTime counts milliseconds since the Unix epoch; the result is true once that moment
        /// has passed.
        /// </summary>
        public static bool IsExpired(double utcTime)
        {
            DateTime dt = new System.DateTime(1970, 1, 1, 0, 0, 0);
            dt = dt.AddMilliseconds(utcTime);
            // The constructed value has unspecified kind, which ToLocalTime treats as UTC, so
            // comparing it with local Now is consistent.
            DateTime ltime = dt.ToLocalTime();

            if (ltime < System.DateTime.Now)
                return true;
            return false;
        }


        //为了兼容 Windows7，有多个首选网络物理地址也无妨，取第一个即可
        public static String GetMac()
        {
            try
            {
                NetworkInterface[] interfaces = NetworkInterface.GetAllNetworkInterfaces();
                // Returned unchanged when no adapter qualifies.
                string mac = "";
                foreach (NetworkInterface ni in interfaces)
                {
                    // Only IPv4-capable wired or Wi-Fi adapters count, and the loop stops at the
                    // first with a non-blank address.
                    if (ni.Supports(NetworkInterfaceComponent.IPv4))
                        if (ni.NetworkInterfaceType == NetworkInterfaceType.Ethernet
                            || ni.NetworkInterfaceType == NetworkInterfaceType.GigabitEthernet
                            || ni.NetworkInterfaceType == NetworkInterfaceType.Wireless80211)
                        {
                            mac = ni.GetPhysicalAddress().ToString().Replace(":", "");
                            if (!string.IsNullOrWhiteSpace(mac))
                                break;
                        }
                }

                return mac;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Collects every qualifying address in adapter order; unlike GetMac it leaves out
        /// GigabitEthernet adapters.
        /// </summary>
        public static string[] GetMacs()
        {
            try
            {
                NetworkInterface[] interfaces = NetworkInterface.GetAllNetworkInterfaces();
                List<string> macs = new List<string>();
                foreach (NetworkInterface ni in interfaces)
                {
                    if (ni.Supports(NetworkInterfaceComponent.IPv4))
                        if (ni.NetworkInterfaceType == NetworkInterfaceType.Ethernet
                            || ni.NetworkInterfaceType == NetworkInterfaceType.Wireless80211
                            )
                        {
                            string mac = ni.GetPhysicalAddress().ToString().Replace(":", "");
                            if (!string.IsNullOrWhiteSpace(mac))
                                macs.Add(mac);
                        }
                }

                return macs.ToArray();
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the URL-decoded value of the first "id=" match, e.g.
        /// "?x=1&amp;id=ab%20c&amp;y=2" gives "ab c", or an empty string when there is none.
        /// </summary>
        public static string GetIdFromConentUrl(string contentUrl)
        {
            MatchCollection res = re.Matches(contentUrl);
            foreach (Match m in res)
            {
                if (m.Success)
                    return HttpUtility.UrlDecode(m.Value);
            }
            return string.Empty;
        }

        /// <summary>
        /// True only if the path exists and is not read-only (the shell folders excepted), no deny
        /// rule for the current user or their groups covers WriteData, and some allow rule for them
        /// does.
        /// </summary>
        public static bool WriteAccess(string path, bool isFile)
        {
            AuthorizationRuleCollection collection ;
            if (isFile)
            {
                var info = new FileInfo(path);
                if (!info.Exists)
                    return false;
                if ((info.Attributes & FileAttributes.ReadOnly) != 0)
                    return false;
                collection = info.GetAccessControl()
                    .GetAccessRules(true, true, typeof(SecurityIdentifier));
            }
            else
            {
                var info = new DirectoryInfo(path);
                if (!info.Exists)
                    return false;
                if ((info.Attributes & FileAttributes.ReadOnly) != 0)
                {
                    if (!new string[] { myDesktop, myDocuments, myMusic, myPictures, myVideos }.Contains(info.FullName))
                        return false;
                }
                collection = info.GetAccessControl()
                    .GetAccessRules(true, true, typeof(SecurityIdentifier));
            }
            
            // Group and user SIDs of the current process identity; rules are compared by SID
            // because GetAccessRules was asked for SecurityIdentifier references.
            var groups = WindowsIdentity.GetCurrent().Groups;
            var sidCurrentUser = WindowsIdentity.GetCurrent().User.Value;
            //check deny
            if (collection.OfType<FileSystemAccessRule>()
                .Any(r => (groups.Contains(r.IdentityReference) || r.IdentityReference.Value == sidCurrentUser)
                    && r.AccessControlType == AccessControlType.Deny
                    && (r.FileSystemRights & FileSystemRights.WriteData) == FileSystemRights.WriteData))
                return false;
            // A rule counts only if it carries the full WriteData bit; both explicit and inherited
            // rules are considered.
            return collection.OfType<FileSystemAccessRule>()
                .Any(r => (groups.Contains(r.IdentityReference) || r.IdentityReference.Value == sidCurrentUser)
                    && r.AccessControlType == AccessControlType.Allow
                    && (r.FileSystemRights & FileSystemRights.WriteData) == FileSystemRights.WriteData);
        }

        /// <summary>
        /// Returns false for drives that are not fixed; for fixed drives it walks WMI disks,
        /// partitions and logical disks to find this drive letter, and returns false only if that
        /// disk reports a USB interface.
        /// </summary>
        public static bool IsPathInFixedDrive(string path)
        {
            DriveInfo drive = new DriveInfo(path);
            if (drive.DriveType != DriveType.Fixed) return false;
            // Root "C:\" becomes "C:", the form used by Win32_LogicalDisk DeviceID.
            string letter = Path.GetPathRoot(path).Substring(0, 2);
            try
            {
                using (ManagementClass disks = new ManagementClass("Win32_DiskDrive"))
                using (ManagementObjectCollection disksCollection = disks.GetInstances())
                {
                    foreach (ManagementObject disk in disksCollection)
                    {
                        using (ManagementObject partition = disk)
                        using (ManagementObjectCollection partitionsCollection = partition.GetRelated("Win32_DiskPartition"))
                        {
                            foreach (ManagementObject partitionOrig in partitionsCollection)
                            using (ManagementObject partT = partitionOrig)
                            using (ManagementObjectCollection drivesCollection = partT.GetRelated("Win32_LogicalDisk"))
                            {
                                foreach (ManagementObject driveOrig in drivesCollection)
                                {
                                    string deviceID = driveOrig.Properties["DeviceID"].Value as string;
                                    if (string.Compare(deviceID, letter, true) == 0)
                                    {
                                        // partition holds the Win32_DiskDrive object from the
                                        // outer loop, so InterfaceType is the disk's bus type.
                                        string interfaceType = partition.Properties["InterfaceType"].Value as string;
                                        return string.Compare(interfaceType, "USB", true) != 0;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
            }
            // Reached when no logical disk matches or WMI throws, so the drive is then treated as
            // fixed.
            return true;
        }

    }
}
