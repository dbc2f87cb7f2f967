using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using FirstFloor.XamlSpy.Text;
using Ionic;
using Ionic.Zip;
using Ionic.Zlib;

namespace FirstFloor.XamlSpy.IO
{
    /// <summary>
    /// Provides access to folders and files in a virtual file system. 
    /// </summary>
    public static class FileSystemExtensions
    {
        /// <summary>
        /// Checks if the specified file system is based on local disk.
        /// </summary>
        /// <param name="fs">
        /// The file system to test.
        /// </param>
        /// <returns>
        /// true if the file system is based on local disk, false if it is not.
        /// </returns>
        /// <exception cref="System.ArgumentNullException">
        /// <paramref name="fs"/> is null.
        /// </exception>
        public static bool IsOnLocalDisk(this IVirtualFileSystem fs)
        {
            if (fs == null) 
                throw new ArgumentNullException("fs");

            // A null LocalPath is what marks a file system as non-local. The other methods rely on
            // this before combining paths.
            return fs.FileSystemInfo.LocalPath != null;
        }

        /// <summary>
        /// Gets the path of the specified entry that can be used to access the file on disk.
        /// </summary>
        /// <param name="fs">
        /// The file system.
        /// </param>
        /// <param name="entry">
        /// Path to the folder or file.
        /// </param>
        /// <returns>
        /// The full file path.
        /// </returns>
        /// <exception cref="System.ArgumentNullException">
        /// <paramref name="fs"/> is null.
        /// </exception>
        /// <exception cref="System.ArgumentNullException">
        /// <paramref name="entry"/> is null.
        /// </exception>
        /// <exception cref="System.ArgumentException">
        /// <paramref name="fs"/> is not a local file system.
        /// </exception>
        public static string GetLocalPath(this IVirtualFileSystem fs, FileSystemEntry entry)
        {
            if (fs == null) 
                throw new ArgumentNullException("fs");

            if (entry == null) 
                throw new ArgumentNullException("entry");

            if (!IsOnLocalDisk(fs))
                throw new ArgumentException(Errors.CannotGetPath());

            // Path.Combine returns entry.Path unchanged when it is rooted. The base path check
            // that follows rejects such a result.
            var localPath = Path.Combine(fs.FileSystemInfo.LocalPath, entry.Path);
            CheckIsWithinBasePath(fs, localPath);
            return localPath;
        }

        /// <summary>
        /// Opens a file in the specified file system for asynchronous reading, reports progress to the specified monitor.
        /// </summary>
        /// <param name="fs">
        /// The file system.
        /// </param>
        /// <param name="path">
        /// Path to the file relative to the file system root.
        /// </param>
        /// <param name="monitor">
        /// The optional task monitor.
        /// </param>
        /// <returns>
        /// A <see cref="Task{TResult}"/> that represents the asynchronous opening operation. Task result
        /// is a <see cref="Stream"/> representing the opened file. When the task is completed you have to
        /// dispose of the stream yourself.
        /// </returns>
        /// <exception cref="System.IO.FileNotFoundException">
        /// The specified file was not found.
        /// </exception>
        public static async Task<Stream> ReadFileAsync(this IVirtualFileSystem fs, string path, ITaskMonitor monitor = null)
        {
            // The whole file is buffered in memory. Rewinding is needed because the read leaves
            // the position at the end.
            var ms = new MemoryStream();
            await fs.ReadFileAsync(path, ms, monitor);
            ms.Seek(0, SeekOrigin.Begin);
            return ms;
        }

