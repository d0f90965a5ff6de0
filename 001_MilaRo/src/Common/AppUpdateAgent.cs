/*
 * Checks a remote XML manifest for a newer release, then downloads and launches its installer when
 * asked. Start spawns one background thread running CheckLatestRelease, which fetches the manifest
 * with retries and parses it into NewReleaseInfo. When CompareVersion finds the remote version
 * newer than the running one, it raises NewReleasePackageFoundEvent on that background thread.
 * DownloadReleasePackage then picks a temp path and streams the package through the shared
 * WebClient, whose handlers forward progress and completion to the public events.
 * ExecuteReleasePackage runs the file at ReleasePackageLocalPath; if no existing file is there, it
 * logs and returns false.
 */
using System;
using System.ComponentModel;
using System.Net;
using System.IO;
using System.Diagnostics;
using System.Threading;
using System.Xml.Linq;
using MilaRo.Common.Diagnostics;
using System.Net.NetworkInformation;

namespace MilaRo.Common
{
    public class AppUpdateAgent
    {
        #region Property
        public string NewVersion
        {
            get
            {
                return NewReleaseInfo.Version;
            }
        }

        public string InfoURL
        {
            get
            {
                return NewReleaseInfo.InfoURL;
            }
        }

        public string ReleasePackageLocalPath
        {
            get;
            private set;
        }

        public long ReleasePackageFileLength
        {
            get;
            private set;
        }

        /// <summary>
        /// Replaced as a whole after each successful manifest parse. NewVersion and InfoURL read
        /// through it, so they show the default instance until the first check succeeds.
        /// </summary>
        ReleaseInfo NewReleaseInfo = new ReleaseInfo();

        public event NewReleasePackageFoundHandler NewReleasePackageFoundEvent;
        public event ReleasePackageDownloadProgressChangedHandler ReleasePackageDownloadProgressChangedEvent;
        public event ReleasePackageDownloadCompletedHandler ReleasePackageDownloadCompletedEvent;
        #endregion Property

        private const string TAG = "AppUpdateAgent";

        /// <summary>
        /// Shared by the first download, the retry and cancellation, so all three act on the same
        /// async operation and raise the same events.
        /// </summary>
        WebClient _wc = new WebClient();
        /// <summary>
        /// Keeps Start from spawning a second thread. UpdateNewReleaseInfo also rewrites it and
        /// sets it false when a fetch attempt throws. That stops CheckLatestRelease from comparing
        /// or raising the event, and it lets Start run again.
        /// </summary>
        bool _isStarted = false;

        public AppUpdateAgent()
        {
            _wc.DownloadProgressChanged += _wc_DownloadProgressChanged;
            _wc.DownloadFileCompleted += _wc_DownloadFileCompleted;
            _wc.Proxy = WebRequest.GetSystemWebProxy();
        }

        public void Start()
        {
            if (!_isStarted)
            {
                _isStarted = true;
                Thread th = new Thread(CheckLatestRelease) { IsBackground = true };
                th.Start();
            }
        }

        public void DownloadReleasePackage()
        {
            try
            {
                string folder = Path.GetTempPath();
                if (!Directory.Exists(folder))
                {
                    Directory.CreateDirectory(folder);
                }
                // GetTempFileName supplies a unique stem, so the installer gets a name of the form
                // Setup.<stem>.exe in the temp folder; any file already at that path is removed
                // first.
                string localPath = Path.Combine(folder, "Setup." + Path.GetFileNameWithoutExtension(Path.GetTempFileName()) + ".exe");
                if (File.Exists(localPath)) File.Delete(localPath);
                ReleasePackageLocalPath = localPath;
            }
            catch { }
            // A failure while choosing the path is swallowed and leaves ReleasePackageLocalPath at
            // its earlier value.
            try
            {
                var url = new Uri(NewReleaseInfo.PackageURL);
                // The package URL is requested once, synchronously, only to read a positive
                // Content-Length into ReleasePackageFileLength. The request is then aborted and
                // the real transfer goes through the shared WebClient.
                WebRequest wr = WebRequest.Create(url);
                var response = wr.GetResponse();
                if (response.ContentLength > 0)
                {
                    ReleasePackageFileLength = response.ContentLength;
                }
                wr.Abort();
                response.Close();

                _wc.DownloadFileAsync(url, ReleasePackageLocalPath);
            }
            catch (Exception e)
            {
                // Any failure before the async download starts, including an empty or malformed
                // PackageURL, is reported through the same completion path with Cancelled false.
                // Subscribers therefore get one failure signal either way.
                _wc_DownloadFileCompleted(null, new AsyncCompletedEventArgs(e, false, null));
            }
        }

        public void DownloadReleasePackageAgain()
        {
            try
            {
                var url = new Uri(NewReleaseInfo.PackageURL);
                // Reuses the URL and local path from the last DownloadReleasePackage. Exceptions
                // raised while starting are swallowed, so no completion event reports them.
                _wc.DownloadFileAsync(url, ReleasePackageLocalPath);
            }
            catch { }
        }

        public void CancelReleasePackageDownload()
        {
            _wc.CancelAsync();
        }

