using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using FirstFloor.XamlSpy.IO;
using Windows.Storage;

namespace FirstFloor.XamlSpy.Services
{
    /// <summary>
    /// RPC service "storage": the app's data folders as file systems, named by their root index
    /// (GetStorageFileSystems). Paths are relative to the root. The methods are those the desktop's
    /// storage proxy calls; a collision option comes as the number of a PathCollisionOption, which
    /// has the values of CreationCollisionOption. Files changed through the service are reported
    /// by FileCreated, FileModified and FileDeleted, with their full path.
    /// </summary>
    public partial class StorageService : RpcService
    {
        public event EventHandler<FileEventArgs> FileCreated;
        public event EventHandler<FileEventArgs> FileDeleted;
        public event EventHandler<FileEventArgs> FileModified;

        public StorageService()
            : base(ServiceNames.StorageService)
        {
        }

        public StorageFolder GetFolder(int storeType)
        {
            return FileEntryLoaders.GetRootFolder(storeType);
        }

        public VirtualFileSystemInfo[] GetStorageFileSystems()
        {
            return GetRoots().ToArray();
        }

        public async Task<object> GetFolderOrFile(int rootIndex, string path)
        {
            var root = GetFolder(rootIndex);
            return await FileEntryLoaders.GetEntry(root, await FileEntryLoaders.GetItemAsync(root, path));
        }

        public async Task<object> GetFoldersAndFiles(int rootIndex, string path)
        {
            var root = GetFolder(rootIndex);
            var folder = await FileEntryLoaders.GetFolderAsync(root, path);
            var entries = new List<FileSystemEntry>();
            foreach (var item in await folder.GetItemsAsync())
                entries.Add(await FileEntryLoaders.GetEntry(root, item));
            return entries.ToArray();
        }

        /// <summary>
        /// The folder and everything below it, breadth first.
        /// </summary>
        public async Task<object> GetAllFoldersAndFiles(int rootIndex, string path)
        {
            var root = GetFolder(rootIndex);
            var entries = await IOUtility.GetAllEntriesAsync(await FileEntryLoaders.GetFolderAsync(root, path));
            foreach (var entry in entries)
                entry.Path = IOUtility.GetRelativePath(root.Path, entry.Path);
            return entries;
        }

        /// <summary>
        /// Files and folders below the query's path whose name holds the search term, ignoring
        /// case; at most MaxResults when it is set.
        /// </summary>
        public async Task<object> Search(int rootIndex, SearchQuery query)
        {
            var root = GetFolder(rootIndex);
            var folder = await FileEntryLoaders.GetFolderAsync(root, query.Path);
            string term = query.SearchTerm ?? string.Empty;
            var result = new List<FileSystemEntry>();
            foreach (var info in await IOUtility.GetAllEntriesAsync(folder))
            {
                if (query.MaxResults > 0 && result.Count >= query.MaxResults)
                    break;
                if (info.Path != folder.Path && Path.GetFileName(info.Path).IndexOf(term, StringComparison.OrdinalIgnoreCase) >= 0)
                    result.Add(await FileEntryLoaders.GetEntry(root, await FileEntryLoaders.GetItemAsync(root, IOUtility.GetRelativePath(root.Path, info.Path))));
            }
            return result.ToArray();
        }

        /// <summary>
        /// One page of a file; a page shorter than pageSize is the last one.
        /// </summary>
        public async Task<object> ReadFilePage(int rootIndex, string path, int pageIndex, int pageSize)
        {
            var file = (StorageFile)await FileEntryLoaders.GetItemAsync(GetFolder(rootIndex), path);
            return await FileEntryLoaders.GetPage(file, pageIndex, pageSize);
        }

        /// <summary>
        /// Writes one page to the file and answers with the file's path; the pages after the first
        /// come with OpenIfExists and are appended.
        /// </summary>
        public async Task<object> WriteFilePage(int rootIndex, string path, byte[] data, CreationCollisionOption option)
        {
            return await CopyFrom(rootIndex, path, data, option);
        }

        public async Task<object> CreateFolder(int rootIndex, string path, CreationCollisionOption option)
        {
            var root = GetFolder(rootIndex);
            var parent = await FileEntryLoaders.GetFolderAsync(root, Path.GetDirectoryName(path));
            var folder = await parent.CreateFolderAsync(Path.GetFileName(path), option);
            return await FileEntryLoaders.GetEntry(root, folder);
        }

        public async Task<object> RenameFolderOrFile(int rootIndex, string path, string newFileName, NameCollisionOption option)
        {
            var root = GetFolder(rootIndex);
            var item = await FileEntryLoaders.GetItemAsync(root, path);
            string oldPath = item.Path;
            await item.RenameAsync(newFileName, option);
            if (item.IsOfType(StorageItemTypes.File))
            {
                OnFileEvent(FileDeleted, rootIndex, oldPath);
                OnFileEvent(FileCreated, rootIndex, item.Path);
            }
            return await FileEntryLoaders.GetEntry(root, item);
        }

        public async Task<object> DeleteFoldersAndFiles(int rootIndex, string[] paths)
        {
            var root = GetFolder(rootIndex);
            foreach (var path in paths)
            {
                var item = await FileEntryLoaders.GetItemAsync(root, path);
                await item.DeleteAsync();
                if (item.IsOfType(StorageItemTypes.File))
                    OnFileEvent(FileDeleted, rootIndex, item.Path);
            }
            return null;
        }

        /// <summary>
        /// A root as a file system; the desktop side reads LocalPath itself when it runs on the
        /// same machine.
        /// </summary>
        private VirtualFileSystemInfo CreateRootInfo(int rootIndex, string name, long size, long freeSpace)
        {
            var folder = GetFolder(rootIndex);
            return new VirtualFileSystemInfo
            {
                Identifier = rootIndex,
                Name = name,
                Type = VirtualFileSystemType.LocalFileFolder,
                LogicalType = LogicalFileSystemType.IsolatedStorageFile,
                Size = size,
                FreeSpace = freeSpace,
                Path = folder.Path,
                LocalPath = folder.Path
            };
        }

        private void FileInserted(int rootIndex, string path)
        {
            OnFileEvent(FileCreated, rootIndex, Path.Combine(GetFolder(rootIndex).Path, path));
        }

        private void FileReplaced(int rootIndex, string path)
        {
            OnFileEvent(FileModified, rootIndex, Path.Combine(GetFolder(rootIndex).Path, path));
        }

        private void OnFileEvent(EventHandler<FileEventArgs> handler, int rootIndex, string fullPath)
        {
            if (handler != null)
                handler(this, new FileEventArgs(rootIndex, fullPath));
        }
    }
}