        /// <summary>
        /// Gets the full path of the specified file on local disk, or creates a local copy of the specified file
        /// by copying it from another file system to local disk.
        /// </summary>
        /// <param name="fs">
        /// The file system.
        /// </param>
        /// <param name="entry">
        /// Information about file or folders for which local copy should be created or fetched.
        /// </param>
        /// <param name="options">
        /// Defines whether the created local file should be writable.
        /// </param>
        /// <param name="monitor">
        /// The optional task monitor.
        /// </param>
        /// <returns>
        /// A <see cref="Task{Result}"/> that represents the asynchronous copying operation. Task result
        /// is a <see cref="LocalPath"/> representing the created local file.
        /// </returns>
        /// <exception cref="System.ArgumentNullException">
        /// <paramref name="fs"/> is null.
        /// </exception>
        /// <exception cref="System.ArgumentNullException">
        /// <paramref name="entry"/> is null.
        /// </exception>
        public static async Task<LocalPath> GetOrCreateLocalFilePathAsync(this IVirtualFileSystem fs, FileSystemEntry entry, LocalFileOptions options, ITaskMonitor monitor)
        {
            if (fs == null) 
                throw new ArgumentNullException("fs");

            if (entry == null) 
                throw new ArgumentNullException("entry");

            if (!entry.IsFile)
                throw new ArgumentException(TextFormatter.Format(Errors.ExpectedFile(), entry.Path));

            // A direct path into the file system is returned only when no copy is requested. The
            // second LocalPath argument tells callers whether the path is a copy (true) or the
            // original (false).
            if (options == LocalFileOptions.None && fs.IsOnLocalDisk())
            {
                var path = Path.Combine(fs.FileSystemInfo.LocalPath, entry.Path);
                // entry.Path could contain ".." and resolve outside the file system root. This
                // check runs before the disk is touched.
                CheckIsWithinBasePath(fs, path);
                if (!File.Exists(path))
                    throw new FileNotFoundException(TextFormatter.Format(Errors.FileNotFound(), entry.Path));

                return new LocalPath(path, false);
            }

            // Copies are keyed by the file system's Guid, so files with the same path in different
            // file systems do not collide. A later call overwrites the earlier copy.
            var localStorage = DiskStorage.RootStorage.GetOrCreateSubStorage(fs.FileSystemInfo.Guid);
            using (var output = localStorage.CreateFile(entry.Path))
                await fs.ReadFileAsync(entry.Path, output, monitor);

            var fullPath = localStorage.GetFullPath(entry.Path);
            // Copies of read-only file systems are marked read-only unless a writable copy was
            // asked for, so edits are not made to a copy that cannot be written back.
            if ((options != LocalFileOptions.CreateWritableLocalCopy) && fs.FileSystemInfo.IsReadOnly)
                SetReadOnlyAttribute(fullPath);

            return new LocalPath(fullPath, true);
        }

        /// <summary>
        /// Gets the full path of the specified folder, or creates a local copy of the specified folder
        /// on local disk. Creates a new sub storage with the specified name if a local copy does not exist.
        /// </summary>
        /// <param name="fs">
        /// The file system.
        /// </param>
        /// <param name="entry">
        /// Information about file or folders for which local copy should be created or fetched.
        /// </param>
        /// <param name="folderName">
        /// Name of a local directory to create.
        /// </param>
        /// <param name="options">
        /// Defines whether the created local file should be writable.
        /// </param>
        /// <param name="monitor">
        /// The optional task monitor.
        /// </param>
        /// <returns>
        /// A <see cref="Task{Result}"/> that represents the asynchronous copying operation. Task result
        /// is a <see cref="LocalPath"/> representing the created local file.
        /// </returns>
        /// <exception cref="System.ArgumentNullException">
        /// <paramref name="fs"/> is null.
        /// </exception>
        public static async Task<LocalPath> GetOrCreateLocalFolderPathAsync(this IVirtualFileSystem fs, FileSystemEntry entry, string folderName, LocalFileOptions options, ITaskMonitor monitor)
        {
            if (fs == null) 
                throw new ArgumentNullException("fs");

            // An empty relative path stands for the file system root. It is used when entry is
            // null.
            var relativeDir = string.Empty;

            // If a folder is specified, don't create that folder as part of the result path,
            // but include all the contents of that folder.
            if (entry != null)
            {
                if (entry.IsFile)
                    throw new ArgumentException(TextFormatter.Format(Errors.ExpectedFolder(), entry.Path));

                relativeDir = entry.Path;
            }

            if (options == LocalFileOptions.None && fs.IsOnLocalDisk())
            {
                var path = Path.Combine(fs.FileSystemInfo.LocalPath, relativeDir);
                CheckIsWithinBasePath(fs, path);

                if (!Directory.Exists(path))
                    throw new FileNotFoundException(TextFormatter.Format(Errors.FileNotFound(), relativeDir));

                return new LocalPath(path, false);
            }

            // A fresh sub storage is created for every call, so repeated copies of the same folder
            // never overwrite each other's files.
            var storage = DiskStorage.RootStorage.CreateSubStorage().CreateSubStorage(folderName);
            var entries = await fs.GetAllFoldersAndFilesAsync(relativeDir);
            int progress = 0;
            foreach (var child in entries)
            {
                // monitor is optional: TaskMonitorExtensions' forms take a null one.
                monitor.ReportProgress(progress, entries.Length, "Copying {0}", child.Path);
                if (child.IsFile)
                {
                    using (var childMonitor = monitor.CreateChildMonitor(progress, entries.Length))
                    using (var output = storage.CreateFile(child.Path))
                        await fs.ReadFileAsync(child.Path, output, childMonitor);
                    if (options != LocalFileOptions.CreateWritableLocalCopy && fs.FileSystemInfo.IsReadOnly)
                        SetReadOnlyAttribute(storage.GetFullPath(child.Path));
                }
                else
                {
                    // For folders we can simply create them in the local storage.
                    storage.CreateFolder(child.Path);
                }

                progress++;
            }

            var folderPath = storage.Folder;
            // When the source had no entries, nothing exists under relativeDir in the storage, so
            // the storage folder itself is returned instead of a path that was never created.
            if (entries.Length > 0)
                folderPath = Path.Combine(storage.Folder, relativeDir);

            return new LocalPath(folderPath, true);
        }