        public bool ExecuteReleasePackage()
        {
            if (!File.Exists(ReleasePackageLocalPath))
            {
                Logger.W(TAG, "InstallPackage doesn't exist:\t " + ReleasePackageLocalPath);
                return false;
            }
            try
            {
                ProcessStartInfo si = new ProcessStartInfo(this.ReleasePackageLocalPath);
                Process process = Process.Start(si);
                // A started process counts as success. Any failure to start, including a null
                // Process result, ends in the catch and returns false.
                return process.Id > 0;
            }
            catch (Exception e)
            {
                Logger.W(TAG, e);
                return false;
            }
        }

        void CheckLatestRelease()
        {
            UpdateNewReleaseInfo();
            if (!_isStarted)
            {
                return;
            }
            var isNewVersionFound = CompareVersion(AppSetting.GetAppVersion(), NewReleaseInfo.Version);
            if (isNewVersionFound && NewReleasePackageFoundEvent != null)
            {
                NewReleasePackageFoundEvent(NewReleaseInfo.Version);
            }
        }

        void UpdateNewReleaseInfo()
        {
            // Makes up to five attempts. After each failed attempt it stops early if no network is
            // available. Otherwise it sleeps 1000 * i * 2 ms before moving on: 2 s, 4 s, 6 s, 8 s,
            // then 10 s.
            for (int i = 1; i <= 5; i++)
            {
                var fileName = Path.GetTempFileName() + ".xml";
                try
                {
                    WebClient wc = new WebClient();
                    wc.Proxy = WebRequest.GetSystemWebProxy();
                    // The tick count makes every request URL unique, so caches between here and
                    // the server cannot return an older manifest.
                    var url = string.Format("{0}?random={1}", Consts.APP_UPDATE_XML_URL, DateTime.Now.Ticks);
                    wc.DownloadFile(url, fileName);
                    if (File.Exists(fileName))
                    {
                        NewReleaseInfo = ParseNewReleaseXml(fileName);
                        _isStarted = true;
                        break;
                    }
                }
                catch (Exception e)
                {
                    Logger.W(TAG, e);
                    _isStarted = false;
                }
                finally
                {
                    try { File.Delete(fileName); }
                    catch { }
                }

                if (!NetworkInterface.GetIsNetworkAvailable())
                {
                    break;
                }
                Thread.Sleep(1000 * i * 2);
            }
        }

        /// <summary>
        /// Missing elements or an unreadable file leave the matching fields of the returned
        /// ReleaseInfo at their defaults; parse errors are logged, not thrown.
        /// </summary>
        static ReleaseInfo ParseNewReleaseXml(string fileName)
        {
            if (Logger.IsD) Logger.D(TAG, "ParseNewReleaseXml: " + fileName);
            var info = new ReleaseInfo();
            try
            {
                var doc = XDocument.Load(fileName);
                var ver = doc.Root.Element(XName.Get("version"));
                if (ver != null)
                {
                    info.Version = ver.Value;
                }
                var url_package = doc.Root.Element(XName.Get("package-url"));
                if (url_package != null)
                {
                    info.PackageURL = url_package.Value;
                }
                var url_desc = doc.Root.Element(XName.Get("desc-url"));
                if (url_desc != null)
                {
                    info.InfoURL = url_desc.Value;
                }
            }
            catch (Exception e)
            {
                Logger.W(TAG, "parse new release xml failed: " + e.ToString());
            }
            return info;
        }

        private void _wc_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                Logger.W(TAG, "Download Package Failed: " + e.Error);
            }
            if (this.ReleasePackageDownloadCompletedEvent != null)
            {
                this.ReleasePackageDownloadCompletedEvent(e.Cancelled, e.Error);
            }
        }

        private void _wc_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            if (this.ReleasePackageDownloadProgressChangedEvent != null)
            {
                this.ReleasePackageDownloadProgressChangedEvent(e.ProgressPercentage, e.BytesReceived, e.TotalBytesToReceive);
            }
        }

        /// <summary>
        /// Returns true only when newVersion is strictly newer, comparing dot-separated integer
        /// parts from left to right. For example, 1.2.3 against 1.10.0 gives true at the second
        /// part (2 &lt; 10), and equal versions give false. An empty oldVersion counts as outdated
        /// and an empty newVersion as not newer. Any non-numeric part gives false.
        /// </summary>
        public static bool CompareVersion(string oldVersion, string newVersion)
        {
            if (string.IsNullOrEmpty(oldVersion)) return true;
            if (string.IsNullOrEmpty(newVersion)) return false;
            var olds = oldVersion.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries); ;
            var news = newVersion.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
            // Versions with different part counts, such as 1.2 against 1.2.1, trip the assertion
            // and then compare as not newer.
            Assert.IsTrue(olds.Length == news.Length);
            if (olds.Length != news.Length) return false;
            for (int i = 0; i < olds.Length; i++)
            {
                int o = 0;
                int n = 0;
                if (!int.TryParse(olds[i], out o) || !int.TryParse(news[i], out n))
                {
                    return false;
                }
                if (o < n) return true;
                if (o > n) return false;
            }
            return false;
        }
    }
}
