/*
 * Declares two contracts for categorized content. A library manages root folders, deletion,
 * renaming and sync state and raises change events. A provider returns properties, thumbnails,
 * URLs and paged browse or search results. Every operation except PrepareSync and the event is
 * keyed by a ContentCategory.
 */
using System.Collections.Generic;
using System.Threading;

namespace MilaRo.Content
{
    public interface IContentLibrary
    {
        event ContentChangedHandler ContentChanged;
        string[] ListRootFolders(ContentCategory category);
        void Add(ContentCategory category, string rootFolderPath);
        void Remove(ContentCategory category, string rootFolderPath);
        void Delete(ContentCategory category, string itemID);
        void Rename(ContentCategory category, string itemID, string newName);
        void PrepareSync(CancellationToken ct);
        List<string> ListDeletedItems(ContentCategory category);
        void DeleteItemsPermanently(ContentCategory category, List<string> itemIds);
        List<string> ListItemsBySyncState(ContentCategory category, int state);
        void SetItemsSyncState(ContentCategory category, List<string> itemIds, int state);

    }

    public delegate void ContentChangedHandler(ContentEventType eventType, ContentEventAction action, string srcPath, string desPath);

    /// <summary>
    /// Undefined is the zero member, so an uninitialized ContentEventType field reads as Undefined.
    /// </summary>
    public enum ContentEventType
    {
        // unkown notification
        Undefined,
        Backgroundscan,
        Monitor
    }
    public enum ContentEventAction
    {
        /// <summary>
        /// As with ContentEventType, Undefined is zero and is therefore the default value of this
        /// enum.
        /// </summary>
        Undefined,
        Renamed,
        Added,
        Deleted,
        Modified,
        FolderRename,
        FolderAdded,
        FolderRemove,
        Commit,
        Update
    }

    public enum SearchType
    {
        All,
        Container,
        Item
    }


    public interface IContentProvider : ICancellable
    {
        string GetVersion(ContentCategory category);
        ContentProperties GetProperties(ContentCategory category, string itemId);
        byte[] GetThumbnail(ContentCategory category, string itemId, int sizeKind);
        string GetThumbnailUrl(ContentCategory category, string itemId, int sizeKind);
        string GetContentUrl(ContentCategory category, string itemId);
        /// <summary>
        /// Browse and Search share the start and count window, and Search also takes a SearchType
        /// of All, Container or Item.
        /// </summary>
        ContentResultSet Browse(ContentCategory category, string parentContainerId, int start, int count);
        ContentResultSet Search(ContentCategory category, string keyword, SearchType searchType, int start, int count);
    }
}