        /// <summary>
        /// Copies a folder or a file to local disk.
        /// </summary>
        /// <param name="fs">
        /// The file system from which to copy files.
        /// </param>
        /// <param name="entry">
        /// The folder or file to copy. If this instance represents a folder, a new folder is first created
        /// on local disk and all files are copied to that new folder. If it represents a file, it is simply copied.
        /// </param>
        /// <param name="folderName">
        /// Name of a local folder to create if the specified <paramref name="entry"/> represents a folder.
        /// </param>
        /// <param name="options">
        /// Defines the desired write-accessibility of the created files.
        /// </param>
        /// <param name="monitor">
        /// The optional task monitor.
        /// </param>
        /// <returns>
        /// A <see cref="Task"/> that represents the asynchronous copying operation.
        /// </returns>
        public static async Task CopyAsync(this IVirtualFileSystem fs, FileSystemEntry entry, string folderName, LocalFileOptions options, ITaskMonitor monitor)
        {
            // A folder is copied under folderName in a new storage. A file is copied into the
            // per-file-system storage.
            var localResult = entry.IsFile
                ? await fs.GetOrCreateLocalFilePathAsync(entry, options, monitor)
                : await fs.GetOrCreateLocalFolderPathAsync(entry, folderName, options, monitor);

            // Clipboard access requires an STA thread, so this continuation must resume on the UI
            // thread.
            Clipboard.SetFileDropList(new System.Collections.Specialized.StringCollection {localResult.Path});
        }

        /// <summary>
        /// Pastes the contents of the <see cref="Clipboard"/> to the specified location.
        /// </summary>
        /// <param name="fs">
        /// The file system in which to paste contents.
        /// </param>
        /// <param name="entry">
        /// The location in which to paste contents 
        /// </param>
        /// <param name="monitor">
        /// The optional task monitor.
        /// </param>
        /// <returns>
        /// The resulting files that were created in the specified file system.
        /// </returns>
        public static async Task<FileSystemEntry[]> PasteAsync(this IVirtualFileSystem fs, FileSystemEntry entry, ITaskMonitor monitor)
        {
            // Pasting needs a target folder. A file entry is rejected.
            if (entry.IsFile)
                throw new NotSupportedException(TextFormatter.Format(Errors.ExpectedFolder(), entry.Path));

            var children = FilesInClipboard().ToArray();
            var count = children.Length;
            var results = new List<FileSystemEntry>();
            int progress = 0;
            foreach (var info in children)
            {
                // The path is taken relative to the folder that holds the dropped item, so the
                // dropped item's own name is kept. Dropping "C:\x\proj" pastes as "proj/...".
                var relativePath = IOUtility.GetRelativePath(info.BasePath, info.LocalPath);
                var parent = Path.GetDirectoryName(relativePath);
                var path = Path.Combine(entry.Path, relativePath);
                if (Directory.Exists(info.LocalPath))
                {
                    monitor.ReportProgress(progress, count, "Creating folder {0}", path);
                    var folderResult = await fs.CreateFolderAsync(path, PathCollisionOption.OpenIfExists);
                    // Only items directly under the clipboard base path are returned. Nested items
                    // are still created but stay out of the result, so callers see one entry per
                    // dropped item.
                    if (string.IsNullOrEmpty(parent))
                        results.Add(folderResult);
                }
                else if (File.Exists(info.LocalPath))
                {
                    monitor.ReportProgress(progress, count, "Copying {0}", path);
                    using (var childMonitor = monitor.CreateChildMonitor(progress, children.Length))
                    using (var stream = File.OpenRead(info.LocalPath))
                    {
                        // Files get a unique name on collision, so pasting never overwrites an
                        // existing file. Folders are opened if they exist, so their contents
                        // merge.
                        var fileResult = await fs.WriteFileAsync(stream, path, PathCollisionOption.GenerateUniqueName, childMonitor);
                        if (string.IsNullOrEmpty(parent))
                            results.Add(fileResult);
                    }
                }

                progress++;
            }

            return results.ToArray();
        }

