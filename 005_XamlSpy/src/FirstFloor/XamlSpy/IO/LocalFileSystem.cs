/*
 * Exposes one existing local folder as an IVirtualFileSystem. Callers pass paths relative to that
 * root; GetFullPath joins each path to the root and rejects results outside it, and every returned
 * entry carries a path made relative to the root again. Listing, search, read and write work runs
 * inside Task.Factory.StartNew, so most failures surface as faulted tasks. The read-only check and
 * some argument checks run before the task starts, so they throw straight from the call. Folder
 * and file entries are built by two helpers that copy timestamps, and for files also size and a
 * content type.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using FirstFloor.XamlSpy.Text;

namespace FirstFloor.XamlSpy.IO
{
    public class LocalFileSystem : IVirtualFileSystem
    {
        /// <summary>
        /// Root folder exactly as given to the constructor; it is the base for every full path and
        /// every relative entry path.
        /// </summary>
        private string rootFolderPath;
        /// <summary>
        /// Cached description built on first read of FileSystemInfo and returned unchanged
        /// afterwards.
        /// </summary>
        private VirtualFileSystemInfo fileSystemInfo;
        private LogicalFileSystemType logicalType;
        /// <summary>
        /// When true, the write, create, rename and delete methods throw NotSupportedException
        /// before any work is scheduled.
        /// </summary>
        private bool readOnly;

        /// <summary>
        ///     Initializes a new instance of the <see cref="LocalFileSystem" /> class.
        /// </summary>
        public LocalFileSystem(string folderPath, bool readOnly, LogicalFileSystemType logicalType)
        {
            if (folderPath == null)
            {
                throw new ArgumentNullException("folderPath");
            }
            // The folder must exist when the instance is built, but it is not checked again later.
            if (!Directory.Exists(folderPath))
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Folder '{0}' does not exist.", folderPath));
            }
            rootFolderPath = folderPath;
            this.readOnly = readOnly;
            this.logicalType = logicalType;
        }

        /// <summary>
        /// Example: root "C:\data" and path "sub\a.txt" give "C:\data\sub\a.txt". If path is
        /// rooted, Path.Combine returns it unchanged, so the IOUtility.IsBasePathOf check against
        /// the root decides whether it is accepted or throws.
        /// </summary>
        public string GetFullPath(string path)
        {
            var full = Path.Combine(rootFolderPath, path);
            if (!IOUtility.IsBasePathOf(rootFolderPath, full))
            {
                throw new ArgumentException("Invalid path");
            }
            return full;
        }

        private void CheckReadOnly()
        {
            if (readOnly)
            {
                throw new NotSupportedException("This file system is opened in read-only mode which does not support any write operations such as create, rename, move and delete.");
            }
        }

        /// <summary>
        /// Builds the entry for a folder from its DirectoryInfo; size and content type are left
        /// unset.
        /// </summary>
        private FileSystemEntry CreateFolderInfo(DirectoryInfo info)
        {
            return new FileSystemEntry()
            {
                Path = IOUtility.GetRelativePath(rootFolderPath, info.FullName),
                IsFile = false,
                CreationTime = info.CreationTime,
                LastAccessTime = info.LastAccessTime,
                LastWriteTime = info.LastWriteTime,
            };
        }

        private FileSystemEntry CreateFileInfo(FileInfo info)
        {
            return new FileSystemEntry()
            {
                Path = IOUtility.GetRelativePath(rootFolderPath, info.FullName),
                IsFile = true,
                ContentType = MimeMapping.GetMimeType(info.Name, () => info.OpenRead()),
                Size = info.Length,
                CreationTime = info.CreationTime,
                LastAccessTime = info.LastAccessTime,
                LastWriteTime = info.LastWriteTime,
            };
        }

        public VirtualFileSystemInfo FileSystemInfo
        {
            get
            {
                // Built once; rootFolderPath and readOnly never change after construction, so the
                // cached value stays correct.
                if (fileSystemInfo == null)
                {
                    string name = rootFolderPath;
                    // Path.GetFileName returns an empty string for a path ending in a separator,
                    // so one trailing backslash is removed first. Example: "C:\work\" becomes
                    // "C:\work", then "work".
                    if (name.EndsWith(@"\"))
                    {
                        name = name.Substring(0, name.Length - 1);
                    }
                    name = Path.GetFileName(name);
                    // A root with no last segment gets the fallback name "Root".
                    if (string.IsNullOrEmpty(name))
                    {
                        name = "Root";
                    }
                    fileSystemInfo = new VirtualFileSystemInfo()
                    {
                        Identifier = null,
                        Name = name,
                        Type = VirtualFileSystemType.LocalFileFolder,
                        LogicalType = this.logicalType,
                        Size = 0,
                        FreeSpace = 0,
                        IsCompressed = false,
                        IsReadOnly = readOnly,
                        LocalPath = rootFolderPath,
                    };
                }
                return fileSystemInfo;
            }
        }

        public Task<FileSystemEntry> GetFolderOrFileAsync(string path)
        {
            return Task.Factory.StartNew(() =>
            {
                // Returns null for a path that is neither a file nor a folder, so callers must
                // check the result.
                var info = IOUtility.GetFolderOrFileInfo(GetFullPath(path));
                if (info is FileInfo)
                {
                    // The cast picks the CreateEntry overload that builds a file entry rather than
                    // a folder entry.
                    return CreateEntry((FileInfo)info);
                }
                if (info is DirectoryInfo)
                {
                    return CreateEntry((DirectoryInfo)info);
                }
                return null;
            });
        }

        /// <summary>
        /// Lists only the direct children of one folder, folders first and then files, without
        /// recursion.
        /// </summary>
        public Task<FileSystemEntry[]> GetFoldersAndFilesAsync(string path)
        {
            return Task.Factory.StartNew(() =>
            {
                string fullPath = GetFullPath(path);
                List<FileSystemEntry> result = new List<FileSystemEntry>();
                foreach (DirectoryInfo info in new DirectoryInfo(fullPath).GetDirectories())
                {
                    result.Add(CreateFolderInfo(info));
                }
                foreach (FileInfo info in new DirectoryInfo(fullPath).GetFiles())
                {
                    result.Add(CreateFileInfo(info));
                }
                return result.ToArray();
            });
        }

        /// <summary>
        /// Walks the whole tree below path, depth first, and yields entries lazily. The starting
        /// folder itself is not yielded. Only its contents are pushed as the first work items.
        /// </summary>
        private IEnumerable<FileSystemEntryInfo> GetAllFolderAndFiles(string path)
        {
            // 作業用のフォルダスタック。
            Stack<string> folderNameStack = new Stack<string>(Directory.EnumerateFileSystemEntries(path));
            // 現フォルダ。
            string folderPath = null;
            while (folderNameStack.Count > 0)
            {
                folderPath = folderNameStack.Pop();
                // Items pushed at the start may be files or folders; later pushes are folders
                // only, so the File.Exists branch serves the top-level files.
                if (Directory.Exists(folderPath))
                {
                    yield return new FileSystemEntryInfo()
                    {
                        Path = IOUtility.GetRelativePath(rootFolderPath, folderPath),
                        IsFile = false,
                    };
                    // Subfolders are pushed and taken last in, first out, while the folder's own
                    // files are yielded at once. So each folder's files come right after the
                    // folder.
                    foreach (var name in Directory.EnumerateDirectories(folderPath))
                    {
                        folderNameStack.Push(name);
                    }
                    foreach (var name in Directory.EnumerateFiles(folderPath))
                    {
                        yield return new FileSystemEntryInfo()
                        {
                            Path = IOUtility.GetRelativePath(rootFolderPath, name),
                            IsFile = true,
                        };
                    }
                }
                else if (File.Exists(folderPath))
                {
                    yield return new FileSystemEntryInfo()
                    {
                        Path = IOUtility.GetRelativePath(rootFolderPath, folderPath),
                        IsFile = true,
                    };
                }
            }
        }

        public Task<FileSystemEntryInfo[]> GetAllFoldersAndFilesAsync(string path)
        {
            return Task.Factory.StartNew(() =>
            {
                string fullPath = GetFullPath(path);
                // ToArray forces the lazy walk to run inside the task instead of on the caller's
                // thread when enumerated later.
                return GetAllFolderAndFiles(fullPath).ToArray();
            });
        }

        public Task<FileSystemEntry[]> SearchAsync(SearchQuery query)
        {
            return Task.Factory.StartNew(() =>
            {
                // Resolve gets this file system's description, and the resolved query replaces the
                // one passed in for the rest of the search.
                query = query.Resolve(this.FileSystemInfo);
                List<FileSystemEntry> result = new List<FileSystemEntry>();
                // Breadth first: folders are handled in the order found, level by level, starting
                // with query.Path itself.
                Queue<string> folders = new Queue<string>();
                folders.Enqueue(query.Path);
                while (folders.Count > 0)
                {
                    string currentFolder = folders.Dequeue();
                    // The start folder is also tested as a folder candidate, so it can appear in
                    // the results.
                    if (query.TargetKind == FileSystemEntryKind.FolderAndFile || query.TargetKind == FileSystemEntryKind.Folder)
                    {
                        if (IOUtility.MatchesPattern(query.Expression, currentFolder, query.SubfolderScope) && IOUtility.MatchesContentConditions(query.MaxSize, query.MinSize, query.LastAccessTime, query.LastWriteTime, query.CreationTime, currentFolder))
                        {
                            result.Add(CreateFolderInfo(new DirectoryInfo(currentFolder)));
                        }
                    }
                    // A folding folder can still be added as a result above, but its subfolders
                    // are not queued and its files are not examined.
                    if (query.IsFolderFoldingEnabled && IOUtility.IsFolderFolding(currentFolder, query.FolderFoldingException))
                    {
                        continue;
                    }
                    // Without IncludeSubfolder only the start folder's files are searched.
                    if (query.IncludeSubfolder)
                    {
                        foreach (string subFolder in Directory.EnumerateDirectories(currentFolder))
                        {
                            folders.Enqueue(subFolder);
                        }
                    }
                    foreach (string file in Directory.EnumerateFiles(currentFolder))
                    {
                        // The pattern and size or date conditions are tested before the target
                        // kind, so in folder-only searches each file is still matched and then
                        // dropped.
                        if (IOUtility.MatchesPattern(query.Expression, file, query.SubfolderScope) && IOUtility.MatchesContentConditions(query.MaxSize, query.MinSize, query.LastAccessTime, query.LastWriteTime, query.CreationTime, file) && (query.TargetKind == FileSystemEntryKind.FolderAndFile || query.TargetKind == FileSystemEntryKind.File))
                        {
                            result.Add(CreateFileInfo(new FileInfo(file)));
                        }
                    }
                }
                return result.ToArray();
            });
        }

        public Task ReadFileAsync(string path, Stream target, ITaskMonitor monitor)
        {
            return Task.Factory.StartNew(() =>
            {
                // The token is given to StartNew only, so cancellation can prevent the copy from
                // starting but does not stop it once running. The target stream is not disposed
                // here and stays owned by the caller.
                using (Stream source = File.OpenRead(GetFullPath(path)))
                {
                    source.CopyTo(target);
                }
            }, monitor.GetToken());
        }

        public Task<FileSystemEntry> WriteFileAsync(Stream source, string path, PathCollisionOption option, ITaskMonitor monitor)
        {
            // Runs before the task, so a read-only instance throws from this call instead of
            // returning a faulted task.
            CheckReadOnly();
            return Task.Factory.StartNew(
                () =>
                {
                    var destination = GetFullPath(path);
                    if (File.Exists(destination))
                    {
                        if (option == PathCollisionOption.FailIfExists)
                        {
                            throw new IOException(TextFormatter.Format("Failed to write file, because the same name '{0}' file exists.", path));
                        }
                        if (option == PathCollisionOption.GenerateUniqueName)
                        {
                            // The file is written under a new name, and the returned entry gives
                            // that name.
                            destination = IOUtility.GetUniqueFilePath(destination);
                        }
                    }
                    // File.Create truncates an existing file, so any option other than the two
                    // handled above overwrites the existing file.
                    using (Stream target = File.Create(destination))
                    {
                        source.CopyTo(target);
                    }
                    return CreateFileInfo(new FileInfo(destination));
                }, monitor.GetToken());
        }

        public Task<FileSystemEntry> CreateFolderAsync(string path, PathCollisionOption option)
        {
            CheckReadOnly();
            if (path == null)
            {
                throw new ArgumentNullException("path");
            }
            return Task.Factory.StartNew(() =>
            {
                var fullPath = GetFullPath(path);
                // An existing folder is returned as is, whatever the collision option.
                if (Directory.Exists(fullPath))
                {
                    return CreateFolderInfo(new DirectoryInfo(fullPath));
                }
                if (File.Exists(fullPath))
                {
                    // The collision checks here apply only when a file already has the folder's
                    // name.
                    if (option == PathCollisionOption.FailIfExists)
                    {
                        throw new IOException(TextFormatter.Format("Failed to create folder, because the same name '{0}' file exists.", fullPath));
                    }
                    if (option == PathCollisionOption.GenerateUniqueName)
                    {
                        fullPath = IOUtility.GetUniqueFilePath(fullPath);
                    }
                }
                Directory.CreateDirectory(fullPath);
                return CreateFolderInfo(new DirectoryInfo(fullPath));
            });
        }

        public Task<FileSystemEntry> RenameFolderOrFileAsync(string path, string newFileName, PathCollisionOption option)
        {
            CheckReadOnly();
            if (newFileName == null)
            {
                throw new ArgumentNullException("newFileName");
            }
            // Rejecting invalid file-name characters also rejects path separators, so the new name
            // cannot move the entry into another folder.
            if (newFileName.IndexOfAny(Path.GetInvalidFileNameChars()) != -1)
            {
                throw new ArgumentException("The specified new name contains illegal chars. Cannot create the folder or file.");
            }
            return Task.Factory.StartNew(() =>
            {
                // The new name replaces only the last segment. Example: "docs\a.txt" with "b.txt"
                // gives "docs\b.txt". A path with no folder part yields just the new name.
                var newPath = Path.Combine(Path.GetDirectoryName(path), newFileName);
                var fullPath1 = GetFullPath(path);
                var fullPath2 = GetFullPath(newPath);
                if (Directory.Exists(fullPath1))
                {
                    // A folder cannot be renamed onto a file, whatever the collision option.
                    if (File.Exists(fullPath2))
                    {
                        throw new IOException(TextFormatter.Format("Failed to rename folder or file, because the same name '{0}' file exists.", newPath));
                    }
                    if (Directory.Exists(fullPath2))
                    {
                        if (option == PathCollisionOption.FailIfExists)
                        {
                            throw new IOException(TextFormatter.Format("Failed to rename folder or file, because the same name '{0}' folder exists.", newPath));
                        }
                        if (option == PathCollisionOption.GenerateUniqueName)
                        {
                            fullPath2 = IOUtility.GetUniqueFilePath(fullPath2);
                        }
                        if (option == PathCollisionOption.ReplaceExisting)
                        {
                            // With ReplaceExisting the existing folder and all its contents are
                            // deleted before the move.
                            Directory.Delete(fullPath2, true);
                        }
                    }
                    Directory.Move(fullPath1, fullPath2);
                    return CreateFolderInfo(new DirectoryInfo(fullPath2));
                }
                if (File.Exists(fullPath1))
                {
                    // A file cannot be renamed onto a folder, whatever the collision option.
                    if (Directory.Exists(fullPath2))
                    {
                        throw new IOException(TextFormatter.Format("Failed to rename folder or file, because the same name '{0}' folder exists.", newPath));
                    }
                    if (File.Exists(fullPath2))
                    {
                        if (option == PathCollisionOption.FailIfExists)
                        {
                            throw new IOException(TextFormatter.Format("Failed to rename folder or file, because the same name '{0}' file exists.", newPath));
                        }
                        if (option == PathCollisionOption.GenerateUniqueName)
                        {
                            fullPath2 = IOUtility.GetUniqueFilePath(fullPath2);
                        }
                        if (option == PathCollisionOption.ReplaceExisting)
                        {
                            // The existing file is deleted first because File.Move will not
                            // overwrite a destination.
                            File.Delete(fullPath2);
                        }
                    }
                    File.Move(fullPath1, fullPath2);
                    return CreateFileInfo(new FileInfo(fullPath2));
                }
                // Reached when the source is neither a folder nor a file; the exception faults the
                // returned task.
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Failed to rename, because the specified name '{0}' folder or file does not exist.", path));
            });
        }

        public Task DeleteFoldersAndFilesAsync(string[] paths)
        {
            CheckReadOnly();
            return Task.Factory.StartNew(() =>
            {
                // Paths are handled in order. A path that does not exist is skipped silently, but
                // an exception ends the loop and leaves earlier deletions in place.
                foreach (var path in paths)
                {
                    var fullPath = GetFullPath(path);
                    if (Directory.Exists(fullPath))
                    {
                        // Folders are deleted recursively with all their contents.
                        Directory.Delete(fullPath, true);
                    }
                    else if (File.Exists(fullPath))
                    {
                        File.Delete(fullPath);
                    }
                }
            });
        }

        /// <summary>
        /// Overloads let GetFolderOrFileAsync pick the entry builder from the static type of the
        /// cast info object.
        /// </summary>
        private FileSystemEntry CreateEntry(DirectoryInfo info)
        {
            return CreateFolderInfo(info);
        }

        private FileSystemEntry CreateEntry(FileInfo info)
        {
            return CreateFileInfo(info);
        }
    }
}
