/*
 * Runs HTTP file uploads and downloads through a WebClient subclass with no timeout and no
 * caching. It relays the client's progress and completion events to the caller's ProgressHandler
 * and CompletedHandler, together with a caller-supplied cookie. The cookie and the download target
 * path are single fields that each start call overwrites, so they describe only the most recent
 * transfer. A failed or cancelled download deletes its partly written file before the completion
 * handler runs.
 */
using System;
using System.Net;
using System.IO;
using MilaRo.Common.Diagnostics;
using System.Security.Cryptography.X509Certificates;
using System.ComponentModel;

namespace MilaRo.Common
{
    public class FileTransferClient : IDisposable
    {
        public static string statusDesc=string.Empty;

        const string TAG = "FileTransferClient";

        /// <summary>
        /// Set by each start call and passed back with every progress and completion callback, so
        /// callers can tell which request an event belongs to.
        /// </summary>
        private object _cookie;

        public object Requester
        {
            get { return _cookie; }
            set { _cookie = value; }
        }

        /// <summary>
        /// Remembered so a cancelled or failed download can delete its partial file.
        /// </summary>
        private string currentDownloadFile = string.Empty;

        #region IDisposable Members
        protected bool disposed = false;
        #endregion

        private class MyWebClient : WebClient
        {
            protected override WebRequest GetWebRequest(Uri address)
            {
                HttpWebRequest request = base.GetWebRequest(address) as HttpWebRequest;
                // -1 disables the request timeout, so long transfers are not cut off.
                request.Timeout = -1;
                request.CachePolicy = new System.Net.Cache.RequestCachePolicy(System.Net.Cache.RequestCacheLevel.NoCacheNoStore);
                // With write buffering off, uploads stream the file instead of holding the whole
                // body in memory first.
                request.AllowWriteStreamBuffering = false;
                return request;
            }
        }


        public CompletedHandlerDelegate CompletedHandler;
        public ProgressHandlerDelegate ProgressHandler;

        public WebClient MyClient { get; set; }

        public FileTransferClient()
        {
            MyClient = new MyWebClient();
            MyClient.UploadProgressChanged += MyClient_UploadProgressChanged;
            MyClient.UploadFileCompleted += MyClient_UploadFileCompleted;
            MyClient.DownloadProgressChanged += MyClient_DownloadProgressChanged;
            MyClient.DownloadFileCompleted += MyClient_DownloadFileCompleted;
        }


        /// <summary>
        /// Returns at once and reports through the handlers; WebClient throws if another of its
        /// operations is still running.
        /// </summary>
        public void HttpUploadFileAsync(string uploadURL, string localFilePath, object cookie = null)
        {
            this._cookie = cookie;
            MyClient.UploadFileAsync(new Uri(uploadURL), localFilePath);
        }

        public void HttpDownloadFileAsync(string downloadURL, string localFilePath, object cookie = null)
        {
            this._cookie = cookie;
            // Ensures the target file's folder exists before WebClient opens the file;
            // Helper.CreateFolder needs a backslash in the path.
            Helper.CreateFolder(localFilePath);
            this.currentDownloadFile = localFilePath;
            MyClient.DownloadFileAsync(new Uri(downloadURL), localFilePath);
        }

        /// <summary>
        /// Clears both handlers before cancelling, so the caller gets no further progress or
        /// completion callback for this transfer.
        /// </summary>
        public void Cancel()
        {
            ProgressHandler = null;
            CompletedHandler = null;
            if (MyClient.IsBusy)
                MyClient.CancelAsync();
        }


        private void MyClient_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            if (ProgressHandler != null)
                ProgressHandler(e, _cookie);
        }

        private void MyClient_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            // Cancelled or failed downloads leave a partial file; removing it is best effort, and
            // an error is only logged.
            if (e.Cancelled || e.Error != null)
            {
                try
                {
                    if (File.Exists(currentDownloadFile))
                        File.Delete(currentDownloadFile);
                }
                catch (Exception ex)
                {
                    Logger.W(TAG, ex);
                }
            }

            if (CompletedHandler != null)
                CompletedHandler(e, _cookie);
        }

        private void MyClient_UploadProgressChanged(object sender, UploadProgressChangedEventArgs e)
        {
            if (ProgressHandler != null)
                ProgressHandler(e, _cookie);
        }

        private void MyClient_UploadFileCompleted(object sender, UploadFileCompletedEventArgs e)
        {
            if (CompletedHandler != null)
                CompletedHandler(e, _cookie);
        }

        #region IDisposable Members
        public void Dispose()
        {
            Dispose(true);
            //Suppress the call of the finalizer method because we
            //already have released our resources.
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Disposes the WebClient once; later calls do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (MyClient != null) MyClient.Dispose();

                disposed = true;
            }
        }
        #endregion

    }
}