        /// <summary>
        /// Creates a Zip archive at the specified name and copies all the specified to the archive.
        /// ZIP64 is enabled.
        /// </summary>
        /// <param name="fs">
        /// The file system.
        /// </param>
        /// <param name="archivePath">
        /// Path of the archive to create and copy entries to.
        /// </param>
        /// <param name="folderName">
        /// Name of the folder to create as a root folder with the specified name within the Zip archive.
        /// </param>
        /// <param name="monitor">
        /// The optional task monitor.
        /// </param>
        /// <returns>
        /// A <see cref="Task"/> that represents the asynchronous operation.
        /// </returns>
        public static async Task CreateArchiveAsync(this IVirtualFileSystem fs, string archivePath, string folderName, ITaskMonitor monitor)
        {      
            if (fs == null)
                throw new ArgumentNullException("fs");

            if (archivePath == null)
                throw new ArgumentNullException("archivePath");

            // With LocalFileOptions.None, a file system on local disk is zipped in place. Any
            // other file system is first copied into a new local storage.
            var localPath = await fs.GetOrCreateLocalFolderPathAsync(null, folderName, LocalFileOptions.None, monitor);
            if(monitor != null)
                monitor.ReportProgress(null, "Creating archive...");
            // The archive is built and saved on a pool thread because DotNetZip works
            // synchronously and the work can be long.
            await Task.Factory.StartNew(() =>
            {
                using (var zip = new ZipFile(archivePath))
                {
                    zip.CompressionMethod = CompressionMethod.Deflate;
                    zip.CompressionLevel = CompressionLevel.BestCompression;
                    zip.UseZip64WhenSaving = Zip64Option.Always;
                    // An empty directory name in the archive puts the contents at the archive root
                    // rather than under the local folder's name.
                    zip.AddDirectory(localPath.Path, string.Empty);
                    zip.Save();
                }
            });
        }
        
        /// <summary>
        /// Replaces all folders and files in the specified file system with the contents of
        /// the specified Zip archive.
        /// </summary>
        /// <param name="fs">
        /// The file system.
        /// </param>
        /// <param name="archivePath">
        /// Path of the archive to restore entries from.
        /// </param>
        /// <param name="monitor">
        /// The optional task monitor.
        /// </param>
        /// <returns>
        /// A <see cref="Task"/> that represents the asynchronous operation.
        /// </returns>
        public static async Task RestoreArchiveAsync(this IVirtualFileSystem fs, string archivePath, ITaskMonitor monitor)
        {
            if (fs == null)
                throw new ArgumentNullException("fs");

            if (archivePath == null)
                throw new ArgumentNullException("archivePath");

            // Check the format before deleting anything, so an invalid archive leaves the file
            // system untouched.
            if (!ZipFile.IsZipFile(archivePath))
                throw new ArgumentException(Errors.InvalidZipArchive());

            // Clear existing files:
            var toDelete = (await fs.GetFoldersAndFilesAsync(string.Empty)).Select(i => i.Path).ToArray();
            await fs.DeleteFoldersAndFilesAsync(toDelete);

            using (var zip = ZipFile.Read(archivePath))
            {
                var progress = 0;
                var count = zip.Count;
                foreach (var entry in zip)
                {
                    // Always use forward slash, and remove double-slashes.
                    // XamlSpy's internal file systems are always using forward slash as directory path separator.
                    var path = entry.FileName;
                    // Split on both separators and drop empty pieces, so "a\\b//c" becomes
                    // "a/b/c". Leading and trailing slashes are dropped too, which turns a
                    // directory entry such as "docs/" into "docs".
                    path = string.Join("/", path.Split(new[] { '/', '\\' }, StringSplitOptions.RemoveEmptyEntries));
                    monitor.ReportProgress(progress, count, "Copying {0}", path);

                    if(entry.IsDirectory)
                        await fs.CreateFolderAsync(path, PathCollisionOption.OpenIfExists);
                    else
                    {
                        using (var childMonitor = monitor.CreateChildMonitor(progress, count))
                        using (var stream = entry.OpenReader())
                            await fs.WriteFileAsync(stream, path, PathCollisionOption.OpenIfExists, childMonitor);
                    }

                    progress++;
                }
            }
        }

