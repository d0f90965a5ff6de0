/*
 * Serves a shared folder on disk as a browsable, searchable content library and keeps a database
 * record of its files in step with the disk. Item ids are paths relative to the first shared root,
 * written with forward slashes and a leading '/', and folder ids also end in '/'. GetContentUrl
 * and Browse turn ids back into local paths, and IsUnderRoot rejects any path that resolves
 * outside the root. Browse and Search list folders before files, page over that combined index,
 * and skip entries the shared filter rejects. PrepareSync builds one tree from disk and one from
 * the database, walks both in sorted order to find new, changed and vanished files, and writes
 * them through the single data-access object fdb, which the remaining members use to list, purge
 * or restate items.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Data;
using System.Web;
using System.Linq;
using MilaRo.Core.Data;
using MilaRo.Core.IO;

namespace MilaRo.Content
{
    public class FileLibrary : ServerBase, IContentLibrary
    {
        /// <summary>
        /// Tree node used by the sync diff: Current holds a ContentContainer for a folder or a
        /// ContentItem for a file, and Children holds the folder's nested nodes. The tree builders
        /// below never attach a child folder that has no children, so leaf nodes are files.
        /// </summary>
        public class FileNode
        {
            public FileNode()
            {
                Children = new List<FileNode>();
            }

            public FileNode(ContentObject o)
            {
                Current = o;
                Children = new List<FileNode>();
            }

            public ContentObject Current { get; set; }

            public List<FileNode> Children { get; set; }

            public DateTime LastWriteDate { get; set; }
        }

        public override void Start()
        {
        }

        public override void Stop()
        {
        }

        #region IContentLibrary Members

        /// <summary>
        /// Backing delegate for ContentChanged; the accessors below replace it without taking a
        /// lock.
        /// </summary>
        ContentChangedHandler contentChanged;

        public event ContentChangedHandler ContentChanged
        {
            // Lock-free subscribe: read the current delegate, build the combined one, and store it
            // only if the field still holds what was read. If another thread changed the field in
            // between, CompareExchange returns the newer value and the loop retries, so no
            // concurrent subscription is lost.
            add { ContentChangedHandler temp; do { temp = contentChanged; } while (temp != System.Threading.Interlocked.CompareExchange(ref contentChanged, (ContentChangedHandler)Delegate.Combine(temp, value), temp)); }
            // Same retry loop using Delegate.Remove; removing a handler that is not subscribed
            // yields the same delegate, so the exchange succeeds at once and nothing changes.
            remove { ContentChangedHandler temp; do { temp = contentChanged; } while (temp != System.Threading.Interlocked.CompareExchange(ref contentChanged, (ContentChangedHandler)Delegate.Remove(temp, value), temp)); }
        }

        /// <summary>
        /// Only the File category is served here and in Add and Remove; any other category throws
        /// InvalidOperationException. Several roots may be stored, but GetRootPath and PrepareSync
        /// use only the first one.
        /// </summary>
        public string[] ListRootFolders(ContentCategory category)
        {
            if (category != ContentCategory.File)
                throw new InvalidOperationException();

            return fdb.GetSharedRootFolders();
        }

        public void Add(ContentCategory category, string rootFolderPath)
        {
            if (category != ContentCategory.File)
                throw new InvalidOperationException();

            // The path goes to the data layer as given; nothing here checks that the folder
            // exists.
            fdb.ShareRootFolder(rootFolderPath);
        }

        public void Remove(ContentCategory category, string rootFolderPath)
        {
            if (category != ContentCategory.File)
                throw new InvalidOperationException();

            fdb.UnshareRootFolder(rootFolderPath);
        }

        /// <summary>
        /// The id is resolved through GetContentUrl, so an id that escapes the root throws
        /// UnauthorizedAccessException before anything is deleted; only FileNotFoundException is
        /// swallowed.
        /// </summary>
        public void Delete(ContentCategory category, string itemID)
        {
            try
            {
                string path = GetContentUrl(category, itemID);
                File.Delete(path);
            }
            catch (FileNotFoundException) { }
        }

        public void Rename(ContentCategory category, string itemID, string newName)
        {
            string oldPath = GetContentUrl(category, itemID);
            FileInfo file = new FileInfo(oldPath);
            // The new name keeps the old extension: renaming 'a.txt' with newName 'report' gives
            // 'report.txt', and newName 'report.doc' gives 'report.doc.txt'.
            string newPath = Path.Combine(file.DirectoryName, newName) + file.Extension;
            // A newName with '..\' segments can point outside the folder, so the combined path is
            // checked against the root before anything moves.
            if (!IsUnderRoot(GetRootPath(), newPath))
                throw new UnauthorizedAccessException();
            // An existing target is reported as FileAlreadyExistsException, so File.Move never
            // overwrites or fails on it.
            if (File.Exists(newPath))
                throw new FileAlreadyExistsException();

            File.Move(oldPath, newPath);
        }

        public string GetVersion()
        {
            // Current local time in ticks, so each call returns a new value and callers comparing
            // versions see a change every time.
            return DateTime.Now.Ticks.ToString();
        }

        public byte[] GetThumbnail(ContentCategory category, string id, int sizeKind)
        {
            // Thumbnails are not offered for files; both thumbnail members throw
            // NotSupportedException.
            throw new NotSupportedException();
        }

        public string GetThumbnailUrl(ContentCategory category, string itemId, int sizeKind)
        {
            throw new NotSupportedException();
        }
        /// <summary>
        /// In File module, itemId would be the relative path from the rool path ( just like /Folder/file.txt, in some url 
        /// system, the first "/" can be omitted) 
        /// </summary>
        /// <param name="category"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public string GetContentUrl(ContentCategory category, string id)
        {
            
           
            string path = GetRootPath();
            // Without a shared root there is nothing to resolve against, which is reported as
            // SharedFolderEmptyException.
            if (string.IsNullOrEmpty(path))
                throw new SharedFolderEmptyException();

            // GetRootPath adds a trailing backslash; it is removed here so that the id's own
            // leading separator supplies it.
            path = path.TrimEnd(new char[] { '\\' });

            // The id must begin with '/': with root 'C:\Share\' and id '/Music/a.mp3' the result
            // is 'C:\Share\Music\a.mp3', whereas 'Music/a.mp3' gives 'C:\ShareMusic\a.mp3', which
            // IsUnderRoot rejects.
            string result = path + (id.Replace('/', '\\'));
            // '..' segments are resolved inside IsUnderRoot, so an id like '/../x.txt' becomes
            // 'C:\x.txt', fails the check and throws.
            if (!IsUnderRoot(path, result))
                throw new UnauthorizedAccessException();

           return result;
        }

        public ContentProperties GetProperties(string id)
        {
             // GetContentUrl enforces the root first; the path must then exist as a file or a
             // folder before any properties are read.
             string contentPath = GetContentUrl(ContentCategory.File,id);
             if (!File.Exists(contentPath) && !Directory.Exists(contentPath))
                 throw new FileNotFoundException();

             ContentProperties properties = new ContentProperties();
             FileInfo info = new FileInfo(contentPath);
             
             string rootPath = GetRootPath();
             if (string.IsNullOrEmpty(rootPath))
                 throw new FileNotFoundException();

             // Title is the file name without its extension; 'modified' is the local LastWriteTime
             // formatted with the current culture.
             string title = Path.GetFileNameWithoutExtension(info.Name);
             properties.Add("id", id);
             properties.Add("title", title);
             properties.Add("filename", info.Name);
             properties.Add("filesize", info.Length.ToString());
             properties.Add("modified", info.LastWriteTime.ToString());
             
             return properties;
        }

        public ContentResultSet Browse(string parentContainerId, int start, int count)
        {
            // An empty result set, not an exception, is returned when no root is shared, the
            // folder is missing, or the path leaves the root.
            ContentResultSet result = new ContentResultSet();

            string rootPath = GetRootPath();
            if (string.IsNullOrEmpty(rootPath)) return result;

            string searchPath = rootPath + (parentContainerId.Replace('/', '\\'));
            if (!Directory.Exists(searchPath)) return result;
            if (!IsUnderRoot(rootPath, searchPath)) return result;

            // A count of -1 is widened to int.MaxValue; other values are used as given.
            if (count == -1) count = int.MaxValue;
            int containerCount = 0;
            int itemCount = 0;

            DirectoryInfo dirInfo = new DirectoryInfo(searchPath);
            // Both lists are filtered and sorted by name so a page covers the same entries across
            // calls; in the combined index folders come first and files after.
            DirectoryInfo[] dirs = dirInfo.GetDirectories().Where(p => filter(p)).OrderBy(p => p.Name).ToArray();
            FileInfo[] files = dirInfo.GetFiles().Where(p => filter(p)).OrderBy(p => p.Name).ToArray();
            containerCount = dirs.Length;
            itemCount = files.Length;
            // Index i covers folders at 0..containerCount-1 and then files. With 2 folders, 3
            // files, start 1 and count 3: i=1 gives dirs[1], i=2 gives files[0] and i=3 gives
            // files[1].
            for (int i = start; i < start + count; i++)
            {
                // This break fires only past the total; when i equals the total, the inner i <
                // itemCount + containerCount test fails and continue skips it.
                if (i > containerCount + itemCount)
                {
                    break;
                }

                if (containerCount == 0 || i > containerCount - 1)
                {
                    if (i < itemCount + containerCount)
                    {
                        FileInfo file = files[i - containerCount];
                        // The id is the path below the root with forward slashes and a leading
                        // '/': 'C:\Share\Music\a.mp3' under root 'C:\Share\' becomes
                        // '/Music/a.mp3'.
                        string id = "/" + file.FullName.Substring(rootPath.Length).Replace('\\', '/');
                        string title = Path.GetFileNameWithoutExtension(file.Name);
                        FileItem item = new FileItem(id, title);
                        item.Filename = file.Name;
                        item.FileSize = file.Length;
                        item.Modified = file.LastWriteTime;
                        item.Mimetype = string.Empty;
                        result.Items.Add(item);
                    }
                    continue;
                }

                DirectoryInfo conDir = dirs[i];
                // Folder ids take the same form with a trailing '/', such as '/Music/', which
                // Browse accepts back as parentContainerId.
                string conID = "/" + conDir.FullName.Substring(rootPath.Length).Replace('\\', '/') + "/";
                string conTitle = conDir.Name;
                ContentContainer container = new ContentContainer(conID, conTitle);
                // Child counts use the same filter as the listing, so they match what browsing
                // into this folder would return.
                container.TotalContainerCount = conDir.GetDirectories().Where<DirectoryInfo>(p => filter(p)).ToArray<DirectoryInfo>().Length;
                container.TotalItemCount = conDir.GetFiles().Where<FileInfo>(p => filter(p)).ToArray<FileInfo>().Length;
                result.Containers.Add(container);
            }
            // Totals count the whole folder, not just the returned page.
            result.TotalItemCount = itemCount;
            result.TotalContainerCount = containerCount;
            return result;
        }

        private static bool IsUnderRoot(string rootPath, string candidatePath)
        {
            // Both paths are made absolute, which resolves '..', and end in exactly one backslash
            // before the prefix test. So 'C:\ShareX\a' is not treated as under 'C:\Share', the
            // root counts as under itself, and letter case is ignored.
            string root = Path.GetFullPath(rootPath).TrimEnd('\\') + "\\";
            string full = Path.GetFullPath(candidatePath).TrimEnd('\\') + "\\";
            return full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        private string GetRootPath()
        {
            // Returns the first shared root with a trailing backslash, or an empty string when
            // none is shared; callers test for the empty case.
            string[] sharedRootPaths = ListRootFolders(ContentCategory.File);
            if (sharedRootPaths.Length == 0)
                return string.Empty;

            string rootPath = sharedRootPaths[0];
            if (!rootPath.EndsWith("\\"))
                rootPath += "\\";

            return rootPath;
        }


        /// <summary>
        /// Search
        /// </summary>
        /// <param name="keyword">keyword</param>
        /// <param name="searchType">container item container&item</param>
        /// <param name="start">start</param>
        /// <param name="count">count</param>
        /// <returns>return</returns>
        public ContentResultSet Search(string keyword, SearchType searchType, int start, int count)
        {
            // The search always covers the whole first root, never a subfolder.
            ContentResultSet result = new ContentResultSet();

            string rootPath = GetRootPath();
            if (string.IsNullOrEmpty(rootPath)) 
                return result;

            string searchPath = rootPath;            
            if (!Directory.Exists(searchPath)) 
                return result;

            if (count == -1) count = int.MaxValue;
            int itemCount = 0;
            int containerCount = 0;

            DirectoryInfo dirInfo = new DirectoryInfo(searchPath);
            List<DirectoryInfo> dirs = new List<DirectoryInfo>();
            List<FileInfo> files = new List<FileInfo>();

            // Find fills dirs and files depth-first in the order folders are enumerated; unlike
            // Browse, the results are not sorted.
            Find(dirInfo, searchType, keyword, ref dirs, ref files);

            containerCount = dirs.Count;
            itemCount = files.Count;
            // Paging works as in Browse: matched folders take indexes 0..containerCount-1 and
            // matched files follow.
            for (int i = start; i < count+start; i++)
            {
                if (i > containerCount + itemCount)
                {
                    break;
                }

                if (containerCount == 0 || i > containerCount - 1)
                {
                    if (i < itemCount + containerCount)
                    {
                        FileInfo file = files[i - containerCount];
                        // Ids use the same '/relative/path' form as Browse, so they can be passed
                        // on to GetContentUrl or GetProperties.
                        string id = "/" + file.FullName.Substring(rootPath.Length).Replace('\\', '/');
                        string title = Path.GetFileNameWithoutExtension(file.Name);
                        FileItem item = new FileItem(id, title);
                        item.Filename = file.Name;
                        item.FileSize = file.Length;
                        item.Modified = file.LastWriteTime;
                        item.Mimetype = string.Empty;
                        result.Items.Add(item);
                    }
                    continue;
                }

                DirectoryInfo conDir = dirs[i];
                string conID = "/" + conDir.FullName.Substring(rootPath.Length).Replace('\\', '/') + "/";
                string conTitle = conDir.Name;
                ContentContainer container = new ContentContainer(conID, conTitle);
                // Unlike Browse, these child counts skip the filter, so entries it would hide are
                // counted too.
                container.TotalContainerCount = conDir.GetDirectories().Length;
                container.TotalItemCount = conDir.GetFiles().Length;
                result.Containers.Add(container);
            }
            result.TotalItemCount = itemCount;
            result.TotalContainerCount = containerCount;
            return result;
        }



        public void Find(DirectoryInfo root, SearchType searchType,string keyword, ref List<DirectoryInfo> folders, ref List<FileInfo> files)
        {
             // Container searches folders only, Item searches files only, and any other SearchType
             // searches both.
             switch (searchType)
	        {
                case SearchType.Container:
                         Findfolder(root, keyword, ref folders);
                     break;
                case SearchType.Item:
                     FindFile(root, keyword, ref files);
                     break;
                default:
                    Findfolder(root, keyword, ref folders);
                    FindFile(root, keyword, ref files);
                     break;
            }
               
        }

        public void Findfolder(DirectoryInfo root, string keyword, ref List<DirectoryInfo> folders)
        {
            // Names are matched as case-insensitive substrings through ToLower, so an empty
            // keyword matches every entry that passes the filter.
            DirectoryInfo[] matches = root.GetDirectories().Where(p => filter(p) && p.Name.ToLower().Contains(keyword.ToLower())).ToArray<DirectoryInfo>();
            folders.AddRange(matches);

            // Recursion goes only into the folders that matched.
            foreach (DirectoryInfo folder in matches)
            {
                Findfolder(folder, keyword, ref folders);
            }

        }
        public void FindFile(DirectoryInfo root, string keyword, ref List<FileInfo> files)
        {
            FileInfo[] matches = root.GetFiles().Where(p => filter(p) && p.Name.ToLower().Contains(keyword.ToLower())).ToArray<FileInfo>();
            files.AddRange(matches);
            // Files are matched at every level, because recursion enters every folder that passes
            // the filter, whether or not its name matches.
            DirectoryInfo[] dirs = root.GetDirectories().Where(p => filter(p)).ToArray<DirectoryInfo>();
            foreach (DirectoryInfo dir in dirs)
            {
                FindFile(dir, keyword, ref files);
            }

        }

        public void PrepareSync(CancellationToken ct)
        {
            string[] sharedRootPaths = ListRootFolders(ContentCategory.File);
            // With no root, or a root folder that is gone, the data layer marks the library's
            // files with the Deleted state and no trees are built.
            if (sharedRootPaths.Length == 0 || !Directory.Exists(sharedRootPaths[0]))
            {
                fdb.OpenConnection();
                fdb.UpdateFileState((int)SyncState.Deleted);
                fdb.CloseConnection();
                return;
            }

            string path = sharedRootPaths[0];
            // Disk ids are cut at the stored root's length: for root 'C:\Share',
            // 'C:\Share\Music\a.mp3' becomes '/Music/a.mp3', the same form that earlier syncs
            // wrote to the database.
            FileNode sysTree = GetSystemTree(path);
            FileNode libTree = GetLibraryTree();

            // Cancellation is checked after both trees are built, after diffing, and before each
            // database write, so a cancel during the disk walk takes effect only at the next
            // check.
            ct.ThrowIfCancellationRequested();
            List<ContentItem> addList, updateList, deleteList;
            FindDifference(libTree, sysTree, out addList, out updateList, out deleteList);

            ct.ThrowIfCancellationRequested();
            fdb.OpenConnection();
            // Changes are applied in order: adds, then modified-date updates, then Deleted marks,
            // all on one open connection.
            UpdateFileLibDB(addList, updateList, deleteList, ct);
            fdb.CloseConnection();
        }

        public List<string> ListDeletedItems(ContentCategory category)
        {
            // Lists files that sync marked through SetDeleted; the category argument is ignored
            // here and in the members below.
            return fdb.ListDeletedItems();
        }

        public void DeleteItemsPermanently(ContentCategory category, List<string> itemIds)
        {
            fdb.OpenConnection();
            // Removes each id from the database permanently, on one connection opened for the
            // whole batch.
            foreach (string itemId in itemIds)
            {
                fdb.DeleteFile(itemId);
            }
            fdb.CloseConnection();
        }

        public List<string> ListItemsBySyncState(ContentCategory category, int state)
        {
            return fdb.ListIdsByState(state);
        }

        public void SetItemsSyncState(ContentCategory category, List<string> itemIds, int state)
        {
            fdb.OpenConnection();
            foreach (string id in itemIds)
            {
                fdb.UpdateFileState(id, state);
            }
            fdb.CloseConnection();
        }

        #endregion

        #region Private methods

        /// <summary>
        /// One data-access object shared by every member. Write batches open and close its
        /// connection around their work, while reads such as GetSharedRootFolders and
        /// ListIdsByState call it directly.
        /// </summary>
        FileLibraryDataAccess fdb = new FileLibraryDataAccess();

        // Filters common system files/directories including hidden/system/temp
        Func<FileSystemInfo, bool> filter = p =>
        {
            // A folder is kept only if its subfolders can be listed; any exception while listing,
            // such as denied access, excludes it.
            if (p is DirectoryInfo)
            {
                try
                {
                    (p as DirectoryInfo).GetDirectories();
                }
                catch
                {
                    return false;
                }
            }
            if (p is FileInfo)
            {
                try
                {
                    // A file is kept only if it can be opened for reading.
                    // UnauthorizedAccessException excludes it, while other failures, such as a
                    // lock held by another process, are ignored and the file goes on to the
                    // attribute test.
                    FileStream fs = new FileStream(p.FullName, FileMode.Open, FileAccess.Read);
                    fs.Close();

                    // Shortcut files with these extensions are dropped, but this test runs only
                    // when the open above succeeds.
                    if (new string[] { ".lnk", ".url" }.Contains(p.Extension))
                        return false;
                }
                catch (UnauthorizedAccessException)
                {
                    return false;
                }
                catch
                {
                    // use handler to skip this files need to get pass
                }
            }

            // An entry that passes the checks above is still dropped if it is hidden, system,
            // temporary, sparse or encrypted.
            return (p.Attributes & (FileAttributes.Hidden | FileAttributes.System | FileAttributes.Temporary | FileAttributes.SparseFile | FileAttributes.Encrypted)) == 0;
        };

        private FileNode GetSystemTree(string rootPath)
        {
            // Ids are made by cutting the stored root's length off each full path, so the root
            // folder itself gets id '/' and its subfolder 'Music' gets '/Music/'.
            return GetSystemTree(rootPath, rootPath.Length);
        }

        private FileNode GetSystemTree(string rootPath, int prefixLength)
        {
            FileNode rootNode = new FileNode();

            DirectoryInfo dirInfo = new DirectoryInfo(rootPath);
            string dirId = dirInfo.FullName.Substring(prefixLength).Replace('\\', '/') + "/";
            string dirTitle = dirInfo.Name;
            rootNode.Current = new ContentContainer(dirId, dirTitle);

            // Get files
            foreach (FileInfo file in dirInfo.GetFiles().Where(p => filter(p)))
            {
                // File ids have no trailing '/', such as '/Music/a.mp3'; Modified is the local
                // LastWriteTime that FindDifference compares.
                string fileName = file.FullName.Substring(prefixLength).Replace('\\', '/');
                string fileTitle = Path.GetFileNameWithoutExtension(file.Name);
                ContentItem item = new ContentItem(fileName, fileTitle);
                item.Modified = file.LastWriteTime;
                rootNode.Children.Add(new FileNode(item));
            }

            // Get directories
            foreach (DirectoryInfo dir in dirInfo.GetDirectories().Where(p => filter(p)))
            {
                // Subfolders are built recursively with the same prefix length. A folder with no
                // kept file anywhere below it ends up with no children and is dropped, so empty
                // folders never reach the database.
                FileNode dirNode = GetSystemTree(dir.FullName, prefixLength);
                if (dirNode.Children.Count > 0)
                    rootNode.Children.Add(dirNode);
            }

            return rootNode;
        }


        private FileNode GetLibraryTree()
        {
            string rootPath = @"/";
            // Loads every stored file through its own FileLibraryDataAccess instance, then derives
            // each row's parent folder, so '/Music/a.mp3' gets ParentID '/Music/'. The added Title
            // column is never filled, so titles read back as empty strings; the diff does not use
            // them.
            DataTable dataTable = new FileLibraryDataAccess().ListAllFiles("/");
            dataTable.Columns.Add("ParentID");
            dataTable.Columns.Add("Title");
            foreach (DataRow row in dataTable.Rows)
            {
                string path = row["ID"].ToString();
                row["ParentID"] = path.Substring(0, path.LastIndexOf("/") + 1);
            }
            return GetLibraryTree(rootPath, dataTable);
        }

        private FileNode GetLibraryTree(string rootPath, DataTable dtFiles)
        {
            FileNode rootNode = new FileNode();
            // The top node gets id '/' and an empty title. Any other folder is titled with its
            // last segment, so '/Music/Rock/' becomes 'Rock'.
            if (rootPath == @"/")
                rootNode.Current = new ContentContainer(rootPath, "");
            else
                rootNode.Current = new ContentContainer(rootPath, rootPath.TrimEnd(new char[] { '/' }).Substring(rootPath.TrimEnd(new char[] { '/' }).LastIndexOf("/") + 1));


            // Add all files in this folder first
            DataRow[] rows = dtFiles.Select(string.Format("ParentID = '{0}'", SqliteHelper.EscapeString(rootPath)));
            // Rows whose ParentID equals this folder are its files; LastModifiedDate is read back
            // from its stored text with DateTime.Parse.
            foreach (DataRow row in rows)
            {
                ContentItem item = new ContentItem(row["ID"].ToString(), row["Title"].ToString());
                item.Modified = DateTime.Parse(row["LastModifiedDate"].ToString());
                rootNode.Children.Add(new FileNode(item));
            }

            // Recursively find out directories;
            string[] dirs = dtFiles.AsEnumerable().Where(
                p => p["ParentID"].ToString().StartsWith(rootPath) && p["ParentID"].ToString().Substring(rootPath.Length).Contains('/')).Select(
                p => p["ParentID"].ToString().Substring(0, p["ParentID"].ToString().IndexOf('/', rootPath.Length) + 1)).Distinct().ToArray();

            // dirs holds the immediate subfolders, taken from deeper ParentIDs. At '/', ParentIDs
            // '/Music/' and '/Music/Rock/' are both cut at the next '/' to '/Music/', and Distinct
            // keeps one; the recursive call at '/Music/' then finds '/Music/Rock/'. Folders left
            // without children are dropped, as in GetSystemTree.
            foreach (string dirName in dirs)
            {
                FileNode dirNode = GetLibraryTree(dirName, dtFiles);
                if (dirNode.Children.Count > 0)
                    rootNode.Children.Add(dirNode);
            }

            return rootNode;
        }

        /// <summary>
        /// Merges the two trees one level at a time. The files and folders at each level are sorted
        /// by id and walked side by side. An id found only in the library is deleted, an id found
        /// only on disk is added, and matching ids are compared by date (files) or compared
        /// recursively (folders).
        /// </summary>
        private void FindDifference(FileNode libTree, FileNode sysTree,
            out List<ContentItem> addList, out List<ContentItem> updateList, out List<ContentItem> deleteList)
        {
            addList = new List<ContentItem>();
            updateList = new List<ContentItem>();
            deleteList = new List<ContentItem>();

            if (libTree == null && sysTree == null)
                return;

            List<ContentItem> libFileList, sysFileList;
            List<FileNode> libDirList, sysDirList;

            // split children into sorted files and non-empty directories
            SplitList(libTree, out libFileList, out libDirList);
            // Both trees must be non-null from here. The merge depends on SplitList's sort and
            // String.Compare in CompareFileNodes ordering ids the same way; both use
            // current-culture comparison.
            SplitList(sysTree, out sysFileList, out sysDirList);

            #region Compare files

            int i = 0, j = 0;
            // Example: library files '/a.txt' and '/c.txt', disk files '/b.txt' and '/c.txt'.
            // '/a.txt' sorts first and goes to deleteList, then '/b.txt' goes to addList. The two
            // '/c.txt' entries then match and go to updateList only if the disk copy is more than
            // a second newer.
            while (i < libFileList.Count || j < sysFileList.Count)
            {
                ContentItem libFile = i < libFileList.Count ? libFileList[i] : null;
                ContentItem sysFile = j < sysFileList.Count ? sysFileList[j] : null;

                switch (CompareFiles(libFile, sysFile))
                {
                    case 0:
                        i++;
                        j++;
                        break;
                    case 1:
                        deleteList.Add(ProcessFileNode(libFile.ID, libFile.Modified));
                        i++;
                        break;
                    case 2:
                        addList.Add(ProcessFileNode(sysFile.ID, sysFile.Modified));
                        j++;
                        break;
                    case 3:
                        updateList.Add(ProcessFileNode(sysFile.ID, sysFile.Modified));
                        i++;
                        j++;
                        break;
                    default:
                        throw new InvalidOperationException();
                }
            }
            #endregion

            #region Compare directories

            i = 0;
            j = 0;
            // Folders merge the same way. Matching ids recurse and their lists are appended here,
            // and a folder present on only one side contributes every file below it through
            // MarkDirectory.
            while (i < libDirList.Count || j < sysDirList.Count)
            {
                FileNode libDir = i < libDirList.Count ? libDirList[i] : null;
                FileNode sysDir = j < sysDirList.Count ? sysDirList[j] : null;

                switch (CompareDirectories(libDir, sysDir))
                {
                    case 0:
                        List<ContentItem> a, u, d;
                        FindDifference(libDir, sysDir, out a, out u, out d);
                        addList.AddRange(a);
                        updateList.AddRange(u);
                        deleteList.AddRange(d);
                        i++;
                        j++;
                        break;
                    case 1:
                        deleteList.AddRange(MarkDirectory(libDir));
                        i++;
                        break;
                    case 2:
                        addList.AddRange(MarkDirectory(sysDir));
                        j++;
                        break;
                    // CompareDirectories always passes false for the date flag, so code 3 cannot
                    // arise here.
                    default:
                        throw new InvalidOperationException();
                }
            }
            #endregion
        }

        /// <summary>
        /// Each list goes to its own data call, in the order adds, updates, deletes, with
        /// cancellation checked before every row; AddFile's third argument is always 0 here.
        /// </summary>
        private void UpdateFileLibDB(List<ContentItem> addList, List<ContentItem> updateList, List<ContentItem> deleteList, CancellationToken ct)
        {
            foreach (ContentItem node in addList)
            {
                ct.ThrowIfCancellationRequested();
                fdb.AddFile(node.ID, node.Modified, 0);
            }

            foreach (ContentItem node in updateList)
            {
                ct.ThrowIfCancellationRequested();
                fdb.UpdateFileModified(node.ID, node.Modified);
            }

            foreach (ContentItem node in deleteList)
            {
                ct.ThrowIfCancellationRequested();
                fdb.SetDeleted(node.ID);
            }
        }

        /// <summary>
        /// The title is set to the id because the database writes that follow use only the id and
        /// the modified time.
        /// </summary>
        private ContentItem ProcessFileNode(string fileName, DateTime modified)
        {
            string id = fileName;
            string title = fileName;

            ContentItem node = new ContentItem(id, title);
            node.Modified = modified;

            return node;
        }

        private int CompareFiles(ContentItem c1, ContentItem c2)
        {
            if (c1 == null) return 2; // i > list1.Count
            if (c2 == null) return 1; // j > list2.Count

            // A disk file counts as changed only when its time is more than one second after the
            // library's; an older or nearly equal disk time is treated as unchanged. For example,
            // library 10:00:00.4 and disk 10:00:01.2 differ by 0.8 s, so no update is made.
            TimeSpan dateGap = c2.Modified - c1.Modified;
            TimeSpan allowedGap = new TimeSpan(0, 0, 1);

            return CompareFileNodes(c1.ID, c2.ID, dateGap > allowedGap);
        }

        private int CompareDirectories(FileNode f1, FileNode f2)
        {
            if (f1 == null) return 2; // i > list1.Count
            if (f2 == null) return 1; // j > list2.Count

            return CompareFileNodes((f1.Current.ID), (f2.Current.ID), false);
        }

        private int CompareFileNodes(string f1, string f2, bool isF2Newer)
        {
            // Ids that compare equal under this culture-sensitive comparison are treated as the
            // same entry.
            if (String.Compare(f1, f2) < 0)
                return 1; // f1 is an earlier file, need to delete it from library

            if (String.Compare(f1, f2) > 0)
                return 2; // f2 is a new file, need to add it to library

            if (isF2Newer)
                return 3; // f2 is newer file, need to update library

            return 0; // Same
        }

        private void SplitList(FileNode input, out List<ContentItem> fileList, out List<FileNode> dirList)
        {
            fileList = new List<ContentItem>();
            dirList = new List<FileNode>();
            // Files are collected, but folder nodes are kept only when they have children. Both
            // lists are then rebuilt in id order so FindDifference can walk them side by side.
            foreach (FileNode node in input.Children)
            {
                if (node.Current is ContentItem)
                    fileList.Add(node.Current as ContentItem);
                else if (node.Children.Count > 0)
                    dirList.Add(node);
            }
            fileList = new List<ContentItem>(fileList.OrderBy<ContentItem, string>(f => f.ID));
            dirList = new List<FileNode>(dirList.OrderBy(d => d.Current.ID));
        }

        private List<ContentItem> MarkDirectory(FileNode rootNode)
        {
            List<ContentItem> list = new List<ContentItem>();

            // Collects every leaf below the node. Leaves are files because the tree builders drop
            // folders without children, so the ContentItem cast supplies the file's Modified time.
            if (rootNode.Children.Count == 0)
            {
                ContentItem node = new ContentItem(rootNode.Current.ID, rootNode.Current.ID);
                node.Modified = (rootNode.Current as ContentItem).Modified;

                // Only sync files

                list.Add(node);
            }
            else
            {
                foreach (FileNode f in rootNode.Children)
                {
                    list.AddRange(MarkDirectory(f));
                }
            }
            return list;
        }
       
        #endregion
    }
}
