/*
 * Wraps a COM media content library behind category-based operations for photos, music and videos.
 * It lists and changes shared root folders, browses and searches items, reads properties and
 * thumbnails, deletes and renames files, and tracks deleted items and sync states. Every operation
 * uses one library object, created lazily per MediaLibrary instance, and converts between the
 * caller's forward-slash ids and the backslash paths passed to the library. Browse turns
 * slash-separated container ids into library browse types and container keys, and GetThumbnail
 * reuses Browse to build album covers for folder ids. Library change notifications arrive on the
 * nested callback class, which maps them to content event values and raises ContentChanged.
 */
namespace MilaRo.Content
{
    using CLContentLibraryLib;
    using Common;
    using Common.Diagnostics;
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Threading;

    /// <summary>
    /// Holds one library object per instance, and every public method goes through it, so all of
    /// them see the same shared-folder list and item database.
    /// </summary>
    public class MediaLibrary : ServerBase
    {
        #region create CL object on demand

        /// <summary>
        /// Tag passed to every Logger call in this class, including those made from the nested
        /// callback class.
        /// </summary>
        private const string TAG = "MediaLibrary";
        /// <summary>
        /// Backing delegate for ContentChanged. The callback class reads it directly to raise the
        /// event, and the add and remove accessors replace it atomically instead of taking a lock.
        /// </summary>
        private ContentChangedHandler _contentChanged;
        /// <summary>
        /// Created on first use and never reset, so a single library object serves this instance
        /// for its whole lifetime.
        /// </summary>
        private CLContentLibraryLib.IIContentLibrary _globalCyberLink;
        /// <summary>
        /// Static, so the album background is loaded once per process and shared by all instances.
        /// GenerateAlbumThumbnail clones it before drawing, which keeps the cached copy unchanged.
        /// </summary>
        private static Image _albumBackgroundImage;
        // fire content changed event
        public event ContentChangedHandler ContentChanged
        {
            // Lock-free subscribe: read the current delegate, build a combined one, and publish it
            // only if the field still holds what was read. If another thread changed the field in
            // between, CompareExchange returns that newer value, which becomes the next snapshot,
            // and the loop retries until the publish succeeds.
            add
            {
                ContentChangedHandler snapshot;
                ContentChangedHandler current = this._contentChanged;
                do
                {
                    snapshot = current;
                    ContentChangedHandler updated = (ContentChangedHandler)Delegate.Combine(snapshot, value);
                    // CompareExchange returns the value the field held before the exchange, and
                    // that value equals snapshot only when this thread's update was stored.
                    current = Interlocked.CompareExchange<ContentChangedHandler>(ref this._contentChanged, updated, snapshot);
                }
                while (!ReferenceEquals(current, snapshot));
            }
            // Unsubscribe uses the same retry loop. Delegate.Remove returns the snapshot unchanged
            // if value was never added, and it returns null once the last handler is removed.
            remove
            {
                ContentChangedHandler snapshot;
                ContentChangedHandler current = this._contentChanged;
                do
                {
                    snapshot = current;
                    ContentChangedHandler updated = (ContentChangedHandler)Delegate.Remove(snapshot, value);
                    current = Interlocked.CompareExchange<ContentChangedHandler>(ref this._contentChanged, updated, snapshot);
                }
                while (!ReferenceEquals(current, snapshot));
            }
        }

        /// <summary>
        /// Double-checked creation. The unlocked null test keeps later calls from locking, and the
        /// second test inside the lock stops two threads that both saw null from each creating an
        /// object. The lock is taken on this instance.
        /// </summary>
        internal CLContentLibraryLib.IIContentLibrary GetCyberlinkInstance()
        {
            if (this._globalCyberLink == null)
            {
                lock (this)
                {
                    if (this._globalCyberLink == null)
                    {
                        // The elapsed ticks across construction give the creation time that is
                        // logged. For example, 25,000,000 ticks become a TimeSpan of 2.5 seconds,
                        // because one second is 10,000,000 ticks.
                        var start = DateTime.Now;
                        var startTicks = start.Ticks;
                        this._globalCyberLink = new CLContentLibraryLib.IContentLibraryClass();
                        var duration = new TimeSpan(DateTime.Now.Ticks - startTicks);
                        Logger.I(TAG, "Create Cyberlink Instance Used: {0} seconds ", duration.TotalSeconds);
                    }
                }
            }

            return this._globalCyberLink;
        }
        #endregion

        /// <summary>
        /// Exposed to COM so the library can call back into managed code. MediaLibrary must be
        /// assigned before the first callback, because onCallback dereferences it without a null
        /// check.
        /// </summary>
        [ComVisible(true)]
        public class CyberlinkCallback : CLContentLibraryLib.ICLLibCallback, CLContentLibraryLib.IICLLibCallback
        {
            /// <summary>
            /// Gets or sets the media library.
            /// </summary>
            /// <value>The media library.</value>
            public MediaLibrary MediaLibrary
            {
                get;
                set;
            }

            /// <summary>
            /// Translates the two library enums into content event values and raises ContentChanged
            /// with both file paths. Either mapping helper throws NotSupportedException for a value
            /// it does not list. Such an exception, or one thrown by a handler, skips the log line,
            /// because logging comes after dispatch.
            /// </summary>
            public void onCallback(CLContentLibraryLib.MainEvent bstrEvent, CLContentLibraryLib.SubEvent bstrSubEvent, String bstrSrcFilePath, String bstrDestFilePath)
            {
                // A nested class may read the owner's private delegate field. A null field means
                // there are no subscribers, so nothing is raised.
                if (this.MediaLibrary._contentChanged != null)
                {
                    this.MediaLibrary._contentChanged(MainEventToContentEventType(bstrEvent), SubEventToContentEventAction(bstrSubEvent),
                    bstrSrcFilePath, bstrDestFilePath);
                }
                Logger.E(TAG, bstrEvent + "-" + bstrSubEvent + "-" + bstrSrcFilePath + "-" + bstrDestFilePath);
            }
        }

        #region Customs

        /// <summary>
        /// Starts the libraries.
        /// </summary>
        public override void Start()
        {
        }

        /// <summary>
        /// Lists the root folders.
        /// </summary>
        /// <param name="category">The category.</param>
        /// <returns></returns>
        public string[] ListRootFolders(ContentCategory category)
        {
            // The category argument is not used. Every category reads the same share list, which
            // is requested with ContentType.ALL.
            CLContentLibraryLib.IIContentLibrary cyberLink = GetCyberlinkInstance();
            List<string> folders = new List<string>();
            Array foldersFromCyberlink = cyberLink.GetShareFolderList(ContentType.ALL);

            // might be null
            if (foldersFromCyberlink != null)
            {
                // Each element of the returned Array is cast to string by the foreach, so an
                // element of another type would throw InvalidCastException.
                foreach (string folder in foldersFromCyberlink)
                {
                    folders.Add(folder);
                }
            }

            // When the library returns no list, the result is an empty array, so callers never
            // receive null from this method.
            return folders.ToArray();
        }


