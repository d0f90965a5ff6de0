/*
 * Provides one process-wide content library that splits each request by category. The File
 * category goes to a FileLibrary created with the object, and every other category goes to a
 * MediaLibrary taken from Factory. Add and Remove also record each root folder in AppSetting under
 * a file or media flag. RestoreShareSetting reads those stored paths back when a library reports
 * no roots. Start and Stop drive both libraries and then the base server, and change notifications
 * from the media library are raised again through ContentChanged.
 */
using MilaRo.Common;
using MilaRo.Common.Diagnostics;
using System;
using System.Collections.Generic;
using System.Threading;

namespace MilaRo.Content
{
    public class ContentLibrary : ServerBase, IContentLibrary, IContentProvider, ICancellable
    {
        private const string TAG = "ContentLibrary";
        /// <summary>
        /// Guards only the creation of the singleton in Instance; no other member takes this lock.
        /// </summary>
        private static readonly object objLock = new object();
        private static ContentLibrary contentLibrary;

        /// <summary>
        /// Backing delegate for the ContentChanged event. It stays null until a handler is added,
        /// which is why it is checked before each raise.
        /// </summary>
        private ContentChangedHandler contentChanged;

        /// <summary>
        /// Private, so instances come only from Instance. Field initializers run before this body,
        /// so fileLibrary already exists here, while mediaLibrary is set only by the assignment
        /// below.
        /// </summary>
        private ContentLibrary()
        {
            mediaLibrary = (MediaLibrary)Factory.Get(Factory.MEDIA_LIBRARY);
            // Only the media library is subscribed, so only its changes are passed on to
            // ContentChanged subscribers.
            this.mediaLibrary.ContentChanged += new ContentChangedHandler(this.mediaLibrary_ContentChanged);
        }

        /// <summary>
        /// Passes the media library's four event arguments through unchanged to whoever subscribed
        /// to ContentChanged.
        /// </summary>
        private void mediaLibrary_ContentChanged(ContentEventType eventType, ContentEventAction action, string srcPath, string desPath)
        {
            if (contentChanged != null)
            {
                contentChanged(eventType, action, srcPath, desPath);
            }
        }

        /// <summary>
        /// Gets the instance.
        /// </summary>
        /// <value>The instance.</value>
        public static ContentLibrary Instance
        {
            get
            {
                // The outer check skips the lock once the instance exists. The inner check stops
                // two threads that both saw null from each constructing an instance.
                if (contentLibrary == null)
                {
                    lock (objLock)
                    {
                        if (contentLibrary == null)
                            contentLibrary = new ContentLibrary();
                    }
                }
                return contentLibrary;
            }
        }

        /// <summary>
        /// Restore the share setting to library
        /// </summary>
        public static void RestoreShareSetting()
        {
            // Any exception from either library or from AppSetting is logged under TAG and
            // swallowed, so a failure part-way keeps whatever roots were already added.
            try
            {
                // Reading Instance first guarantees contentLibrary is constructed, so the later
                // direct uses of the static field are non-null. Stored paths are applied only when
                // the library reports no roots, which leaves a populated library untouched.
                string[] filePaths = Instance.fileLibrary.ListRootFolders(ContentCategory.File);
                if (filePaths == null || filePaths.Length == 0)
                {
                    filePaths = AppSetting.GetSharePaths(true);
                    foreach (string filePath in filePaths)
                        contentLibrary.fileLibrary.Add(ContentCategory.File, filePath);
                }

                // Media roots are probed through the Photo category, and stored media paths are
                // added back under the Music category.
                string[] mediaPaths = contentLibrary.mediaLibrary.ListRootFolders(ContentCategory.Photo);
                if (mediaPaths == null || mediaPaths.Length == 0)
                {
                    mediaPaths = AppSetting.GetSharePaths(false);
                    foreach (string mediaPath in mediaPaths)
                        contentLibrary.mediaLibrary.Add(ContentCategory.Music, mediaPath);
                }
            }
            catch (Exception ex)
            {
                Logger.E(TAG, ex);
            }
        }

        /// <summary>
        /// Assigned once in the constructor; every category other than File is routed here.
        /// </summary>
        MediaLibrary mediaLibrary;
        /// <summary>
        /// Created with the object; it receives only ContentCategory.File requests.
        /// </summary>
        readonly FileLibrary fileLibrary = new FileLibrary();

        #region ServerBase

        /// <summary>
        /// Starts the media library, then the file library, then the base server; Stop follows the
        /// same order.
        /// </summary>
        public override void Start()
        {
            mediaLibrary.Start();
            fileLibrary.Start();
            base.Start();
        }

        public override void Stop()
        {
            mediaLibrary.Stop();
            fileLibrary.Stop();
            base.Stop();
        }

        /// <summary>
        /// Occurs when [content changed].
        /// </summary>
        public event ContentChangedHandler ContentChanged
        {
            add { contentChanged += value; }
            remove { contentChanged -= value; }
        }

        #endregion

        #region IContentLibrary Members

        /// <summary>
        /// Most methods in this region choose a library by the same test: File goes to fileLibrary,
        /// and any other category goes to mediaLibrary.
        /// </summary>
        public string[] ListRootFolders(ContentCategory category)
        {
            if (category == ContentCategory.File)
                return fileLibrary.ListRootFolders(category);
            else
                return mediaLibrary.ListRootFolders(category);
        }

