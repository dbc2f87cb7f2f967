/*
 * Exposes the inspected application's package as a read-only virtual file system together with its
 * assembly list. CreateAsync fetches the PackageInfo. For a local client whose package source can
 * be resolved, it opens that source directly. Every query goes to that local file system when one
 * exists, otherwise to the remote "Package" service. Files are read remotely in 1 MiB chunks, and
 * every write operation throws NotSupportedException.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using FirstFloor.XamlSpy.IO;
using FirstFloor.XamlSpy.Platforms;
using FirstFloor.XamlSpy.Reflection;
using FirstFloor.XamlSpy.Text;

namespace FirstFloor.XamlSpy.Services.Proxy
{
    using Client = FirstFloor.XamlSpy.Client;
    using TextFormatter = FirstFloor.XamlSpy.Text.TextFormatter;

    public class PackageServiceProxy : ServiceProxy, IVirtualFileSystem
    {
        #region Private Fields

        /// <summary>
        /// 1024 * 1024 bytes requested per ReadFileChunk call; a page shorter than this marks the
        /// end of the file.
        /// </summary>
        private const int MaxChunkByteCount = 1048576;

        private PackageInfo _packageInfo;
        private VirtualFileSystemInfo _fileSystemInfo;
        /// <summary>
        /// Non-null only for a local client with a resolvable package source; it decides local
        /// versus remote for every query.
        /// </summary>
        private IVirtualFileSystem _fileSystem;
        /// <summary>
        /// Cached on the first GetAssembliesAsync call and never refreshed.
        /// </summary>
        private AssemblyInfo[] _assemblies;
        private AssemblyInfo[] _referenceAssemblies;

        #endregion

        #region

        /// <summary>
        /// Private so that instances come only from CreateAsync, which gathers the async data
        /// first.
        /// </summary>
        private PackageServiceProxy(Client client, PackageInfo packageInfo, VirtualFileSystemInfo fileSystemInfo, IVirtualFileSystem fileSystem) : base(client, "Package")
        {
            _packageInfo = packageInfo;
            _fileSystemInfo = fileSystemInfo;
            _fileSystem = fileSystem;
        }

        /// <summary>
        /// Makes one remote call for PackageInfo, and a second call for the file system info only
        /// when no local file system could be opened.
        /// </summary>
        public static async Task<PackageServiceProxy> CreateAsync(Client client)
        {
            if (client == null)
                throw new ArgumentNullException("client");

            PackageInfo packageInfo = await client.InvokeAsync<PackageInfo>("Package", "GetPackage");

            VirtualFileSystemInfo fileSystemInfo = null;
            IVirtualFileSystem fileSystem = null;
            // A remote device's package path is not reachable from this machine, so those clients
            // always use remote calls.
            if (!client.IsRemoteDevice)
            {
                string source = packageInfo.GetLocalFileSource();
                if (source != null)
                {
                    fileSystem = IOUtility.CreateFileSystem(source, true, LogicalFileSystemType.ApplicationPackage);
                    fileSystemInfo = fileSystem.FileSystemInfo;
                }
            }
            if (fileSystemInfo == null)
            {
                fileSystemInfo = await client.InvokeAsync<VirtualFileSystemInfo>("Package", "GetFileSystemInfo");
            }

            return new PackageServiceProxy(client, packageInfo, fileSystemInfo, fileSystem);
        }

        #endregion

        #region Public Properties

        public PackageInfo PackageInfo
        {
            get { return _packageInfo; }
        }

        public VirtualFileSystemInfo FileSystemInfo
        {
            get { return _fileSystemInfo; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// This and the next three queries share one pattern: use the local file system if present,
        /// otherwise call the remote method of the same name.
        /// </summary>
        public Task<FileSystemEntry> GetFolderOrFileAsync(string path)
        {
            return _fileSystem != null ? _fileSystem.GetFolderOrFileAsync(path) : InvokeAsync<FileSystemEntry>("GetFolderOrFile", path);
        }

        public Task<FileSystemEntry[]> GetFoldersAndFilesAsync(string path)
        {
            return _fileSystem != null ? _fileSystem.GetFoldersAndFilesAsync(path) : InvokeAsync<FileSystemEntry[]>("GetFoldersAndFiles", path);
        }

        public Task<FileSystemEntryInfo[]> GetAllFoldersAndFilesAsync(string path)
        {
            return _fileSystem != null ? _fileSystem.GetAllFoldersAndFilesAsync(path) : InvokeAsync<FileSystemEntryInfo[]>("GetAllFoldersAndFiles", path);
        }

        public Task<FileSystemEntry[]> SearchAsync(SearchQuery query)
        {
            return _fileSystem != null ? _fileSystem.SearchAsync(query) : InvokeAsync<FileSystemEntry[]>("Search", query);
        }

        /// <summary>
        /// Remote reads request chunks 0, 1, 2, … until a page has fewer than MaxChunkByteCount
        /// bytes. A file of exactly 2 MiB therefore needs a third, shorter page.
        /// </summary>
        public async Task ReadFileAsync(string path, Stream target, ITaskMonitor monitor)
        {
            if (_fileSystem != null)
            {
                await _fileSystem.ReadFileAsync(path, target, monitor);
            }
            else
            {
                for (int chunkIndex = 0; ; chunkIndex++)
                {
                    monitor.ThrowIfCancellationRequested();
                    FilePage page = await InvokeAsync<FilePage>("ReadFileChunk", path, chunkIndex, MaxChunkByteCount);
                    int byteCount = page.Data.Length;
                    target.Write(page.Data, 0, byteCount);

                    const int ProgressGranularity = 8;
                    // Progress is reported only on full chunks and only every eighth one. At
                    // chunkIndex 7, receivedByteCount = 7 * 1048576 + 1048576 = 8388608.
                    if (byteCount >= MaxChunkByteCount)
                    {
                        if (monitor != null && chunkIndex % ProgressGranularity == (ProgressGranularity - 1))
                        {
                            int receivedByteCount = chunkIndex * MaxChunkByteCount + byteCount;
                            monitor.ReportProgress(
                                receivedByteCount,
                                (int)page.TotalFileSize,
                                Strings.Services_DownloadingFile1, 
                                path, 
                                TextFormatter.FormatKBytes(receivedByteCount, false));
                        }
                    }
                    else
                        break;
                }
            }
        }

        /// <summary>
        /// Writing, creating, renaming and deleting all throw NotSupportedException; the package is
        /// read-only through this proxy.
        /// </summary>
        public Task<FileSystemEntry> WriteFileAsync(Stream source, string path, PathCollisionOption option, ITaskMonitor monitor)
        {
            throw new NotSupportedException();
        }

        public Task<FileSystemEntry> CreateFolderAsync(string path, PathCollisionOption option)
        {
            throw new NotSupportedException();
        }

        public Task<FileSystemEntry> RenameFolderOrFileAsync(string path, string newFileName, PathCollisionOption option)
        {
            throw new NotSupportedException();
        }

        public Task DeleteFoldersAndFilesAsync(string[] paths)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Builds the main assembly list on the first call. Reference assemblies for the client's
        /// platform and version are added lazily, only when first requested. The result is a new
        /// array sorted by LogicalName on every call.
        /// </summary>
        public async Task<AssemblyInfo[]> GetAssembliesAsync(bool includeReferenceAssemblies)
        {
            if (_assemblies == null)
            {
                // get main assemblies and their references
                LocalPath[] localPaths = await this.GetAssemblyLocalPathsAsync();
                _assemblies = localPaths.Select(p => new AssemblyInfo(p.Id, p.Path)).ToArray();
            }

            // get system dependencies that are required for this assembly set
            if (includeReferenceAssemblies && _referenceAssemblies == null)
            {
                RuntimeInfo v = RuntimeInfo.GetRuntime(Client.Platform, Client.PlatformVersion);
                _referenceAssemblies = _assemblies.ReferenceAssemblies(v, null).ToArray();
            }

            AssemblyInfo[] allAssemblies = _assemblies;
            if (includeReferenceAssemblies)
                allAssemblies = allAssemblies.Concat(_referenceAssemblies).ToArray();

            return allAssemblies.OrderBy(a => a.LogicalName).ToArray();
        }

        #endregion
    }
}