        /// <summary>
        /// Gets all local files in the specified virtual file system by copying those to 
        /// temporary files. Returns an empty collection if there are not files.
        /// </summary>
        /// <param name="fs">
        /// The file system from which to copy files.
        /// </param>
        /// <returns>
        /// Collection of copies of files in the file system.
        /// </returns>
        /// <exception cref="System.ArgumentNullException">
        /// <paramref name="fs"/>is null.
        /// </exception>
        internal static async Task<LocalPath[]> GetAllLocalFilesAsync(this IVirtualFileSystem fs)
        {
            if(fs == null)
                throw new ArgumentNullException("fs");

            var entries = await fs.GetFoldersAndFilesAsync(string.Empty);
            var files = entries.Where(e => e.IsFile);
            var result = new List<LocalPath>();
            foreach(var file in files)
            {
                // LocalFileOptions.None returns the original path for local file systems and makes
                // a copy only for other file systems. Only top-level files are included.
                var item = await fs.GetOrCreateLocalFilePathAsync(file, LocalFileOptions.None, null);
                result.Add(item);
            }

            return result.ToArray();
        }

        static IEnumerable<TemporaryFileInfo> FilesInClipboard()
        {
            foreach (var filePath in Clipboard.GetFileDropList())
            {
                // All items found under one dropped path share that path's parent as their base,
                // so they keep their layout relative to the dropped item.
                var basePath = Path.GetDirectoryName(filePath);
                if (Directory.Exists(filePath))
                {
                    var initialDirs = new Stack<string>();
                    initialDirs.Push(filePath);
                    while (initialDirs.Count > 0)
                    {
                        // This is a depth-first walk. Each folder is yielded before its files and
                        // subfolders, so PasteAsync creates the folder before it writes files into
                        // it.
                        var dirPath = initialDirs.Pop();
                        yield return new TemporaryFileInfo { BasePath = basePath, LocalPath = dirPath };
                        foreach (var dirSubPath in Directory.EnumerateDirectories(dirPath))
                        {
                            initialDirs.Push(dirSubPath);
                        }
                        foreach (var fileSubPath in Directory.EnumerateFiles(dirPath))
                        {
                            yield return new TemporaryFileInfo { BasePath = basePath, LocalPath = fileSubPath };
                        }
                    }
                }
                else if (File.Exists(filePath))
                {
                    yield return new TemporaryFileInfo { BasePath = basePath, LocalPath = filePath };
                }
            }
        }

        class TemporaryFileInfo
        {
            private string basePath;

            private string localPath;

            public string BasePath
            {
                get
                {
                    return this.basePath;
                }
                set
                {
                    this.basePath = value;
                }
            }

            public string LocalPath
            {
                get
                {
                    return this.localPath;
                }
                set
                {
                    this.localPath = value;
                }
            }
        }


        static void SetReadOnlyAttribute(string path)
        {
            // The existing attributes are OR-ed in so that flags such as Hidden are kept.
            File.SetAttributes(path, File.GetAttributes(path) | FileAttributes.ReadOnly);
        }

        static void CheckIsWithinBasePath(this IVirtualFileSystem e, string localPath)
        {
            // Both paths go to IOUtility.IsBasePathOf, which is expected to reject results that
            // leave the root.
            if (!IOUtility.IsBasePathOf(e.FileSystemInfo.LocalPath, localPath))
                throw new ArgumentException(Errors.CouldNotAccessOutsideFileSystemRoot());        
        }
    }
}