        /// <summary>
        /// Tasks the add.
        /// </summary>
        /// <param name="category">The category.</param>
        /// <param name="rootFolderPath">The root folder path.</param>
        public void Add(ContentCategory category, string rootFolderPath)
        {
            // Adds the folder for all content types regardless of category, so one share serves
            // photos, music and videos alike.
            CLContentLibraryLib.IIContentLibrary cyberLink = GetCyberlinkInstance();
            cyberLink.AddShareFolder(ContentType.ALL, rootFolderPath);
        }

        /// <summary>
        /// Removes the specified root folder path.
        /// </summary>
        /// <param name="category">The category.</param>
        /// <param name="rootFolderPath">The root folder path.</param>
        public void Remove(ContentCategory category, string rootFolderPath)
        {
            CLContentLibraryLib.IIContentLibrary cyberLink = GetCyberlinkInstance();
            // Removal also ignores the category and drops the folder for every content type.
            cyberLink.RemoveShareFolder(ContentType.ALL, rootFolderPath);
        }

        /// <summary>
        /// Deletes the specified identifier.
        /// </summary>
        /// <param name="category">The category.</param>
        /// <param name="itemID">The item identifier.</param>
        public void Delete(ContentCategory category, string itemID)
        {
            try
            {
                CLContentLibraryLib.IIContentLibrary cyberLink = GetCyberlinkInstance();

                // GetContentUrl throws NotSupportedException for a folder id and
                // UnauthorizedAccessException for a path outside every share. Both are thrown
                // before any file is touched, and neither is caught here.
                string contentUrl = GetContentUrl(category, itemID);
                File.Delete(contentUrl);

                // The database entry is removed only after File.Delete returns. A delete that
                // fails for another reason, such as a locked file or missing permission, throws
                // past this line and leaves the library record in place.
                cyberLink.RemoveSingleDeletedItemFromDB(contentUrl);
            }
            catch (FileNotFoundException)
            {
                // do nothing
            }
        }

        /// <summary>
        /// Renames the specified itemid.
        /// </summary>
        /// <param name="category">The category.</param>
        /// <param name="itemid">The itemid.</param>
        /// <param name="newName">The new name.</param>
        public void Rename(ContentCategory category, string itemID, string newName)
        {
            // The old path passes the share check inside GetContentUrl, and the new path is then
            // checked separately below.
            var oldFileName = this.GetContentUrl(category, itemID);
            var file = new FileInfo(oldFileName);
            // The original extension is always appended to newName. For C:/Media/beach.jpg and
            // newName trip, the target is C:\Media\trip.jpg, while newName trip.jpg would give
            // trip.jpg.jpg.
            var newFileName = Path.Combine(file.DirectoryName, newName) + file.Extension;

            // The check resolves the combined path with GetFullPath, so a newName that contains
            // ..\ segments is judged by the folder it actually lands in.
            if (!this.IsInSharedFolder(newFileName))
            {
                throw new UnauthorizedAccessException();
            }

            // An existing target is refused with FileAlreadyExistsException before File.Move,
            // which would otherwise throw IOException for an existing destination.
            if (File.Exists(newFileName))
            {
                throw new FileAlreadyExistsException();
            }

            // Only the file on disk is moved. This method makes no library call.
            File.Move(oldFileName, newFileName);
        }

        /// <summary>
        /// Gets the version.
        /// </summary>
        /// <param name="category">The category.</param>
        /// <returns></returns>
        public string GetVersion(ContentCategory category)
        {
            // The category argument is ignored. The ID starts at 0 and is filled by the library
            // through the ref parameter, and it is then returned as decimal text.
            ulong phcLibId = 0;
            CLContentLibraryLib.IIContentLibrary cyberLink = GetCyberlinkInstance();
            cyberLink.GetLibID(ref phcLibId);

            return phcLibId.ToString();
        }

        /// <summary>
        /// Generates the album thumbnail.
        /// </summary>
        /// <param name="content">The content.</param>
        /// <returns></returns>
        private static Image GenerateAlbumThumbnail(Image content)
        {
            // Loaded on the first call from a path relative to the current working directory. The
            // icons in GetThumbnailUrl are instead rooted at the application base directory.
            if (_albumBackgroundImage == null)
            {
                _albumBackgroundImage = Image.FromFile("Thumbnail\\Photo_Album_bg.jpg");
            }

            // Cloning gives each call its own bitmap to draw on. The caller owns the returned
            // image and must dispose it, as GetThumbnail does.
            Image albumImage = (Image)_albumBackgroundImage.Clone();

            using (Graphics graphic = Graphics.FromImage(albumImage))
            {
                // The cover image is scaled into a 90 by 90 pixel box whose top-left corner sits
                // 15 pixels in from the left and top edges of the background.
                graphic.DrawImage(content, 15, 15, 90, 90);

                // Returning inside the using block disposes only the Graphics object; the drawn
                // image survives and is handed to the caller.
                return albumImage;
            }
        }
        #endregion

