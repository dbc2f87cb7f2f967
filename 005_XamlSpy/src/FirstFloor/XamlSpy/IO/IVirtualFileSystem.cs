/*
 * Asynchronous file system contract over string paths: entries are fetched, listed, searched and
 * deleted, files are read into a caller's Stream or written from one, and long operations take an
 * ITaskMonitor that offers progress reporting and a CancellationToken. Writes, folder creation and
 * renames take a PathCollisionOption for an existing target and return the resulting entry.
 */
using System.IO;
using System.Threading.Tasks;

namespace FirstFloor.XamlSpy.IO {
    public interface IVirtualFileSystem {
        VirtualFileSystemInfo FileSystemInfo { get; }

        Task<FileSystemEntry> GetFolderOrFileAsync(string path);
        Task<FileSystemEntry[]> GetFoldersAndFilesAsync(string path);
        Task<FileSystemEntryInfo[]> GetAllFoldersAndFilesAsync(string path);

        Task<FileSystemEntry[]> SearchAsync(SearchQuery query);
        Task ReadFileAsync(string path, Stream target, ITaskMonitor monitor);
        Task<FileSystemEntry> WriteFileAsync(Stream source, string path, PathCollisionOption option, ITaskMonitor monitor);
        Task<FileSystemEntry> CreateFolderAsync(string path, PathCollisionOption option);
        Task<FileSystemEntry> RenameFolderOrFileAsync(string path, string newFileName, PathCollisionOption option);
        Task DeleteFoldersAndFilesAsync(string[] paths);
    }
}
