using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Ionic.Zip;

namespace FirstFloor.XamlSpy.IO {
    /// <summary>
    /// Abstraction of a file system which maps zip files and folders to the <see cref="IVirtualFileSystem"/>.
    /// </summary>
    public class ZipFileSystem : IVirtualFileSystem {
        /// <summary>
        /// Only the path is kept; every operation reopens the archive, so changes to the zip file
        /// between calls show up on the next call.
        /// </summary>
        string zipFilePath;
        VirtualFileSystemInfo fileSystemInfo;
        LogicalFileSystemType logicalType;

        /// <summary>
        /// Initializes a new instance of the <see cref="ZipFileSystem"/> class.
        /// </summary>
        /// <param name="zipFilePath">A path to the zip file.</param>
        /// <param name="logicalType">A type of the virtual file system in the context of a host application.</param>
        public ZipFileSystem(string zipFilePath, LogicalFileSystemType logicalType) {
            // Checked before File.Exists, which would return false for null and report a
            // misleading "does not exist" message.
            if (zipFilePath == null) {
                throw new ArgumentNullException("zipFilePath");
            }

            if (!File.Exists(zipFilePath)) {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, Res.FileDoesNotExist, zipFilePath));
            }

            // Rejects files that exist but are not zip archives here, so later ZipFile.Read calls
            // only see a path that passed this check at construction time.
            if (!ZipFile.IsZipFile(zipFilePath)) {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, Res.FileIsNotZipFile, zipFilePath));
            }
            this.zipFilePath = zipFilePath;
            this.logicalType = logicalType;
        }

        /// <summary>
        /// Yields the immediate child folder of comparePath for every file nested at least one
        /// level deeper, so one folder can appear many times; callers must deduplicate. For "a" and
        /// entry "a/b/c.txt" this yields "a/b".
        /// </summary>
        static IEnumerable<string> GetRelativeFolders(ZipFile zip, string comparePath) {
            // Folders are derived from file paths rather than directory entries, so archives
            // without explicit directory entries still list their folders.
            var files = zip.Entries.Where(z => !z.IsDirectory);
            foreach (ZipEntry zipEntry in files) {
                if (!zipEntry.FileName.StartsWith(comparePath)) {
                    continue;
                }

                string relativePath = zipEntry.FileName.Substring(comparePath.Length);
                // Rejects sibling names that merely share a prefix, such as "ab/x.txt" when
                // comparePath is "a".
                if (comparePath.Length > 0 && !relativePath.StartsWith("/")) {
                    continue;
                }

                var parts = relativePath.Split(new[] { '/', '\\' }, StringSplitOptions.RemoveEmptyEntries);
                // A single remaining part is a file directly inside comparePath, not a subfolder.
                if (parts.Length <= 1) {
                    continue;
                }

                // No separator is added at the root, so top-level folders come out as "b" rather
                // than "/b".
                yield return String.Format("{0}{1}{2}", comparePath, comparePath.Length > 0 ? "/" : String.Empty, parts[0]);
            }
        }

        static FileSystemEntry CreateDirectoryEntry(string virtualPath) {
            return new FileSystemEntry {
                Path = virtualPath,
                IsFile = false
            };
        }

        /// <summary>
        /// Content type detection gets a factory instead of an open stream, so entry data is only
        /// read if the detector asks for it.
        /// </summary>
        static FileSystemEntry CreateFileEntry(ZipEntry file) {
            return new FileSystemEntry {
                Path = file.FileName,
                IsFile = true,
                ContentType = MimeMapping.GetMimeType(file.FileName, () => file.OpenReader()),
                Size = file.UncompressedSize,
                CompressedSize = file.CompressedSize,
                LastWriteTime = file.LastModified,
            };
        }

        /// <summary>
        /// Lists folders first, then files, each group sorted by name.
        /// </summary>
        static IEnumerable<FileSystemEntry> Search(ZipFile zip, string virtualPath) {
            // Distinct collapses the repeated folder names that GetRelativeFolders yields once per
            // contained file.
            foreach (var name in GetRelativeFolders(zip, virtualPath).Distinct().OrderBy(z => z)) {
                yield return CreateDirectoryEntry(name);
            }

            var files = zip.SelectEntries("*", virtualPath).OrderBy(z => z.FileName);
            foreach (ZipEntry zipEntry in files) {
                yield return CreateFileEntry(zipEntry);
            }
        }

        static IEnumerable<FileSystemEntryInfo> SearchInfo(ZipFile zip, string virtualPath) {
            foreach (var zipEntry in zip.Entries) {
                if (IOUtility.IsBasePathOf(virtualPath, zipEntry.FileName)) {
                    yield return new FileSystemEntryInfo {
                        Path = zipEntry.FileName,
                        IsFile = !zipEntry.IsDirectory
                    };
                }
            }
        }

        #region IVirtualFileSystem

        /// <summary>
        /// Gets information about the file system.
        /// </summary>
        /// <value>
        /// An instance of the <see cref="VirtualFileSystemInfo"/> class.
        /// </value>
        public VirtualFileSystemInfo FileSystemInfo {
            get {
                // Built once and cached; later changes to the file's length are not reflected in
                // Size.
                if (fileSystemInfo == null) {
                    var fileInfo = new FileInfo(zipFilePath);
                    fileSystemInfo = new VirtualFileSystemInfo {
                        Identifier = null,
                        Name = Path.GetFileName(zipFilePath),
                        Type = VirtualFileSystemType.ZipFile,
                        LogicalType = logicalType,
                        Size = fileInfo.Length,
                        FreeSpace = 0,
                        IsCompressed = true,
                        IsReadOnly = true,
                    };
                }
                return fileSystemInfo;
            }
        }

        /// <summary>
        /// Gets information about the file or the folder on specified path.
        /// </summary>
        /// <param name="path">A path where the file or folder should be.</param>
        /// <returns>A task of a new instance of the <see cref="FileSystemEntry"/> class which has information about the file or folder.</returns>
        public Task<FileSystemEntry> GetFolderOrFileAsync(string path) {
            // Each call opens and disposes its own ZipFile, so calls do not share reader state and
            // can run concurrently.
            return Task.Factory.StartNew(() => {
                using (var zip = ZipFile.Read(zipFilePath)) {
                    // An empty or null path denotes the archive root and is reported as a folder
                    // without a lookup.
                    if (String.IsNullOrEmpty(path)) {
                        return CreateDirectoryEntry(path);
                    }

                    var zipEntry = zip[path];
                    // Folders that exist only implicitly as path prefixes have no entry of their
                    // own, so a missing entry is reported as a folder, not as an error.
                    if (zipEntry == null) {
                        return CreateDirectoryEntry(path);
                    }

                    string virtualPath = zipEntry.FileName;
                    bool isFile = !zipEntry.IsDirectory;

                    return isFile ? CreateFileEntry(zipEntry) : CreateDirectoryEntry(virtualPath);
                }
            }, CancellationToken.None, TaskCreationOptions.None, TaskScheduler.Default);
        }

        /// <summary>
        /// Gets all subfolders and files of specified folder.
        /// </summary>
        /// <param name="path">A path to the folder.</param>
        /// <returns>
        /// A task with collection of new instances of the <see cref="FileSystemEntry"/> class that have information about the subfolders and files.
        /// </returns>
        public Task<FileSystemEntry[]> GetFoldersAndFilesAsync(string path) {
            return Task.Factory.StartNew(() => {
                using (var zip = ZipFile.Read(zipFilePath)) {
                    // ToArray must run inside the using block because Search is lazy and needs the
                    // archive still open.
                    return Search(zip, path).ToArray();
                }
            }, CancellationToken.None, TaskCreationOptions.None, TaskScheduler.Default);
        }

        /// <summary>
        /// Gets all subfolders and files of specified folder, including the subfolders in the subfolders.
        /// </summary>
        /// <param name="path">A path to folder zero.</param>
        /// <returns>
        /// A task with collection of new instances of the <see cref="FileSystemEntryInfo"/> class that have information about the subfolders and files.
        /// </returns>
        public Task<FileSystemEntryInfo[]> GetAllFoldersAndFilesAsync(string path) {
            return Task.Factory.StartNew(() => {
                using (var zip = ZipFile.Read(zipFilePath)) {
                    // Materialized before the archive is disposed, as the enumeration is deferred.
                    return SearchInfo(zip, path).ToArray();
                }
            }, CancellationToken.None, TaskCreationOptions.None, TaskScheduler.Default);
        }

        /// <summary>
        /// Searches files on specified path with specified pattern and recursive option.
        /// </summary>
        /// <param name="query">A search query with the path, pattern etc.</param>
        /// <returns>
        /// A task with collection of new instances of the <see cref="FileSystemEntry"/> class that have information about the files.
        /// </returns>
        public Task<FileSystemEntry[]> SearchAsync(SearchQuery query) {
            return Task.Factory.StartNew(() => {
                using (var zip = ZipFile.Read(zipFilePath)) {
                    // Only the query's path is used; the query's pattern and recursive option have
                    // no effect here.
                    var info = Search(zip, query.Path).ToArray();
                    return info;
                }
            }, CancellationToken.None, TaskCreationOptions.None, TaskScheduler.Default);
        }

        /// <summary>
        /// Reads the file on specified path to the target stream.
        /// </summary>
        /// <param name="path">A path to the file.</param>
        /// <param name="target">A target stream to write contents.</param>
        /// <param name="monitor">A monitor to report status and to cancel the task.</param>
        /// <returns>A task.</returns>
        public Task ReadFileAsync(string path, Stream target, ITaskMonitor monitor) {
            // The monitor's token only prevents the task from starting; it is not checked during
            // the copy.
            return Task.Factory.StartNew(() => {
                // The archive must stay open while the entry reader is consumed, hence the nested
                // usings. A path with no entry makes the indexer return null and the task fault.
                using (var zip = ZipFile.Read(zipFilePath))
                using (var source = zip[path].OpenReader()) {
                    // Copies from the target's current position and leaves the target open and
                    // unrewound for the caller.
                    source.CopyTo(target);
                }
            }, monitor.GetToken(), TaskCreationOptions.None, TaskScheduler.Default);
        }

        /// <summary>
        /// Not supported.
        /// </summary>
        /// <param name="source">Not supported.</param>
        /// <param name="path">Not supported.</param>
        /// <param name="option">Not supported.</param>
        /// <param name="monitor">Not supported.</param>
        /// <returns>Not supported.</returns>
        public Task<FileSystemEntry> WriteFileAsync(Stream source, string path, PathCollisionOption option, ITaskMonitor monitor) {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Not supported.
        /// </summary>
        /// <param name="path">Not supported.</param>
        /// <param name="option">Not supported.</param>
        /// <returns>Not supported.</returns>
        public Task<FileSystemEntry> CreateFolderAsync(string path, PathCollisionOption option) {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Not supported.
        /// </summary>
        /// <param name="path">Not supported.</param>
        /// <param name="newFileName">Not supported.</param>
        /// <param name="option">Not supported.</param>
        /// <returns>Not supported.</returns>
        public Task<FileSystemEntry> RenameFolderOrFileAsync(string path, string newFileName, PathCollisionOption option) {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Not supported.
        /// </summary>
        /// <param name="paths">Not supported.</param>
        /// <returns>Not supported.</returns>
        public Task DeleteFoldersAndFilesAsync(string[] paths) {
            throw new NotSupportedException();
        }

        #endregion
    }
}