        /// <summary>
        /// Gets the thumbnail.
        /// </summary>
        /// <param name="category">The category.</param>
        /// <param name="id">The identifier.id might be directory path</param>
        /// <param name="sizeKind">The size kind.</param>
        /// <returns></returns>
        public byte[] GetThumbnail(ContentCategory category, string id, int sizeKind)
        {
            // if it is a container got the first item of it. and generate the thumbnail with from cyberlink generate
            // album cover
            if (category == ContentCategory.Photo || category == ContentCategory.Music)
            {
                // Only Photo and Music folder ids, which end in a slash, get a generated album
                // cover. Video folders and all item ids go straight to the file read further down.
                if (id.EndsWith("/"))
                {
                    // it is a folder path here
                    try
                    {
                        // Browse with start 0 and count 1 fetches only the first entry. For a
                        // classification id such as / or /album/, Browse returns containers and no
                        // items, so Items[0] throws and the catch falls through to the generic
                        // folder icon.
                        var result = Browse(category, id, 0, 1);
                        ContentItem item = result.Items[0];
                        var thumbnailPath = GetThumbnailUrl(category, item.ID, sizeKind);

                        // The usings unwind in reverse order, disposing the stream, the new cover
                        // and the original thumbnail. ToArray copies the PNG bytes out before any
                        // of them is disposed.
                        using (Image originalThumb = Image.FromFile(thumbnailPath))
                        {
                            using (Image newThumb = GenerateAlbumThumbnail(originalThumb))
                            {
                                using (var stream = new MemoryStream())
                                {
                                    newThumb.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
                                    return stream.ToArray();
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // Any failure here is logged as a warning, such as an empty folder, a
                        // missing thumbnail file or an unreadable image. The method then continues
                        // to the static folder icon from GetThumbnailUrl.
                        Logger.W(TAG, e);
                        // do nothing
                    }
                }
            }

            // For a folder id this yields the category's folder icon. For an item it yields the
            // library's thumbnail path or the category default. The library path may contain
            // forward slashes, hence the replacement.
            var path = GetThumbnailUrl(category, id, sizeKind);
            path = path.Replace('/', '\\');
            // A missing thumbnail surfaces as a FileNotFoundException that carries no file name.
            if (!File.Exists(path))
            {
                throw new FileNotFoundException();
            }

            var fs = File.OpenRead(path);
            // The whole file is read into one buffer sized from its length, and the cast to int
            // limits this to files under 2 GB.
            byte[] bytes = new byte[fs.Length];
            fs.Read(bytes, 0, (int)(fs.Length));
            fs.Close();

            return bytes;
        }

        /// <summary>
        /// Gets the thumbnail URL.
        /// </summary>
        /// <param name="category">The category.</param>
        /// <param name="id">The identifier.</param>
        /// <returns></returns>
        public string GetThumbnailUrl(ContentCategory category, string id, int sizeKind)
        {
            // The item struct is filled only on the item branch; folder ids never reach the
            // library.
            var item = new CLContentLibraryLib.Item();

            CLContentLibraryLib.IIContentLibrary cyberLink = GetCyberlinkInstance();
            string thumbnailpath = string.Empty;
            // Folder ids always get a fixed icon under the application base directory; for
            // example, Photo gives <base>\Thumbnail\Photos.png. Any category other than the three
            // throws FileNotFoundException.
            if (id.EndsWith("/"))
            {
                // it is a folder path here
                switch (category)
                {
                    case ContentCategory.Photo:
                        thumbnailpath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Thumbnail\\Photos.png");
                        break;
                    case ContentCategory.Music:
                        thumbnailpath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Thumbnail\\Musics.png");
                        break;
                    case ContentCategory.Video:
                        thumbnailpath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Thumbnail\\Videos.png");
                        break;
                    default:
                        throw new FileNotFoundException();
                }
            }
            else
            {
                // Item ids arrive with forward slashes and are passed to the library as backslash
                // paths, which reverses how Browse builds ids from item uris.
                id = id.Replace('/', '\\');
                ContentType contentType = this.GetMediaType(category);
                cyberLink.GetItem(contentType, id, ref item);
                // The library's thumbnail is used unless it is empty or reads unknown in any
                // letter case. For example, UNKNOWN also falls back to the category's default
                // image.
                if (!string.IsNullOrEmpty(item.thumbnail) && item.thumbnail.ToLower() != "unknown")
                {
                    // The path is returned exactly as the library gives it, without slash
                    // conversion; GetThumbnail converts the slashes before opening the file.
                    return item.thumbnail;
                }
                else
                {
                    switch (category)
                    {
                        case ContentCategory.Photo:
                            thumbnailpath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Thumbnail\\Photo.jpg");
                            break;
                        case ContentCategory.Music:
                            thumbnailpath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Thumbnail\\Music.jpg");
                            break;
                        case ContentCategory.Video:
                            thumbnailpath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Thumbnail\\Video.jpg");
                            break;
                        default:
                            throw new FileNotFoundException();
                    }
                }
            }
            return thumbnailpath;
        }

        /// <summary>
        /// Gets the content URL.
        /// </summary>
        /// <param name="category">The category.</param>
        /// <param name="id">The identifier.</param>
        /// <returns></returns>
        public string GetContentUrl(ContentCategory category, string id)
        {
            // A trailing slash marks a container id, which has no file behind it, so such an id is
            // refused before any path work.
            if (id.EndsWith("/"))
            {
                throw new NotSupportedException("media container have not url");
            }

            // Item ids are file paths written with forward slashes. C:/Music/a.mp3 becomes
            // C:\Music\a.mp3, which must then resolve inside a share or the call throws
            // UnauthorizedAccessException.
            string path = id.Replace('/', '\\');
            if (!this.IsInSharedFolder(path))
            {
                throw new UnauthorizedAccessException();
            }

            return path;
        }

        /// <summary>
        /// Gets the properties.
        /// </summary>
        /// <param name="category">The category.</param>
        /// <param name="id">The identifier.</param>
        public ContentProperties GetProperties(ContentCategory category, string id)
        {
            CLContentLibraryLib.IIContentLibrary cyberLink = GetCyberlinkInstance();

            ContentProperties properties = new ContentProperties();
            // GetMediaType maps categories other than the three to ContentType.ALL instead of
            // throwing. Such a category still gets the common fields and then skips the switch
            // below.
            ContentType type = this.GetMediaType(category);

            // The library is queried with a backslash path. The id in the result is turned back
            // into forward slashes, so it matches the ids that Browse and Search produce.
            id = id.Replace('/', '\\');
            CLContentLibraryLib.Item item = new CLContentLibraryLib.Item();
            // Two lookups are needed: Item supplies the basic fields and ItemDetail the extended
            // metadata, and the switch below draws on both.
            cyberLink.GetItem(type, id, ref item);

            ItemDetail itemDetail = new ItemDetail();
            cyberLink.GetItemDetail(type, id, ref itemDetail);

            properties.Add("id", id.Replace('\\', '/'));
            properties.Add("title", item.title);
            properties.Add("filename", item.filename);
            properties.Add("filesize", item.size.ToString());
            // Timestamps are read as Windows file times, which count 100-nanosecond ticks since
            // 1601 UTC. They are converted to local time and formatted with the current culture,
            // so a stored 0 shows as 1 January 1601 in local time.
            properties.Add("modified", DateTime.FromFileTimeUtc((long)itemDetail.modify_time).ToLocalTime().ToString());
            properties.Add("mimetype", item.mimetype);

            switch (category)
            {
                case ContentCategory.Video:
                    properties.Add("duration", item.duration.ToString());
                    // Dimension joins width and height with an x; for example, 1920 and 1080 give
                    // 1920x1080.
                    properties.Add("dimension", item.dimension_x + "x" + item.dimension_y);
                    properties.Add("artist", itemDetail.artist);
                    properties.Add("taken_time", DateTime.FromFileTimeUtc((long)itemDetail.taken_time).ToLocalTime().ToString());
                    properties.Add("location", itemDetail.localtion);
                    properties.Add("import_time", DateTime.FromFileTimeUtc((long)itemDetail.import_time).ToLocalTime().ToString());
                    properties.Add("video_bitrate", itemDetail.video_bitrate);
                    properties.Add("video_codec", itemDetail.video_codec);
                    properties.Add("audio_bitrate", itemDetail.audio_bitrate);
                    properties.Add("audio_codec", itemDetail.audio_codec);
                    properties.Add("fps", itemDetail.fps);
                    properties.Add("camera", itemDetail.camera);
                    properties.Add("camera_type", itemDetail.camera_type);
                    // The language key is always present for video, but its value is always empty.
                    properties.Add("language", string.Empty);
                    break;

                case ContentCategory.Music:
                    properties.Add("duration", item.duration.ToString());
                    properties.Add("artist", itemDetail.artist);
                    properties.Add("genre", itemDetail.genre);
                    properties.Add("album", itemDetail.album);
                    properties.Add("import_time", DateTime.FromFileTimeUtc((long)itemDetail.import_time).ToLocalTime().ToString());
                    properties.Add("audio_bitrate", itemDetail.audio_bitrate);
                    properties.Add("audio_codec", itemDetail.audio_codec);
                    properties.Add("composer", itemDetail.artist);
                    // The track number is written as text, like the other numeric fields in this
                    // dictionary.
                    properties.Add("track", itemDetail.track_number.ToString());
                    break;

                case ContentCategory.Photo:
                    properties.Add("dimension", item.dimension_x + "x" + item.dimension_y);
                    properties.Add("album", itemDetail.album);
                    properties.Add("taken_time", DateTime.FromFileTimeUtc((long)itemDetail.taken_time).ToLocalTime().ToString());
                    properties.Add("location", itemDetail.localtion);
                    properties.Add("import_time", DateTime.FromFileTimeUtc((long)itemDetail.import_time).ToLocalTime().ToString());
                    properties.Add("camera", itemDetail.camera);
                    properties.Add("camera_type", itemDetail.camera_type);
                    properties.Add("orientation", itemDetail.orientation.ToString());
                    break;

                // Unknown categories get only the common keys added above the switch.
                default:
                    break;
            }

            return properties;
        }

        /// <summary>
        /// Browses the specified media file.
        /// </summary>
        /// <param name="category">The category.</param>
        /// <param name="parentContainerID">The identifier.</param>
        /// <param name="start">The start.</param>
        /// <param name="count">The count.</param>
        /// <returns></returns>
        public ContentResultSet Browse(ContentCategory category, string parentContainerId, int start, int count)
        {
            CLContentLibraryLib.IIContentLibrary cyberLink = GetCyberlinkInstance();

            // Both lists are created up front, so the early returns below also hand back non-null
            // collections.
            ContentResultSet resultSet = new ContentResultSet();
            resultSet.Containers = new List<ContentContainer>();
            resultSet.Items = new List<ContentItem>();

            var contentType = GetMediaType(category);


            // A count of -1 means no limit and becomes int.MaxValue before reaching the library.
            // Other values, including 0 and other negatives, pass through unchanged.
            if (count == -1)
            {
                count = int.MaxValue;
            }

            // These counters are reused as ref outputs across several library calls below. Each
            // call overwrites them, so each value is copied into its container right after the
            // call that produced it.
            uint totalContainerCount = 0;
            uint totalItemCount = 0;

            // The root id / lists fixed classification containers for Photo and Music. Video has
            // no case in this switch, so a Video root id falls through to the generic path below.
            bool isClassification = (parentContainerId == "/");
            if (isClassification)
            {
                // the top level had predefined containers.
                switch (category)
                {
                    // Photo root: two containers whose child counts are the library's album and
                    // date container totals. start and count are not applied to this fixed list,
                    // and TotalContainerCount is the list size, 2.
                    case ContentCategory.Photo:
                        var albumContainer = new ContentContainer("/album/", "album");
                        var dateContainer = new ContentContainer("/date/", "date");
                        var browserType = CLContentLibraryLib.BrowserType.BROWSE_PHOTO_ALLALBUMS;
                        cyberLink.GetTotalContainerCount(contentType, browserType, ref totalContainerCount);
                        albumContainer.TotalContainerCount = (int)totalContainerCount;
                        albumContainer.TotalItemCount = 0;

                        browserType = CLContentLibraryLib.BrowserType.BROWSE_PHOTO_BYDATE;
                        cyberLink.GetTotalContainerCount(contentType, browserType, ref totalContainerCount);
                        dateContainer.TotalContainerCount = (int)totalContainerCount;
                        dateContainer.TotalItemCount = 0;

                        resultSet.Containers.Add(albumContainer);
                        resultSet.Containers.Add(dateContainer);

                        resultSet.TotalContainerCount = resultSet.Containers.Count;
                        resultSet.TotalItemCount = resultSet.Items.Count;
                        return resultSet;

                    case ContentCategory.Music:
                        // Music root: five fixed containers. Their ids, without the slashes, are
                        // exactly the classification names that GetBrowserType accepts when the
                        // client browses into them.
                        var allContainer = new ContentContainer("/all/", "all");
                        var playlistContainer = new ContentContainer("/playlist/", "playlist");
                        var artistContainer = new ContentContainer("/artist/", "artist");
                        var collectionContainer = new ContentContainer("/collection/", "collection");
                        var genreContainer = new ContentContainer("/genre/", "genre");

                        // for music, all/playlist/artist/collection/genre are all just records in the same SQLite table
                        // for performance issue we can check the result only once
                        var musicBrowserType = CLContentLibraryLib.BrowserType.BROWSE_MUSIC_ALLMUSIC;
                        // count 'all' items
                        cyberLink.GetTotalBrowseItemCount(contentType, musicBrowserType, string.Empty, ref totalItemCount);
                        // The all container holds items directly, so it reports an item count. The
                        // other four report how many sub-containers exist, such as playlists or
                        // artists.
                        allContainer.TotalContainerCount = 0;
                        allContainer.TotalItemCount = (int)totalItemCount;

                        musicBrowserType = CLContentLibraryLib.BrowserType.BROWSE_MUSIC_BYPLAYLIST;
                        cyberLink.GetTotalContainerCount(contentType, musicBrowserType, ref totalContainerCount);
                        playlistContainer.TotalContainerCount = (int)totalContainerCount;
                        playlistContainer.TotalItemCount = 0;

                        musicBrowserType = CLContentLibraryLib.BrowserType.BROWSE_MUSIC_BYARTIST;
                        // count 'artist' containers
                        cyberLink.GetTotalContainerCount(contentType, musicBrowserType, ref totalContainerCount);
                        artistContainer.TotalContainerCount = (int)totalContainerCount;
                        artistContainer.TotalItemCount = 0;

                        musicBrowserType = CLContentLibraryLib.BrowserType.BROWSE_MUSIC_COLLECTION;
                        // count 'collection' containers
                        cyberLink.GetTotalContainerCount(contentType, musicBrowserType, ref totalContainerCount);
                        collectionContainer.TotalContainerCount = (int)totalContainerCount;
                        collectionContainer.TotalItemCount = 0;

                        musicBrowserType = CLContentLibraryLib.BrowserType.BROWSE_MUSIC_GENRE;
                        // count 'genre' containers
                        cyberLink.GetTotalContainerCount(contentType, musicBrowserType, ref totalContainerCount);
                        genreContainer.TotalContainerCount = (int)totalContainerCount;
                        genreContainer.TotalItemCount = 0;

                        // add into results
                        resultSet.Containers.Add(allContainer);
                        resultSet.Containers.Add(playlistContainer);
                        resultSet.Containers.Add(artistContainer);
                        resultSet.Containers.Add(collectionContainer);
                        resultSet.Containers.Add(genreContainer);

                        // The reported totals are the five fixed containers and 0 items, whatever
                        // start and count were.
                        resultSet.TotalContainerCount = resultSet.Containers.Count;
                        resultSet.TotalItemCount = resultSet.Items.Count;
                        return resultSet;
                }
            }

            // 1. split containerId into two parts
            // 2. check if first part is classification
            string[] parent = parentContainerId.Split(new char[] { '/' });
            // Splitting on / gives an empty first element for the leading slash. /artist/ splits
            // into 3 parts (empty, artist, empty), and /artist/abc/ splits into 4 (empty, artist,
            // abc, empty). parent[1] is the classification, and anything past it forms the
            // container key.
            string firstLevelId = string.Empty;
            string containerID = string.Empty;
            CLContentLibraryLib.BrowserType type;
            // Video has a single flat browse type and no classification level, so firstLevelId
            // stays empty and parent[1] is never read.
            if (category == ContentCategory.Video)
            {
                type = CLContentLibraryLib.BrowserType.BROWSE_VIDEO_ALLVIDEO;
            }
            else
            {
                // For Photo and Music, an id without a leading slash makes this index throw
                // IndexOutOfRangeException, and an unknown classification makes GetBrowserType
                // throw NotSupportedException.
                firstLevelId = parent[1];
                type = this.GetBrowserType(category, firstLevelId);
            }

            string secondLevelId;
            // Three parts or fewer means the id names only a classification, so no container key
            // is passed on.
            if (parent.Length <= 3)
            {
                // extract container enough
                containerID = string.Empty;
            }
            else
            {
                // Trace for /artist/abc/: TrimStart('/') gives artist/abc/, and trimming the
                // characters of artist stops at the following slash and gives /abc/. Substring(1,
                // Length - 2) then drops the outer slashes and yields abc. A key with inner
                // slashes keeps them, so /album/x/y/ yields x/y.
                secondLevelId = parentContainerId.TrimStart('/').TrimStart(firstLevelId.ToCharArray());
                containerID = secondLevelId.Substring(1, secondLevelId.Length - 2);
            }

            // Containers are listed only for a bare classification id (three parts) of Photo or
            // Music, other than all. The all classification and any deeper id list items instead.
            // Video never takes this branch, because firstLevelId is empty.
            if (parent.Length == 3 && !string.IsNullOrEmpty(firstLevelId) && type != CLContentLibraryLib.BrowserType.BROWSE_MUSIC_ALLMUSIC)
            {
                // if config is BROWSE_VIDEO_ALLVIDEO we won't get anything with BrowseContainer
                cyberLink.GetTotalContainerCount(contentType, type, ref totalContainerCount);
                // start and count page through the container ids. The total comes from the
                // separate count call, so the caller can page further.
                Array containerIDs = cyberLink.BrowseContainer(contentType, type, start, count);
                resultSet.TotalContainerCount = (int)totalContainerCount;

                if (containerIDs != null)
                {
                    foreach (string cid in containerIDs)
                    {
                        CLContentLibraryLib.Container container = new Container();
                        // Each container id from the browse is looked up on its own to get its
                        // uri, name and child count.
                        cyberLink.GetContainer(type, cid, ref container);

                        // The new id nests the container's uri under the classification, for
                        // example /artist/<uri>/. Passing it back to Browse reaches the item
                        // branch with that uri as the container key.
                        string containerPath = string.Format("/{0}/{1}/", firstLevelId, container.uri);
                        string containerName = container.container_name;

                        var c = new ContentContainer(containerPath, containerName);
                        c.TotalContainerCount = 0;
                        // The child count is reported as items and sub-containers as 0, so a
                        // client browsing into this container receives items.
                        c.TotalItemCount = (int)container.child_count;

                        resultSet.Containers.Add(c);
                    }
                }
            }
            else
            {
                // Items are counted and paged for Video, for Music all and for any id that carries
                // a container key. containerID is empty when a whole classification is browsed.
                cyberLink.GetTotalBrowseItemCount(contentType, type, containerID, ref totalItemCount);
                Array itemIDs = cyberLink.BrowseItems(contentType, type, containerID, start, count);
                // The total comes from the library's count, not from Items, so entries skipped
                // below for an empty uri still count toward it.
                resultSet.TotalItemCount = (int)totalItemCount;

                if (itemIDs != null)
                {
                    foreach (string iid in itemIDs)
                    {
                        CLContentLibraryLib.Item clItem = new Item();
                        cyberLink.GetItem(contentType, iid, ref clItem);
                        ItemDetail itemDetail = new ItemDetail();
                        cyberLink.GetItemDetail(contentType, iid, ref itemDetail);

                        // Items without a uri are dropped silently, so Items can hold fewer
                        // entries than count even within range.
                        if (!string.IsNullOrEmpty(clItem.uri))
                        {
                            // The uri, with its backslashes turned into slashes, becomes the item
                            // id. C:\Photos\a.jpg becomes C:/Photos/a.jpg, which GetContentUrl and
                            // GetProperties turn back into a path.
                            string uri = clItem.uri.Replace('\\', '/');
                            string title = clItem.title;

                            switch (category)
                            {
                                case ContentCategory.Video:
                                    // Video items carry the timing, codec and camera fields from
                                    // both library records, and Language is always empty.
                                    VideoItem videoItem = new VideoItem(uri, title);
                                    videoItem.Filename = clItem.filename;
                                    videoItem.FileSize = clItem.size;
                                    videoItem.Modified = DateTime.FromFileTimeUtc((long)itemDetail.modify_time).ToLocalTime();
                                    videoItem.Mimetype = clItem.mimetype;
                                    videoItem.Duration = clItem.duration;
                                    videoItem.Dimension = clItem.dimension_x + "x" + clItem.dimension_y;
                                    videoItem.Artist = itemDetail.artist;
                                    videoItem.TakenTime = DateTime.FromFileTimeUtc((long)itemDetail.taken_time).ToLocalTime();
                                    videoItem.Location = itemDetail.localtion;
                                    videoItem.ImportTime = DateTime.FromFileTimeUtc((long)itemDetail.import_time).ToLocalTime();
                                    videoItem.VideoBitrate = itemDetail.video_bitrate;
                                    videoItem.VideoCodec = itemDetail.video_codec;
                                    videoItem.AudioBitrate = itemDetail.audio_bitrate;
                                    videoItem.AudioCodec = itemDetail.audio_codec;
                                    videoItem.Fps = itemDetail.fps;
                                    videoItem.Camera = itemDetail.camera;
                                    videoItem.CameraType = itemDetail.camera_type;
                                    videoItem.Language = string.Empty;
                                    resultSet.Items.Add(videoItem);
                                    break;

                                case ContentCategory.Music:
                                    // Music items take their bitrate and codec from the audio
                                    // fields of ItemDetail.
                                    MusicItem musicItem = new MusicItem(uri, title);
                                    musicItem.Filename = clItem.filename;
                                    musicItem.FileSize = clItem.size;
                                    musicItem.Modified = DateTime.FromFileTimeUtc((long)itemDetail.modify_time).ToLocalTime();
                                    musicItem.Mimetype = clItem.mimetype;
                                    musicItem.Duration = clItem.duration;
                                    musicItem.Artist = itemDetail.artist;
                                    musicItem.Genre = itemDetail.genre;
                                    musicItem.Album = itemDetail.album;
                                    musicItem.ImportTime = DateTime.FromFileTimeUtc((long)itemDetail.import_time).ToLocalTime();
                                    musicItem.Bitrate = itemDetail.audio_bitrate;
                                    musicItem.Codec = itemDetail.audio_codec;
                                    musicItem.Composer = itemDetail.artist;
                                    musicItem.Track = itemDetail.track_number;
                                    resultSet.Items.Add(musicItem);

                                    break;

                                case ContentCategory.Photo:
                                    // The photo orientation is stored as the text form of the
                                    // library value.
                                    PhotoItem photoItem = new PhotoItem(uri, title);
                                    photoItem.Filename = clItem.filename;
                                    photoItem.FileSize = clItem.size;
                                    photoItem.Modified = DateTime.FromFileTimeUtc((long)itemDetail.modify_time).ToLocalTime();
                                    photoItem.Mimetype = clItem.mimetype;
                                    photoItem.Dimension = clItem.dimension_x + "x" + clItem.dimension_y;
                                    photoItem.Album = itemDetail.album;
                                    photoItem.TakenTime = DateTime.FromFileTimeUtc((long)itemDetail.taken_time).ToLocalTime();
                                    photoItem.Location = itemDetail.localtion;
                                    photoItem.ImportTime = DateTime.FromFileTimeUtc((long)itemDetail.import_time).ToLocalTime();
                                    photoItem.Camera = itemDetail.camera;
                                    photoItem.CameraType = itemDetail.camera_type;
                                    photoItem.Orientation = itemDetail.orientation.ToString();
                                    resultSet.Items.Add(photoItem);
                                    break;

                                default:
                                    throw new NotSupportedException();
                            }
                        }
                    }
                }
            }

            return resultSet;
        }

        /// <summary>
        /// Searches the specified media file.
        /// </summary>
        /// <param name="category">The category.</param>
        /// <param name="keyword">The key.</param>
        /// <param name="searchType">The search type.</param>
        /// <param name="start">The start.</param>
        /// <param name="count">The count.</param>
        /// <returns></returns>
        public ContentResultSet Search(ContentCategory category, string keyword, SearchType searchType, int start, int count)
        {
            CLContentLibraryLib.IIContentLibrary cyberLink = GetCyberlinkInstance();
            ContentResultSet resultSet = new ContentResultSet();
            // zero because all container claimed as items
            resultSet.TotalContainerCount = 0;

            uint totalItemCount = 0;

            // The keyword first goes through the library's keyword processing. It is then embedded
            // in a LIKE pattern on mediaName, and the whole condition is processed again. For a
            // processed keyword k, the condition before that second step reads mediaName LIKE
            // '%k%'.
            string clKeyword = cyberLink.ProcessSqlKeyword(true, keyword);
            string clCondition = cyberLink.ProcessSqlCondition(true, "mediaName LIKE '%" + clKeyword + "%'");

            // GetSearchType throws NotSupportedException for categories other than the three. That
            // happens after the library object and the condition have already been built.
            var type = this.GetSearchType(category);
            var contentType = this.GetMediaType(category);

            // start and count go to the library exactly as given; unlike in Browse, -1 is not
            // turned into int.MaxValue. The searchType argument is not used.
            Array itemIDs = cyberLink.SearchItems(type, clCondition, start, count);
            // The total comes from a separate count over the same condition, so it is independent
            // of the page requested.
            cyberLink.GetTotalSearchItemCount(type, clCondition, ref totalItemCount);

            resultSet.TotalContainerCount = 0;
            resultSet.TotalItemCount = (int)totalItemCount;

            if (itemIDs != null)
            {
                foreach (string iid in itemIDs)
                {
                    CLContentLibraryLib.Item clItem = new Item();
                    cyberLink.GetItem(contentType, iid, ref clItem);
                    ItemDetail itemDetail = new ItemDetail();
                    cyberLink.GetItemDetail(contentType, iid, ref itemDetail);

                    // Results are mapped as in Browse's item branch. Items without a uri are
                    // skipped but still included in TotalItemCount.
                    if (!string.IsNullOrEmpty(clItem.uri))
                    {
                        string uri = clItem.uri.Replace('\\', '/');
                        string title = clItem.title;

                        switch (category)
                        {
                            case ContentCategory.Video:
                                VideoItem videoItem = new VideoItem(uri, title);
                                videoItem.Filename = clItem.filename;
                                videoItem.FileSize = clItem.size;
                                videoItem.Modified = DateTime.FromFileTimeUtc((long)itemDetail.modify_time).ToLocalTime();
                                videoItem.Mimetype = clItem.mimetype;
                                videoItem.Duration = clItem.duration;
                                videoItem.Dimension = clItem.dimension_x + "x" + clItem.dimension_y;
                                videoItem.Artist = itemDetail.artist;
                                videoItem.TakenTime = DateTime.FromFileTimeUtc((long)itemDetail.taken_time).ToLocalTime();
                                videoItem.Location = itemDetail.localtion;
                                videoItem.ImportTime = DateTime.FromFileTimeUtc((long)itemDetail.import_time).ToLocalTime();
                                videoItem.VideoBitrate = itemDetail.video_bitrate;
                                videoItem.VideoCodec = itemDetail.video_codec;
                                videoItem.AudioBitrate = itemDetail.audio_bitrate;
                                videoItem.AudioCodec = itemDetail.audio_codec;
                                videoItem.Fps = itemDetail.fps;
                                videoItem.Camera = itemDetail.camera;
                                videoItem.CameraType = itemDetail.camera_type;
                                videoItem.Language = String.Empty;
                                resultSet.Items.Add(videoItem);
                                break;

                            case ContentCategory.Music:
                                MusicItem musicItem = new MusicItem(uri, title);
                                musicItem.Filename = clItem.filename;
                                musicItem.FileSize = clItem.size;
                                musicItem.Modified = DateTime.FromFileTimeUtc((long)itemDetail.modify_time).ToLocalTime();
                                musicItem.Mimetype = clItem.mimetype;
                                musicItem.Duration = clItem.duration;
                                musicItem.Artist = itemDetail.artist;
                                musicItem.Genre = itemDetail.genre;
                                musicItem.Album = itemDetail.album;
                                musicItem.ImportTime = DateTime.FromFileTimeUtc((long)itemDetail.import_time).ToLocalTime();
                                musicItem.Bitrate = itemDetail.audio_bitrate;
                                musicItem.Codec = itemDetail.audio_codec;
                                musicItem.Composer = itemDetail.artist;
                                musicItem.Track = itemDetail.track_number;
                                resultSet.Items.Add(musicItem);

                                break;

                            case ContentCategory.Photo:
                                PhotoItem photoItem = new PhotoItem(uri, title);
                                photoItem.Filename = clItem.filename;
                                photoItem.FileSize = clItem.size;
                                photoItem.Modified = DateTime.FromFileTimeUtc((long)itemDetail.modify_time).ToLocalTime();
                                photoItem.Mimetype = clItem.mimetype;
                                photoItem.Dimension = clItem.dimension_x + "x" + clItem.dimension_y;
                                photoItem.Album = itemDetail.album;
                                photoItem.TakenTime = DateTime.FromFileTimeUtc((long)itemDetail.taken_time).ToLocalTime();
                                photoItem.Location = itemDetail.localtion;
                                photoItem.ImportTime = DateTime.FromFileTimeUtc((long)itemDetail.import_time).ToLocalTime();
                                photoItem.Camera = itemDetail.camera;
                                photoItem.CameraType = itemDetail.camera_type;
                                photoItem.Orientation = itemDetail.orientation.ToString();
                                resultSet.Items.Add(photoItem);
                                break;

                            default:
                                throw new NotSupportedException();
                        }
                    }
                }
            }

            return resultSet;
        }

        /// <summary>
        /// Prepares the synchronize.
        /// </summary>
        /// <param name="ct">The ct.</param>
        public void PrepareSync(CancellationToken ct)
        {
        }

        /// <summary>
        /// Lists the deleted items.
        /// </summary>
        /// <param name="category">The category.</param>
        /// <returns></returns>
        public List<string> ListDeletedItems(ContentCategory category)
        {
            List<string> deletedItemIds = new List<string>();

            CLContentLibraryLib.IIContentLibrary cyberLink = GetCyberlinkInstance();
            // The library returns deleted items of every type in one list; filtering by category
            // happens below by looking up each entry.
            Array items = cyberLink.GetDeletedItemList();

            // The filter value starts at CONTENT_TYPE_INTERNAL_BEGIN and keeps it for any category
            // other than the three, so such a category matches only deleted items carrying that
            // same value.
            __MIDL___MIDL_itf_CLContentLibrary_0000_0000_0001 contentType = __MIDL___MIDL_itf_CLContentLibrary_0000_0000_0001.CONTENT_TYPE_INTERNAL_BEGIN;
            switch (category)
            {
                case ContentCategory.Photo:
                    contentType = __MIDL___MIDL_itf_CLContentLibrary_0000_0000_0001.CONTENT_TYPE_PHOTO;
                    break;
                case ContentCategory.Music:
                    contentType = __MIDL___MIDL_itf_CLContentLibrary_0000_0000_0001.CONTENT_TYPE_MUSIC;
                    break;
                case ContentCategory.Video:
                    contentType = __MIDL___MIDL_itf_CLContentLibrary_0000_0000_0001.CONTENT_TYPE_VIDEO;
                    break;
            }

            if (items != null)
            {
                foreach (string deletedId in items)
                {
                    CLContentLibraryLib.Item item = new Item();
                    // Each deleted id needs its own lookup to learn its content type, so the cost
                    // grows with the total number of deleted items, not only those of the
                    // requested category.
                    cyberLink.GetDeletedItem(deletedId, ref item);

                    if (item.content_type == contentType)
                    {
                        // Ids are returned with forward slashes; DeleteItemsPermanently converts
                        // them back to backslashes.
                        deletedItemIds.Add(deletedId.Replace('\\', '/'));
                    }
                }
            }

            return deletedItemIds;
        }

        /// <summary>
        /// The category argument is not used. Each id is turned back into a backslash path and
        /// removed from the library's records one at a time, in list order. An exception from one
        /// removal stops the rest, and a null list throws before any removal.
        /// </summary>
        public void DeleteItemsPermanently(ContentCategory category, List<string> itemIds)
        {
            var cyberLink = GetCyberlinkInstance();
            itemIds.ForEach(p => cyberLink.RemoveSingleDeletedItemFromDB(p.Replace('/', '\\')));
        }

        /// <summary>
        /// Lists the items by synchronize state.
        /// </summary>
        /// <param name="category">The category.</param>
        /// <param name="state">The state.</param>
        /// <returns></returns>
        public List<string> ListItemsBySyncState(ContentCategory category, int state)
        {
            List<string> itemIds = new List<string>();
            // The search type is resolved before the library object is touched, so an unsupported
            // category throws NotSupportedException without creating the object.
            CLContentLibraryLib.BrowserType cyberlinkCategory = GetSearchType(category);

            // The condition compares the numeric state directly, so state 2 gives mediaState = 2.
            string condition = string.Format("mediaState = {0}", state);

            CLContentLibraryLib.IIContentLibrary cyberLink = GetCyberlinkInstance();
            // Start 0 with int.MaxValue fetches every match in a single call.
            Array ids = cyberLink.SearchItems(cyberlinkCategory, condition, 0, int.MaxValue);

            if (ids != null)
            {
                foreach (string iid in ids)
                {
                    // Returned ids use forward slashes, so they can be passed straight to
                    // SetItemsSyncState, which converts them back.
                    itemIds.Add(iid.Replace('\\', '/'));
                }
            }

            return itemIds;
        }

        /// <summary>
        /// Sets the synchronize state.
        /// </summary>
        /// <param name="category">The category.</param>
        /// <param name="itemIds">The item ids.</param>
        /// <param name="state">The state.</param>
        public void SetItemsSyncState(ContentCategory category, List<string> itemIds, int state)
        {
            // Categories outside the three map to ContentType.ALL here instead of throwing.
            ContentType type = GetMediaType(category);
            CLContentLibraryLib.IIContentLibrary cyberLink = GetCyberlinkInstance();

            // Makes one library call per id, in list order, after converting each id to a
            // backslash path. An empty list makes no calls.
            foreach (string itemId in itemIds)
            {
                cyberLink.SetSyncState(type, itemId.Replace('/', '\\'), state);
            }
        }

        #region Helper

        /// <summary>
        /// Determines whether the path lies inside one of the shared library folders.
        /// </summary>
        /// <param name="path">The file path.</param>
        /// <returns></returns>
        private bool IsInSharedFolder(string path)
        {
            // A null share list means nothing is shared, so every path is rejected.
            Array roots = GetCyberlinkInstance().GetShareFolderList(ContentType.ALL);
            if (roots == null)
            {
                return false;
            }

            // GetFullPath collapses . and .. segments and makes relative paths absolute against
            // the current directory. For example, C:\Media\..\Windows\x resolves to C:\Windows\x
            // before the comparison.
            string fullPath = Path.GetFullPath(path);
            foreach (string root in roots)
            {
                // Empty entries in the share list are skipped, so they can never match every path.
                if (string.IsNullOrEmpty(root))
                {
                    continue;
                }

                string fullRoot = Path.GetFullPath(root.Replace('/', '\\'));
                // The trailing backslash makes the test match whole folder names. With root
                // C:\Media, C:\MediaOld\a.jpg fails because it does not start with C:\Media\,
                // while C:\Media\a.jpg passes.
                if (!fullRoot.EndsWith("\\"))
                {
                    fullRoot += "\\";
                }

                // The comparison ignores case. A root folder given without a trailing slash is not
                // itself a match, because it is one character shorter than the prefix it is tested
                // against.
                if (fullPath.StartsWith(fullRoot, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Gets the type of the media.
        /// </summary>
        /// <param name="contentCategory">The content category.</param>
        /// <returns></returns>
        private ContentType GetMediaType(ContentCategory contentCategory)
        {
            // Unknown categories fall back to ContentType.ALL instead of throwing, so callers that
            // need a specific type get no error for them.
            switch (contentCategory)
            {
                case ContentCategory.Music:
                    return ContentType.MUSIC;
                case ContentCategory.Photo:
                    return ContentType.PHOTO;
                case ContentCategory.Video:
                    return ContentType.VIDEO;
                default:
                    return ContentType.ALL;
            }
        }

        /// <summary>
        /// Maps a classification name, as found between the first two slashes of a container id, to
        /// a browse type. Names are compared case-sensitively and must match those Browse puts in
        /// its root containers; anything else throws NotSupportedException. For Video the name is
        /// ignored.
        /// </summary>
        private CLContentLibraryLib.BrowserType GetBrowserType(ContentCategory category, string classification)
        {
            if (category == ContentCategory.Photo)
            {
                if (classification == "album")
                    return CLContentLibraryLib.BrowserType.BROWSE_PHOTO_ALLALBUMS;
                if (classification == "date")
                    return CLContentLibraryLib.BrowserType.BROWSE_PHOTO_BYDATE;
                throw new NotSupportedException();
            }
            else if (category == ContentCategory.Music)
            {
                if (classification == "all")
                    return CLContentLibraryLib.BrowserType.BROWSE_MUSIC_ALLMUSIC;
                if (classification == "playlist")
                    return CLContentLibraryLib.BrowserType.BROWSE_MUSIC_BYPLAYLIST;
                if (classification == "artist")
                    return CLContentLibraryLib.BrowserType.BROWSE_MUSIC_BYARTIST;
                if (classification == "collection")
                    return CLContentLibraryLib.BrowserType.BROWSE_MUSIC_COLLECTION;
                if (classification == "genre")
                    return CLContentLibraryLib.BrowserType.BROWSE_MUSIC_GENRE;
                throw new NotSupportedException();
            }
            else if (category == ContentCategory.Video)
                return CLContentLibraryLib.BrowserType.BROWSE_VIDEO_ALLVIDEO;
            else
                throw new NotSupportedException();
        }

        private CLContentLibraryLib.BrowserType GetSearchType(ContentCategory category)
        {
            // Maps each of the three categories to its search-all type, as used by Search and
            // ListItemsBySyncState; any other category throws.
            switch (category)
            {
                case ContentCategory.Photo:
                    return CLContentLibraryLib.BrowserType.SEARCH_PHOTO_ALL;

                case ContentCategory.Video:
                    return CLContentLibraryLib.BrowserType.SEARCH_VIDEO_ALL;

                case ContentCategory.Music:
                    return CLContentLibraryLib.BrowserType.SEARCH_MUSIC_ALL;

                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Mains the type of the event to content event.
        /// </summary>
        /// <param name="bstrEvent">The BSTR event.</param>
        /// <returns></returns>
        private static ContentEventType MainEventToContentEventType(CLContentLibraryLib.MainEvent bstrEvent)
        {
            // Called from onCallback for every library notification. A value not listed here
            // throws inside onCallback, so no event is raised for it.
            switch (bstrEvent)
            {
                case MainEvent.CLLIB_MEVNET_BACKGROUND_SCAN:
                    return ContentEventType.Backgroundscan;

                case MainEvent.CLLIB_MEVNET_FILEMONITOR:
                    return ContentEventType.Monitor;

                case MainEvent.CLLIB_MEVNET_UNKNOW:
                    return ContentEventType.Undefined;

                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Subs the type of the event to content event.
        /// </summary>
        /// <param name="bstrSubEvent">The BSTR sub event.</param>
        /// <returns></returns>
        private static ContentEventAction SubEventToContentEventAction(CLContentLibraryLib.SubEvent bstrSubEvent)
        {
            // Each library sub-event has its own action, and COMPLETE maps to Commit. Values not
            // listed here throw, so onCallback raises no event for them.
            switch (bstrSubEvent)
            {
                case SubEvent.CLLIB_EVENT_ADD:
                    return ContentEventAction.Added;

                case SubEvent.CLLIB_EVENT_COMPLETE:
                    return ContentEventAction.Commit;

                case SubEvent.CLLIB_EVENT_DELETE:
                    return ContentEventAction.Deleted;

                case SubEvent.CLLIB_EVENT_FOLDER_ADD:
                    return ContentEventAction.FolderAdded;

                case SubEvent.CLLIB_EVENT_FOLDER_DELETE:
                    return ContentEventAction.FolderRemove;

                case SubEvent.CLLIB_EVENT_FOLDER_RENAME:
                    return ContentEventAction.FolderRename;

                case SubEvent.CLLIB_EVENT_MODIFY:
                    return ContentEventAction.Modified;

                case SubEvent.CLLIB_EVENT_RENAME:
                    return ContentEventAction.Renamed;

                case SubEvent.CLLIB_EVENT_UNKNOW:
                    return ContentEventAction.Undefined;

                case SubEvent.CLLIB_EVENT_UPDATE:
                    return ContentEventAction.Update;

                default:
                    throw new NotSupportedException();
            }
        }

        #endregion Helper
    }
}
