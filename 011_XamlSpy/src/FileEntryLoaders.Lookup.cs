using System;
using System.Threading.Tasks;
using Windows.Storage;

using FirstFloor.XamlSpy;
using FirstFloor.XamlSpy.IO;

internal static partial class FileEntryLoaders {
    /// <summary>
    /// The storage service's roots: 0 the app's local, 1 its roaming and 2 its temporary folder.
    /// </summary>
    public static StorageFolder GetRootFolder(int rootIndex) {
        switch (rootIndex) {
            case 0:
                return ApplicationData.Current.LocalFolder;
            case 1:
                return ApplicationData.Current.RoamingFolder;
            case 2:
                return ApplicationData.Current.TemporaryFolder;
        }
        throw new ArgumentOutOfRangeException("rootIndex");
    }

    /// <summary>
    /// The folder at a path relative to the root; an empty path is the root itself.
    /// </summary>
    public static async Task<StorageFolder> GetFolderAsync(StorageFolder root, string path) {
        path = NormalizePath(path);
        return path.Length == 0 ? root : await root.GetFolderAsync(path);
    }

    /// <summary>
    /// The folder or file at a path relative to the root.
    /// </summary>
    public static async Task<IStorageItem> GetItemAsync(StorageFolder root, string path) {
        path = NormalizePath(path);
        return path.Length == 0 ? root : await root.GetItemAsync(path);
    }

    /// <summary>
    /// The entry of a folder or a file, its path relative to the root.
    /// </summary>
    public static async Task<FileSystemEntry> GetEntry(StorageFolder root, IStorageItem item) {
        var file = item as StorageFile;
        if (file != null) {
            return await GetEntry(root, file);
        }
        var entry = await IOUtility.CreateEntryAsync((StorageFolder)item);
        entry.Path = IOUtility.GetRelativePath(root.Path, item.Path);
        return entry;
    }

    /// <summary>
    /// The desktop side writes either separator; a leading or trailing one is dropped.
    /// </summary>
    private static string NormalizePath(string path) {
        return (path ?? string.Empty).Replace('/', '\\').Trim('\\');
    }
}
