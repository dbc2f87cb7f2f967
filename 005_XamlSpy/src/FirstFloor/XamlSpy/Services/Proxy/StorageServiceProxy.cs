/*
 * Exposes one storage file system as an IVirtualFileSystem. It either delegates to a local file
 * system opened on its LocalPath or sends each operation to the client's "storage" service. The
 * choice is fixed in the constructor, so every member takes the same branch for the life of the
 * proxy. Remote reads and writes move file contents in pages of at most FilePageSize bytes, one
 * service call per page, and report progress every eighth page.
 */
using System;
using System.Linq;
using System.IO;
using System.Threading.Tasks;

using FirstFloor.XamlSpy.Text;
using FirstFloor.XamlSpy;
using FirstFloor.XamlSpy.IO;

namespace FirstFloor.XamlSpy.Services.Proxy
{
    using Client = FirstFloor.XamlSpy.Client;
    using TextFormatter = FirstFloor.XamlSpy.Text.TextFormatter;

    public class StorageServiceProxy : ServiceProxy, IVirtualFileSystem
    {
        /// <summary>
        /// 1048576 bytes is 1 MiB per page.
        /// </summary>
        private const int FilePageSize = 1048576;

        private readonly VirtualFileSystemInfo fsInfo;
        private readonly IVirtualFileSystem fileSystem;

        public StorageServiceProxy(Client client, VirtualFileSystemInfo fsInfo)
            : base(client, "storage")
        {
            if (fsInfo == null)
                throw new ArgumentNullException("fsInfo");

            this.fsInfo = fsInfo;

            // The local file system is used only when the client is not a remote device and the
            // path exists as a folder or file; otherwise fileSystem stays null and every call goes
            // to the service.
            if (fsInfo != null && fsInfo.LocalPath != null && !client.IsRemoteDevice)
            {
                if (Directory.Exists(fsInfo.LocalPath) || File.Exists(fsInfo.LocalPath))
                {
                    fileSystem = IOUtility.CreateFileSystem(fsInfo.LocalPath, false, LogicalFileSystemType.IsolatedStorageFile);
                }
            }
            
        }

        public VirtualFileSystemInfo FileSystemInfo
        {
            get
            {
                return this.fsInfo;
            }
        }

        #region IVirtualFileSystem Members

        public Task<FileSystemEntry> GetFolderOrFileAsync(string path)
        {
            if (fileSystem != null)
            {
                return fileSystem.GetFolderOrFileAsync(path);
            }
            else
            {
                // Remote calls pass fsInfo.Identifier as the first argument, as do all the remote
                // members below.
                return InvokeAsync<FileSystemEntry>("GetFolderOrFile", this.fsInfo.Identifier, path);
            }
        }

        public Task<FileSystemEntry[]> GetFoldersAndFilesAsync(string path)
        {
            if (fileSystem != null)
            {
                return fileSystem.GetFoldersAndFilesAsync(path);
            }
            else
            {
                return InvokeAsync<FileSystemEntry[]>("GetFoldersAndFiles", this.fsInfo.Identifier, path);
            }
        }

        public Task<FileSystemEntryInfo[]> GetAllFoldersAndFilesAsync(string path)
        {
            if (fileSystem != null)
            {
                return fileSystem.GetAllFoldersAndFilesAsync(path);

            }
            else
            {
                return InvokeAsync<FileSystemEntryInfo[]>("GetAllFoldersAndFiles", this.fsInfo.Identifier, path);

            }
        }

        public Task<FileSystemEntry[]> SearchAsync(SearchQuery query)
        {
            if (fileSystem != null)
            {
                return fileSystem.SearchAsync(query);
            }
            else
            {
                return InvokeAsync<FileSystemEntry[]>("Search", this.fsInfo.Identifier, query);
            }
        }


