/*
 * Copies content from another device into the local document folder as a task with two phases.
 * DoResolve runs first. It finds the source device's content service, browses each pasted
 * container recursively, and turns every pasted item and every file found into a
 * SingleFileTaskAction. Each action gets a target path under the category folder, shortened to
 * length limits and checked not to leave that folder. Resolve then sets the task to ERROR if the
 * total size does not fit on the target drive. DoExecute then runs the waiting actions strictly
 * one after another. Each action is downloaded with WebClient into a ".tmp" file, checked against
 * the expected length, moved into place and stamped with the source modification time.
 * Cancellation through CT is checked between every file and container.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.IO;
using MilaRo.Common.Diagnostics;
using System.Threading;
using System.Net;
using MilaRo.Tasks;
using MilaRo.Common;

namespace MilaRo.Content
{
    class ClipboardTask : TaskBase
    {
        private const String TAG = "ClipboardTask";

        /// <summary>
        /// Folder paths are cut to 247 characters and full file paths to 259 characters.
        /// </summary>
        private const int MAX_PATH = 247;
        private const int MAX_FULL_PATH = 259;

        /// <summary>
        /// Used in DoResolve to look up the source device.
        /// </summary>
        private String _sourceDeviceId;
        /// <summary>
        /// Passed to ContentClient for browsing, and sent as the Cookie header on each download.
        /// </summary>
        private String _token;

        private ContentCategory _contentCategory;
        private ContentObject[] _containers;
        private PasteItem[] _items;

        public ClipboardTask(String taskId, String sourceDeviceId, ContentCategory contentCategory,
            ContentObject[] containers, PasteItem[] items, String token)
            : base(taskId)
        {
            this._sourceDeviceId = sourceDeviceId;
            this._contentCategory = contentCategory;
            this._containers = containers;
            this._items = items;
            this._token = token;
        }

        /// <summary>
        /// Maps the category to a fixed subfolder of the local document path, for example Photo to
        /// "&lt;doc&gt;/Photo". Any other category throws NotImplementedException. ContentClipboard
        /// calls this to create the folder, and the resolve code calls it to bound every target
        /// path.
        /// </summary>
        public String GetTargetPath()
        {
            String docPath = AppSetting.GetLocalDocPath();
            switch (this._contentCategory)
            {
                case ContentCategory.Photo:
                    return Path.Combine(docPath, "Photo");
                case ContentCategory.Music:
                    return Path.Combine(docPath, "Music");
                case ContentCategory.Video:
                    return Path.Combine(docPath, "Video");
                case ContentCategory.Files:
                    return Path.Combine(docPath, "Files");
                default:
                    throw new NotImplementedException();
            }
        }

        // 确定每个文件的目标位置
        protected override void DoResolve()
        {
            // Checked before any network call so that a task cancelled before resolving does no
            // work.
            CT.ThrowIfCancellationRequested();

            Device d = DeviceServer.Instance.GetDevice(this._sourceDeviceId, false);
            // The device's DHMS service entry is the base URL of the content service that
            // ContentClient browses and builds download URLs from.
            String serverUrl = d.Services[DeviceServer.DHMS];
            IContentProvider cp = new ContentClient(serverUrl, this._token, this._sourceDeviceId);

            ContentLibrary cl = (ContentLibrary)Factory.Get(Factory.CONTENT_LIBRARY);

            String targetPath = this.GetTargetPath();

            // Loose items are resolved before containers, so their actions come first in the
            // execution order.
            if (this._items != null)
            {
                ResolveItems(cp, serverUrl, this._items, targetPath);
            }

            if (this._containers != null)
            {
                foreach (ContentObject co in this._containers)
                {
                    ResolveContainer(cp, serverUrl, co, targetPath);
                }
            }

            // Free space is measured on the drive root that holds the target folder.
            DriveInfo dr = new DriveInfo(Path.GetPathRoot(targetPath));

            // An equal size also fails. For example, 10 GB to copy with exactly 10 GB free gives
            // ERROR with NO_ENOUGH_RESOURCE, and ContentClipboard then does not execute the task.
            if(this.TaskInfo.TotalSize >= dr.AvailableFreeSpace)
            {
                TaskInfo.ChangeState(TASK_STATE.ERROR, JsonResult.NO_ENOUGH_RESOURCE);
            }
        }

        // 确定每个容器的目标位置
        private void ResolveContainer(IContentProvider cp, String serverUrl, ContentObject container, String targetPath)
        {
            // Checked on every recursion level, so a cancel stops resolving deep container trees
            // early.
            CT.ThrowIfCancellationRequested();

            ContentResultSet crs = cp.Browse(this._contentCategory, container.ID, 0, -1);

            String sourceUri;
            String targetUri;

            // An empty title falls back to the last segment of the ID, split on either slash. For
            // example, "lib/2019/Holiday" gives "Holiday".
            String collectionName = container.Title;
            if (String.IsNullOrEmpty(collectionName))
            {
                String[] tokens = container.ID.Split(new char[] { '/', '\\' }, StringSplitOptions.RemoveEmptyEntries);
                collectionName = tokens[tokens.Length - 1];
            }
            String collectionPath = ConvertNameToFolder(collectionName);

            // The recursion passes this extended path down, so nested containers become nested
            // folders under the target.
            targetPath = Path.Combine(targetPath, collectionPath);
            if (targetPath.Length > MAX_PATH)
            {
                targetPath = targetPath.Substring(0, MAX_PATH);
            }
            // The check is against the category root, not the parent. For example, a title of ".."
            // survives ConvertNameToFolder and resolves to the document folder itself, which is
            // outside "Photo", so an IOException is thrown.
            if (!IsInsideFolder(targetPath, this.GetTargetPath()))
            {
                throw new IOException("Invalid folder name: " + collectionName);
            }
            
            foreach (ContentItem ci in crs.Items)
            {
                CT.ThrowIfCancellationRequested();

                sourceUri = cp.GetContentUrl(this._contentCategory, ci.ID);

                // GetFileName drops any directory part of the remote file name, so a name cannot
                // add subfolders.
                targetUri = Path.Combine(targetPath, Path.GetFileName(ci.Filename));

                // The cut keeps the extension. For example, a 270-character path ending ".jpg"
                // becomes its first 255 characters plus ".jpg", which is 259 in all.
                if (targetUri.Length > MAX_FULL_PATH)
                {
                    String extension = Path.GetExtension(targetUri);
                    targetUri = targetUri.Substring(0, MAX_FULL_PATH - extension.Length) + extension;
                }

                // Here the bound is the current container's folder, so a file cannot land in a
                // sibling or parent folder.
                if (!IsInsideFolder(targetUri, targetPath))
                {
                    throw new IOException("Invalid file name: " + ci.Filename);
                }


                SingleFileTaskAction ta = new SingleFileTaskAction(sourceUri, targetUri, ci.FileSize, ci.Modified, SyncOperation.Add);
                this.AddNewTaskAction(ta);
            }
            // Subcontainers are handled after this container's files, depth-first, with no limit
            // on depth.
            foreach (ContentContainer cc in crs.Containers)
            {
                CT.ThrowIfCancellationRequested();

                this.ResolveContainer(cp, serverUrl, cc, targetPath);
            }
        }

        // 确定每个文件的目标位置
        private void ResolveItems(IContentProvider cp, String serverUrl, PasteItem[] items, String targetPath)
        {
            // The same steps as for container files, except that the size and date come from the
            // paste request rather than from browsing.
            foreach (PasteItem pi in items)
            {
                CT.ThrowIfCancellationRequested();

                long length = pi.FileSize;
                String fileName = Path.GetFileName(pi.FileName);
                String sourceUri = cp.GetContentUrl(this._contentCategory, pi.Id);

                String targetUri = Path.Combine(targetPath, fileName);

                // When the date is empty or cannot be parsed, the current time is used.
                DateTime modified;
                // DateTime.TryParse uses the current culture's date formats.
                if (!DateTime.TryParse(pi.ModifiedTime, out modified))
                {
                    modified = DateTime.Now.ToUniversalTime();
                }

                if (targetUri.Length > MAX_FULL_PATH)
                {
                    String extension = Path.GetExtension(targetUri);
                    targetUri = targetUri.Substring(0, MAX_FULL_PATH - extension.Length) + extension;
                }

                // For loose items the bound is the category root itself.
                if (!IsInsideFolder(targetUri, targetPath))
                {
                    throw new IOException("Invalid file name: " + pi.FileName);
                }

                SingleFileTaskAction ta = new SingleFileTaskAction(sourceUri, targetUri, length, modified, SyncOperation.Add);
                this.AddNewTaskAction(ta);
            }
        }

        /// <summary>
        /// Compares absolute paths without case and with trailing separators removed. A path is
        /// inside only if it equals the folder or continues with a separator after it, so
        /// "C:\Doc\Photo2\a" is not inside "C:\Doc\Photo".
        /// </summary>
        private static bool IsInsideFolder(String path, String folder)
        {
            char[] separators = { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };
            String fullPath = Path.GetFullPath(path).TrimEnd(separators);
            String fullFolder = Path.GetFullPath(folder).TrimEnd(separators);
            return fullPath.Equals(fullFolder, StringComparison.OrdinalIgnoreCase)
                || fullPath.StartsWith(fullFolder + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Keeps only the last "/"-separated segment of the name and deletes invalid path
        /// characters and ':'. For example, "Music/Live: 2020" becomes "Live 2020". Backslashes and
        /// ".." are left as they are, and the IsInsideFolder checks deal with them.
        /// </summary>
        private static String ConvertNameToFolder(String containerName)
        {
            Assert.IsTrue(!String.IsNullOrEmpty(containerName));

            char[] charSpliters = { '/'};
            String[] tokens = containerName.Split(charSpliters, StringSplitOptions.RemoveEmptyEntries);
            String collectionName = tokens[tokens.Length - 1];

            List<char> invalidChars = new List<char>();
            invalidChars.AddRange(System.IO.Path.GetInvalidPathChars());
            invalidChars.Add(':');
            foreach (char c in invalidChars)
            {
                collectionName = collectionName.Replace(c.ToString(), "");
            }

            return collectionName;
        }

        /// <summary>
        /// Records the start time, then walks TaskActions in list order and skips any action that
        /// is not Waiting. Each waiting action runs as a LongRunning task through the base's
        /// Task_ExecuteAction. Its continuation Task_CheckExecuteActionResult is awaited at once,
        /// so only one file transfers at a time.
        /// </summary>
        protected override void DoExecute()
        {
            base.TaskInfo.StartTime = DateTime.Now.Ticks;

            if (Logger.IsD)
            {
                Logger.D(TAG, "Execute: " + TaskActions.Count + " TaskActions");
            }

            System.Threading.Tasks.Task prevTask = null;

            for (int i = 0; i < TaskActions.Count; i++)
            {
                TaskAction sa = TaskActions[i];
                if (sa.CurrentState != ActionState.Waiting)
                {
                    continue;
                }
                else
                {
                    CT.ThrowIfCancellationRequested();
                    if (prevTask != null)
                    {
                        prevTask.Wait();
                        prevTask = null;
                    }

                    base.TaskInfo.OnTaskActionExcuteStart(sa);

                    // Starting the task with CT means a cancel that arrives first cancels it
                    // before it runs. ContinueWith still runs the result check in that case.
                    System.Threading.Tasks.Task thisTask = System.Threading.Tasks.Task.Factory.StartNew(
                        x => this.Task_ExecuteAction(sa), sa, this.CT, TaskCreationOptions.LongRunning, TaskScheduler.Current);

                    prevTask = thisTask.ContinueWith(this.Task_CheckExecuteActionResult);

                    if (prevTask != null)
                    {
                        prevTask.Wait();
                        prevTask = null;
                    }
                    // Checked after each action so that a cancel stops the loop between files.
                    CT.ThrowIfCancellationRequested();
                }
            }

            if (prevTask != null)
            {
                prevTask.Wait();
                prevTask = null;
            }
        }

        /// <summary>
        /// Assumes a fresh Add action of the single-file kind built during resolve. It blocks until
        /// the download task finishes.
        /// </summary>
        protected override void ExecuteAction(TaskAction sa)
        {
            Assert.IsTrue(sa.Operation == SyncOperation.Add);
            Assert.IsTrue(sa.TransferredSize == 0);
            Assert.IsTrue(sa is SingleFileTaskAction);

            Task<bool> copyTask = this.DoTransfer((SingleFileTaskAction)sa, this.CT);

            try
            {
                copyTask.Wait();
            }
            catch (AggregateException e)
            {
                // Each inner exception is logged. Returning false makes Handle rethrow them as an
                // AggregateException, so a failed transfer still reaches the caller.
                e.Handle((e1) =>
                {
                    Logger.W(TAG, "InnerException: " + e1.ToString());
                    return false;
                });
            }

            // A download that ended as cancelled surfaces here as an OperationCanceledException.
            CT.ThrowIfCancellationRequested();
        }

        /// <summary>
        /// Turns WebClient's event-based download into a Task&lt;bool&gt; through a
        /// TaskCompletionSource. The event handlers complete it, cancel it or fault it.
        /// </summary>
        private Task<bool> DoTransfer(SingleFileTaskAction sa, System.Threading.CancellationToken ct)
        {
            TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();

            // If the returned path exists, it already holds a file with the same write time and
            // length, so the download is skipped as done.
            String targetPath = TrySmartRename(sa.TargetURI, sa.Modified, sa.TotalSize);

            if (File.Exists(targetPath))
            {
                tcs.TrySetResult(true);
                return tcs.Task;
            }

            // The download goes to a ".tmp" file, so a partial file never appears under the final
            // name.
            String tmpTargetPath = targetPath + ".tmp";

            try
            {
                // Folder creation errors are only logged; the download then fails, and that
                // failure is reported through the task.
                String targetFolder = Path.GetDirectoryName(targetPath);
                if (!Directory.Exists(targetFolder))
                {
                    Directory.CreateDirectory(targetFolder);
                }
            }
            catch (Exception e)
            {
                Logger.E(TAG, e);
            }

            if (Logger.IsD)
            {
                Logger.D(TAG, "Download [" + sa.SourceURI + "] to [" + tmpTargetPath + "]");
            }

            Uri uri = new Uri(sa.SourceURI);
            // An IPv4 host gets WebClientEx, and any other host gets a plain WebClient.
            WebClient wc = uri.HostNameType == UriHostNameType.IPv4 ? new WebClientEx() : new WebClient();

            // CancelAsync makes the completion event report Cancelled, which cancels the returned
            // task.
            ct.Register(() => wc.CancelAsync());

            if (String.IsNullOrEmpty(wc.Headers[HttpRequestHeader.Cookie]))
            {
                wc.Headers[HttpRequestHeader.Cookie] = this._token;
            }

            // In order: a cancel or error ends the task, then the length is checked, then the file
            // is moved into place and its time is stamped.
            wc.DownloadFileCompleted += (obj, args) =>
            {
                if (args.Cancelled)
                {
                    tcs.TrySetCanceled();
                    return;
                }
                if (args.Error != null)
                {
                    tcs.TrySetException(args.Error);
                    return;
                }
                try
                {
                    FileInfo fi = new FileInfo(tmpTargetPath);
                    // A length different from the expected size is treated as a failed download,
                    // and the temporary file is deleted below.
                    if (fi.Length != sa.TotalSize)
                    {
                        throw new IOException("file length incorrect: " + fi.Length + " != " + sa.TotalSize);
                    }

                    try
                    {
                        // Clears the final name first, because File.Move throws if the destination
                        // exists. If the delete fails, the Move below throws instead.
                        if (File.Exists(targetPath))
                        {
                            File.Delete(targetPath);
                        }
                    }
                    catch { }

                    File.Move(tmpTargetPath, targetPath);
                    // Stamping the source time lets a later paste of the same file be recognised
                    // by TrySmartRename and skipped.
                    File.SetLastWriteTime(targetPath, sa.Modified);
                    tcs.TrySetResult(true);
                }
                catch (Exception e)
                {
                    // The temporary file is removed on any failure after the download, so no
                    // ".tmp" files are left behind.
                    try
                    {
                        File.Delete(tmpTargetPath);
                    }
                    catch { }
                    tcs.TrySetException(e);
                }
            };

            wc.DownloadProgressChanged += (obj, args) =>
            {
                // Locks the same object as OnTaskActionProgressChanged. Progress is reported only
                // while the action is Working and the task has no error.
                lock (sa)
                {
                    if (sa.CurrentState == ActionState.Working && !this.hasError)
                    {
                        this.OnTaskActionProgressChanged(sa, args.BytesReceived, sa.TotalSize);
                    }
                }
            };

            try
            {
                String targetFolder = Path.GetDirectoryName(targetPath);
                if (!Directory.Exists(targetFolder))
                {
                    Directory.CreateDirectory(targetFolder);
                }
            }
            catch (Exception e)
            {
                Logger.W(TAG, e);
            }
            // The action is passed as the user token of the async download.
            wc.DownloadFileAsync(uri, tmpTargetPath, sa);

            return tcs.Task;
        }

        /// <summary>
        /// Picks where to write a file without overwriting a different one. It returns the first
        /// name that is free or that already holds a file with the same write time and length, and
        /// moves on to the next name if reading the file's details throws. For example, if "a.jpg"
        /// exists with another date, it tries "a (2).jpg", then "a (3).jpg", and so on.
        /// </summary>
        private static String TrySmartRename(String path, DateTime modified, long length)
        {
            String directory = System.IO.Path.GetDirectoryName(path);
            String fileName = System.IO.Path.GetFileNameWithoutExtension(path);
            String extension = System.IO.Path.GetExtension(path);

            String targetFile = path;
            int copyNumber = 1;
            while (copyNumber < int.MaxValue)
            {
                if (!File.Exists(targetFile))
                {
                    return targetFile;
                }

                try
                {
                    FileInfo fi = new FileInfo(targetFile);
                    if (fi.LastWriteTime == modified && fi.Length == length)
                    {
                        return targetFile;
                    }
                }
                catch { }

                copyNumber++;
                targetFile = Path.Combine(directory, fileName + " (" + copyNumber + ")" + extension);
            }

            return path;
        }

        /// <summary>
        /// Converts a cumulative byte count into an increase since the last report. For example,
        /// with TotalSize 1000, 250 bytes already recorded and 400 received, the TransferredSize
        /// becomes 400 and 150 is reported. Counts that are the same or lower are ignored, so each
        /// byte is reported only once.
        /// </summary>
        private void OnTaskActionProgressChanged(TaskAction sa, long bytesTransferred, long bytesTotal)
        {
            Assert.IsTrue(sa.TransferredSize >= 0);

            long newTransferred = 0;
            
            lock (sa)
            {
                // The value is scaled to sa.TotalSize. The caller passes sa.TotalSize as
                // bytesTotal, so the result equals bytesTransferred, apart from rounding.
                long currentTransferred = (long)((double)bytesTransferred / (double)bytesTotal * sa.TotalSize);
                newTransferred = currentTransferred - sa.TransferredSize;

                if (newTransferred <= 0)
                {
                    return;
                }

                sa.TransferredSize = currentTransferred;
            }

            if (sa.CurrentState == ActionState.Working)
            {
                base.TaskInfo.OnTaskActionExecuteProgress(sa, 0, newTransferred);
            }
        }
    }
}