        /// <summary>
        /// Updates the live library first, then persists the path in AppSetting with true for files
        /// and false for media. RestoreShareSetting reads back by the same flag. If the library
        /// call throws, nothing is persisted.
        /// </summary>
        public void Add(ContentCategory category, string rootFolderPath)
        {
            if (category == ContentCategory.File)
            {
                fileLibrary.Add(category, rootFolderPath);
                AppSetting.AddSharePath(true, rootFolderPath);
            }
            else
            {
                mediaLibrary.Add(category, rootFolderPath);
                AppSetting.AddSharePath(false, rootFolderPath);
            }
        }

        /// <summary>
        /// Mirrors Add: the path leaves the live library first and is then dropped from AppSetting
        /// under the same file or media flag.
        /// </summary>
        public void Remove(ContentCategory category, string rootFolderPath)
        {
            if (category == ContentCategory.File)
            {
                fileLibrary.Remove(category, rootFolderPath);
                AppSetting.RemoveSharePath(true, rootFolderPath);
            }
            else
            {
                mediaLibrary.Remove(category, rootFolderPath);
                AppSetting.RemoveSharePath(false, rootFolderPath);
            }
        }

        public void Delete(ContentCategory category, string itemID)
        {
            if (category == ContentCategory.File)
                fileLibrary.Delete(category, itemID);
            else
                mediaLibrary.Delete(category, itemID);
        }

        public void Rename(ContentCategory category, string itemID, string newName)
        {
            if (category == ContentCategory.File)
                fileLibrary.Rename(category, itemID, newName);
            else
                mediaLibrary.Rename(category, itemID, newName);
        }

        /// <summary>
        /// The file library's version call takes no category, while the media library receives the
        /// category.
        /// </summary>
        public string GetVersion(ContentCategory category)
        {
            if (category == ContentCategory.File)
                return fileLibrary.GetVersion();
            else
                return mediaLibrary.GetVersion(category);
        }

        public byte[] GetThumbnail(ContentCategory category, string id, int sizeKind)
        {
            if (category == ContentCategory.File)
                return fileLibrary.GetThumbnail(category, id, sizeKind);
            else
                return mediaLibrary.GetThumbnail(category, id, sizeKind);
        }

        public string GetThumbnailUrl(ContentCategory category, string id, int sizeKind)
        {
            if (category == ContentCategory.File)
                return fileLibrary.GetThumbnailUrl(category, id, sizeKind);
            else
                return mediaLibrary.GetThumbnailUrl(category, id, sizeKind);
        }

        public string GetContentUrl(ContentCategory category, string id)
        {
            if (category == ContentCategory.File)
                return fileLibrary.GetContentUrl(category, id);
            else
                return mediaLibrary.GetContentUrl(category, id);
        }

        public ContentProperties GetProperties(ContentCategory category, string uri)
        {
            if (category == ContentCategory.File)
                return fileLibrary.GetProperties(uri);
            else
                return mediaLibrary.GetProperties(category, uri);
        }

        /// <summary>
        /// For files the category argument is dropped, as it is in Search and GetProperties,
        /// because fileLibrary serves only the File category.
        /// </summary>
        public ContentResultSet Browse(ContentCategory category, string parentContainerId, int start, int count)
        {
            if (category == ContentCategory.File)
                return fileLibrary.Browse(parentContainerId, start, count);
            else
                return mediaLibrary.Browse(category, parentContainerId, start, count);
        }

        public ContentResultSet Search(ContentCategory category, string keyword, SearchType searchType, int start, int count)
        {
            if (category == ContentCategory.File)
                return fileLibrary.Search(keyword, searchType, start, count);
            else
                return mediaLibrary.Search(category, keyword, searchType, start, count);
        }

        /// <summary>
        /// Prepares the file library first and then the media library with the same token; an
        /// exception from the first keeps the second from running.
        /// </summary>
        public void PrepareSync(CancellationToken ct)
        {
            fileLibrary.PrepareSync(ct);
            mediaLibrary.PrepareSync(ct);
        }

        public List<string> ListDeletedItems(ContentCategory category)
        {
            if (category == ContentCategory.File)
                return fileLibrary.ListDeletedItems(category);
            else
                return mediaLibrary.ListDeletedItems(category);
        }

        public void DeleteItemsPermanently(ContentCategory category, List<string> itemIds)
        {
            if (category == ContentCategory.File)
                fileLibrary.DeleteItemsPermanently(category, itemIds);
            else
                mediaLibrary.DeleteItemsPermanently(category, itemIds);
        }

        public List<string> ListItemsBySyncState(ContentCategory category, int state)
        {
            if (category == ContentCategory.File)
                return fileLibrary.ListItemsBySyncState(category, state);
            else
                return mediaLibrary.ListItemsBySyncState(category, state);
        }

        public void SetItemsSyncState(ContentCategory category, List<string> itemIds, int state)
        {
            if (category == ContentCategory.File)
                fileLibrary.SetItemsSyncState(category, itemIds, state);
            else
                mediaLibrary.SetItemsSyncState(category, itemIds, state);
        }

        public void SetCancellationToken(CancellationToken ct)
        {
            
        }

        #endregion
    }
}