        public async Task ReadFileAsync(string path, Stream target, ITaskMonitor monitor)
        {
            if (fileSystem != null)
            {
                await fileSystem.ReadFileAsync(path, target, monitor);
            }
            else
            {
                // Pages are requested by index from 0 until one comes back shorter than
                // FilePageSize. For example, a 2.5 MiB file reads pages 0, 1 and 2 and stops after
                // the 0.5 MiB third page.
                int i = 0;
                while (true)
                {
                    monitor.ThrowIfCancellationRequested();
                    FilePage info = await InvokeAsync<FilePage>("ReadFilePage", fsInfo.Identifier, path, i++, FilePageSize);
                    target.Write(info.Data, 0, info.Data.Length);
                    if (info.Data.Length < FilePageSize)
                        break;

                    // By this point i counts the pages already read, so progress fires after pages
                    // 8, 16 and so on. After page 8 the total is 7 full pages plus that page's
                    // length, which is 8 MiB when the page is full.
                    if (monitor != null && i % 8 == 0)
                    {
                        int len = (int)(i - 1) * FilePageSize + (int)info.Data.Length;
                        monitor.ReportProgress(len, (int)info.TotalFileSize, "Downloading file {0}", path, TextFormatter.FormatKBytes(len, false));
                    }
                }

            }
        }


        public async Task<FileSystemEntry> WriteFileAsync(Stream source, string path, PathCollisionOption option, ITaskMonitor monitor)
        {
            if (fileSystem != null)
            {
                return await fileSystem.WriteFileAsync(source, path, option, monitor);
            }
            else
            {
                int i = 0;
                while (true)
                {
                    monitor.ThrowIfCancellationRequested();

                    // Only the first page uses the caller's collision option; later pages use
                    // OpenIfExists so they target the file the first page created.
                    if (i++ > 0)
                    {
                        option = PathCollisionOption.OpenIfExists;
                    }

                    // Running out of data after the first page ends the upload, while the first
                    // page is always sent, so an empty source still writes one empty page. For
                    // example, 1.5 MiB sends a 1 MiB page and a 0.5 MiB page, then the third pass
                    // finds 0 bytes and returns the entry.
                    long len = Math.Min(FilePageSize, source.Length - source.Position);
                    if (len <= 0 && i != 1)
                        return await GetFolderOrFileAsync(path);

                    byte[] buffer = new byte[len];
                    source.Read(buffer, 0, buffer.Length);
                    // The path returned by the service replaces the one passed in, so later pages,
                    // the progress text and the final lookup all use it.
                    path = await InvokeAsync<string>("WriteFilePage", this.fsInfo.Identifier, path, buffer, (int)option);
                    if (monitor != null && i % 8 == 0)
                    {
                        int l = (i - 1) * FilePageSize + (int)len;
                        monitor.ReportProgress(l, (int)source.Length, "Saving file {0}", path, TextFormatter.FormatKBytes(l, false));
                    }
                }
            }
            
        }


        public Task<FileSystemEntry> CreateFolderAsync(string path, PathCollisionOption option)
        {
            if (fileSystem != null)
            {
                return fileSystem.CreateFolderAsync(path, option);
            }
            else
            {
                // Collision options are sent to the service as their int value.
                return InvokeAsync<FileSystemEntry>("CreateFolder", this.fsInfo.Identifier, path, (int)option);

            }
        }

        public Task<FileSystemEntry> RenameFolderOrFileAsync(string path, string newFileName, PathCollisionOption option)
        {
            if (fileSystem != null)
            {
                return fileSystem.RenameFolderOrFileAsync(path, newFileName, option);
            }
            else
            {
                return InvokeAsync<FileSystemEntry>("RenameFolderOrFile", this.fsInfo.Identifier, path, newFileName, (int)option);
            }
        }


        public Task DeleteFoldersAndFilesAsync(string[] paths)
        {
            if (fileSystem != null)
            {
                return fileSystem.DeleteFoldersAndFilesAsync(paths);
            }
            else
            {
                return InvokeAsync<object>("DeleteFoldersAndFiles", this.fsInfo.Identifier, paths);
            }
        }



        #endregion

        /// <summary>
        /// Gets file systems.
        /// </summary>
        public static Task<VirtualFileSystemInfo[]> GetStorageFileSystemsAsync(Client client)
        {
            if (client == null)
                throw new ArgumentNullException("client");

            // This method is static and not bound to one file system, so it calls the service
            // through the client directly; it returns the same VirtualFileSystemInfo type that the
            // constructor takes.
            return client.InvokeAsync<VirtualFileSystemInfo[]>("storage", "GetStorageFileSystems");
        }
    }
}
