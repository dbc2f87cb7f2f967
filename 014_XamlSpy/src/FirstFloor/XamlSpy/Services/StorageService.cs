using FirstFloor.XamlSpy;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Threading;

namespace FirstFloor.XamlSpy.Services
{
  /// <summary>
  /// Gives access to the content of the sandbox storage.
  /// </summary>
  public partial class StorageService
    : RpcService
  {
    /// <summary>
    /// User isolated storage store for domain.
    /// </summary>
    public const int UserStoreForDomain = 2;

    /// <summary>
    /// Machine isolated storage store for domain.
    /// </summary>
    public const int MachineStoreForDomain = 3;

    /// <summary>
    /// Handlers notified about the folder's or file's creation.
    /// </summary>
    private EventHandler<PathChangedEventArgs> m_folderOrFileCreated;

    /// <summary>
    /// Handlers notified about the folder's or file's change.
    /// </summary>
    private EventHandler<PathChangedEventArgs> m_folderOrFileChanged;

    /// <summary>
    /// Handlers notified about the folder's or file's deletion.
    /// </summary>
    private EventHandler<PathChangedEventArgs> m_folderOrFileDeleted;

    /// <summary>
    /// Initializes a new instance of the <see cref="StorageService"/> class.
    /// </summary>
    public StorageService()
      : base(ServiceNames.StorageService)
    {
    }

    /// <summary>
    /// Characters rejected in a new name passed to RenameFolderOrFile, so the name cannot add path
    /// separators or other invalid characters before it is combined with the old folder.
    /// </summary>
    private static readonly char[] m_FileCharsBlacklist = new char[] { '"', '<', '>', '|', ':', '*', '?', '\\', '/' };

    /// <summary>
    /// Adds a handler notified about the folder's or file's creation.
    /// </summary>
    /// <param name="handler">The handler.</param>
    internal void AddCreated(EventHandler<PathChangedEventArgs> handler)
    {
      // Handler lists are swapped with a lock-free compare-and-exchange, so registration from
      // several threads never loses a concurrently added or removed handler.
      AddHandler(ref this.m_folderOrFileCreated, handler);
    }

    /// <summary>
    /// Removes a handler notified about the folder's or file's creation.
    /// </summary>
    /// <param name="handler">The handler.</param>
    internal void RemoveCreated(EventHandler<PathChangedEventArgs> handler)
    {
      RemoveHandler(ref this.m_folderOrFileCreated, handler);
    }

    /// <summary>
    /// Adds a handler notified about the folder's or file's change.
    /// </summary>
    /// <param name="handler">The handler.</param>
    internal void AddChanged(EventHandler<PathChangedEventArgs> handler)
    {
      AddHandler(ref this.m_folderOrFileChanged, handler);
    }

    /// <summary>
    /// Removes a handler notified about the folder's or file's change.
    /// </summary>
    /// <param name="handler">The handler.</param>
    internal void RemoveChanged(EventHandler<PathChangedEventArgs> handler)
    {
      RemoveHandler(ref this.m_folderOrFileChanged, handler);
    }

    /// <summary>
    /// Adds a handler notified about the folder's or file's deletion.
    /// </summary>
    /// <param name="handler">The handler.</param>
    internal void AddDeleted(EventHandler<PathChangedEventArgs> handler)
    {
      AddHandler(ref this.m_folderOrFileDeleted, handler);
    }

    /// <summary>
    /// Removes a handler notified about the folder's or file's deletion.
    /// </summary>
    /// <param name="handler">The handler.</param>
    internal void RemoveDeleted(EventHandler<PathChangedEventArgs> handler)
    {
      RemoveHandler(ref this.m_folderOrFileDeleted, handler);
    }

    /// <summary>
    /// Gets the storage file systems.
    /// </summary>
    /// <returns>Available storage file systems.</returns>
    public VirtualFileSystemInfo[] GetStorageFileSystems()
    {
      return EnumerateStorageFileSystems().ToArray();
    }

    /// <summary>
    /// Gets the folder or file with the specified path.
    /// </summary>
    /// <param name="storeType">The storage type.</param>
    /// <param name="path">The path to the folder or file.</param>
    /// <returns>The folder or the file,</returns>
    public FileSystemEntry GetFolderOrFile(int storeType, string path)
    {
      // Each call opens and disposes its own store, so no store handle outlives a request.
      using (IsolatedStorageFile fs = GetStorageRoot(storeType))
      {
        if (fs.DirectoryExists(path))
        {
          return GetFolderEntry(fs, path);
        }
        else if (fs.FileExists(path))
        {
          return GetFileEntry(fs, path);
        }
        else
        {
          // A path that is neither a folder nor a file is reported as not found and not as an
          // empty entry.
          throw new FileNotFoundException(path);
        }
      }
    }

    /// <summary>
    /// Gets folders and files with the specified path.
    /// </summary>
    /// <param name="storeType">The storage type.</param>
    /// <param name="path">The path to the folder.</param>
    /// <returns>The contained folders and files.</returns>
    public FileSystemEntry[] GetFoldersAndFiles(int storeType, string path)
    {
      using (IsolatedStorageFile fs = GetStorageRoot(storeType))
      {
        List<FileSystemEntry> entries = new List<FileSystemEntry>();
        // Folders are listed before files, so callers see all subfolders first.
        foreach (var folder in GetFolders(fs, path, ServiceConstants.SearchFilter))
        {
          entries.Add(GetFolderEntry(fs, folder));
        }

        foreach (var file in GetFiles(fs, path, ServiceConstants.SearchFilter))
        {
          entries.Add(GetFileEntry(fs, file));
        }

        return entries.ToArray();
      }
    }

    /// <summary>
    /// Gets all the folders and files the specified path.
    /// </summary>
    /// <param name="storeType">The storage type.</param>
    /// <param name="path">The path to the folder.</param>
    /// <returns>The contained folders and files.</returns>
    public FileSystemEntryInfo[] GetAllFoldersAndFiles(int storeType, string path)
    {
      using (IsolatedStorageFile fs = GetStorageRoot(storeType))
      {
        // Type is 1 for a folder and 2 for a file.
        return GetFoldersAndFilesRecursively(fs, path, ServiceConstants.SearchFilter, (p, isFile) => new FileSystemEntryInfo() { Path = p, Type = isFile ? 2 : 1 }).ToArray();
      }
    }

    /// <summary>
    /// Executes a file search.
    /// </summary>
    /// <param name="storeType">The root type.</param>
    /// <param name="query">The search query.</param>
    /// <returns>The search results.    </returns>
    public FileSystemEntry[] Search(int storeType, SearchQuery query)
    {
      using (IsolatedStorageFile fs = GetStorageRoot(storeType))
      {
        string filter = MimeMapping.GetSearchPattern(query.SearchTerm);
        // The walk is lazy, so Take stops it once MaxResults entries are built and deeper folders
        // are not visited or opened.
        return GetFoldersAndFilesRecursively(fs, string.Empty, filter, (p, isFile) => isFile ? GetFileEntry(fs, p) : GetFolderEntry(fs, p)).Take(query.MaxResults).ToArray();
      }
    }

    /// <summary>
    /// Reads the data from an isolated storage.
    /// </summary>
    /// <param name="storeType">The root type.</param>
    /// <param name="path">The file path.</param>
    /// <param name="pageIndex">The page index.</param>
    /// <param name="pageSize">Size of the page.</param>
    /// <returns>The read data and the total file size.</returns>
    /// <exception cref="ArgumentOutOfRangeException">The <paramref name="pageSize"/> or <paramref name="pageIndex"/> is invalid.</exception>
    /// <exception cref="ArgumentException">The file does not exist.</exception>
    public FilePage ReadFilePage(int storeType, string path, int pageIndex, int pageSize)
    {
      if (pageIndex < 0)
      {
        throw new ArgumentOutOfRangeException("pageIndex");
      }

      if (pageSize <= 0)
      {
        throw new ArgumentOutOfRangeException("pageSize");
      }

      using (IsolatedStorageFile fs = GetStorageRoot(storeType))
      {
        if (!fs.FileExists(path))
        {
          throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "The file '{0}' was not found.", path));
        }

        using (IsolatedStorageFileStream file = fs.OpenFile(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
        {
          // Pages are zero based; with pageIndex 3 and pageSize 4096 the read starts at byte
          // 12288.
          int fileOffset = pageIndex * pageSize;
          byte[] data = new byte[0];
          // A page past the end returns an empty array together with the real length, so callers
          // can detect the end without an exception.
          if (fileOffset < file.Length)
          {
            // The last page is shortened: a 10000 byte file with page size 4096 yields 1808 bytes
            // for page 2.
            data = new byte[Math.Min(pageSize, file.Length - fileOffset)];
            file.Seek(fileOffset, SeekOrigin.Begin);
            // Read is called until the buffer is full, since one call may return fewer bytes.
            int offset = 0;
            int read;
            while (offset < data.Length && (read = file.Read(data, offset, data.Length - offset)) > 0)
            {
              offset += read;
            }
          }

          return new FilePage() { Data = data, TotalFileSize = file.Length };
        }
      }
    }

    /// <summary>
    /// Writes a page of data to the specified file.
    /// </summary>
    /// <param name="storeType">The root type.</param>
    /// <param name="path">The file path.</param>
    /// <param name="page">The data to write.</param>
    /// <param name="option">The option determining the action to perform when the file already exists.</param>
    /// <returns>The path to the file. This path can be different from the <paramref name="path"/> if the file already exists.</returns>
    public string WriteFilePage(int storeType, string path, byte[] page, PathCollisionOption option)
    {
      using (IsolatedStorageFile fs = GetStorageRoot(storeType))
      {
        // A folder at the target path always fails, whatever the collision option.
        if (fs.DirectoryExists(path))
        {
          throw new IOException(string.Format(CultureInfo.InvariantCulture, "The folder '{0}' already exists", path));
        }

        bool fileExists = fs.FileExists(path);
        if (fileExists)
        {
          if (option == PathCollisionOption.FailIfExists)
          {
            throw new IOException(string.Format(CultureInfo.InvariantCulture, "The file '{0}' already exists", path));
          }
          else if (option == PathCollisionOption.GenerateUniqueName)
          {
            // After renaming, the path no longer exists, so the write below creates a new file.
            path = GetUniqueFileName(fs, path);
            fileExists = false;
          }
        }

        string folderPath = Path.GetDirectoryName(path);
        if (!string.IsNullOrEmpty(folderPath) && !fs.DirectoryExists(folderPath))
        {
          // Missing parent folders are created, so a write can target a path whose folders do not
          // exist yet.
          fs.CreateDirectory(folderPath);
        }

        // OpenIfExists appends to existing content; every other option truncates or creates the
        // file.
        FileMode mode = option == PathCollisionOption.OpenIfExists ?
          FileMode.Append : FileMode.Create;
        using (IsolatedStorageFileStream file = fs.OpenFile(path, mode, FileAccess.Write, FileShare.None))
        {
          file.Write(page, 0, page.Length);
        }

        // A file that did not exist before raises Created, whatever the mode; an append to or
        // overwrite of an existing file raises Changed.
        if (!fileExists)
        {
          OnFolderOrFileCreated(storeType, path);
        }
        else
        {
          OnFolderOrFileChanged(storeType, path);
        }

        return path;
      }
    }

    /// <summary>
    /// Creates a folder at the specified path.
    /// </summary>
    /// <param name="storeType">The root type.</param>
    /// <param name="path">The folder path.</param>
    /// <param name="option">The option determining the action to perform when the file already exists.</param>
    /// <returns>The created folder.</returns>
    public FileSystemEntry CreateFolder(int storeType, string path, PathCollisionOption option)
    {
      if (path == null)
      {
        throw new ArgumentNullException("path");
      }

      using (IsolatedStorageFile fs = GetStorageRoot(storeType))
      {
        if (fs.FileExists(path))
        {
          throw new IOException(string.Format(CultureInfo.InvariantCulture, "The file '{0}' already exists", path));
        }

        if (fs.DirectoryExists(path))
        {
          if (option == PathCollisionOption.FailIfExists)
          {
            throw new IOException(string.Format(CultureInfo.InvariantCulture, "The folder '{0}' already exists", path));
          }
          else if (option == PathCollisionOption.GenerateUniqueName)
          {
            // GetUniqueFileName accepts folders as well, so a folder can receive a numbered name.
            path = GetUniqueFileName(fs, path);
          }
        }

        // With OpenIfExists an existing folder is kept and returned unchanged.
        if (!fs.DirectoryExists(path))
        {
          fs.CreateDirectory(path);
        }

        // A size of -1 marks the entry as a folder.
        return CreateFolderEntry(fs, path, -1 , null);
      }
    }

    /// <summary>
    /// Renames the the folder of file.
    /// </summary>
    /// <param name="storeType">The root type.</param>
    /// <param name="path">The folder or file path.</param>
    /// <param name="newFileName">The file name.</param>
    /// <param name="option">The option determining the action to perform when the file already exists.</param>
    /// <returns>The updated file system entry.</returns>
    /// <exception cref="ArgumentNullException">The <paramref name="newFileName"/> is a null reference.</exception>
    /// <exception cref="ArgumentException">The folder or file does not exist.</exception>
    public FileSystemEntry RenameFolderOrFile(int storeType, string path, string newFileName, PathCollisionOption option)
    {
      using (IsolatedStorageFile fs = GetStorageRoot(storeType))
      {
        if (newFileName == null)
        {
          throw new ArgumentNullException("newFileName");
        }
        else if (newFileName.IndexOfAny(m_FileCharsBlacklist) != -1)
        {
          throw new ArgumentException("Invalid file name.");
        }

        // Only the last segment changes; the entry stays in its current folder.
        string newPath = Path.Combine(Path.GetDirectoryName(path), newFileName);
        if (fs.DirectoryExists(path))
        {
          // Moving a folder 
          if (fs.FileExists(newPath))
          {
            throw new IOException(string.Format(CultureInfo.InvariantCulture, "The file '{0}' already exists", newPath));
          }
          else if (fs.DirectoryExists(newPath))
          {
            if (option == PathCollisionOption.FailIfExists)
            {
              throw new IOException(string.Format(CultureInfo.InvariantCulture, "The folder '{0}' already exists", newPath));
            }
            else if (option == PathCollisionOption.GenerateUniqueName)
            {
              newPath = GetUniqueFileName(fs, newPath);
            }
            else if (option == PathCollisionOption.ReplaceExisting)
            {
              DeleteFolderRecursively(fs, newPath);
            }
          }

          // Folder renames raise no change notifications, unlike file renames.
          fs.MoveDirectory(path, newPath);

          return GetFolderEntry(fs, newPath);
        }
        else if (fs.FileExists(path))
        {
          // Moving a file 
          if (fs.DirectoryExists(newPath))
          {
            throw new IOException(string.Format(CultureInfo.InvariantCulture, "The folder '{0}' already exists", newPath));
          }
          else if (fs.FileExists(newPath))
          {
            if (option == PathCollisionOption.FailIfExists)
            {
              throw new IOException(string.Format(CultureInfo.InvariantCulture, "The file '{0}' already exists", newPath));
            }
            else if (option == PathCollisionOption.GenerateUniqueName)
            {
              newPath = GetUniqueFileName(fs, newPath);
            }
            else if (option == PathCollisionOption.ReplaceExisting)
            {
              fs.DeleteFile(newPath);
            }
          }

          // With OpenIfExists and an existing target, the move is attempted as is.
          fs.MoveFile(path, newPath);
          // A file rename is reported as a deletion of the old path followed by a creation of the
          // new one.
          OnFolderOrFileDeleted(storeType, path);
          OnFolderOrFileCreated(storeType, newPath);

          return GetFileEntry(fs, newPath);
        }
        else
        {
          throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "The folder or file '{0}' does not exists", path));
        }
      }
    }

    /// <summary>
    /// Deletes folders and files.
    /// </summary>
    /// <param name="storeType">The root type.</param>
    /// <param name="paths">The folder and file paths.</param>
    public void DeleteFoldersAndFiles(int storeType, string[] paths)
    {
      using (IsolatedStorageFile fs = GetStorageRoot(storeType))
      {
        foreach (var path in paths)
        {
          // Paths that no longer exist are skipped silently, so repeated or stale paths do not
          // fail the batch.
          if (fs.DirectoryExists(path))
          {
            // Folder deletion raises no deletion notifications, unlike single-file deletion.
            DeleteFolderRecursively(fs, path);
          }
          else if (fs.FileExists(path))
          {
            fs.DeleteFile(path);
            OnFolderOrFileDeleted(storeType, path);
          }
        }
      }
    }

    /// <summary>
    /// Gets the root of the isolated storage.
    /// </summary>
    /// <param name="storeType">The root type.</param>
    /// <returns>The isolated storage root.</returns>
    internal IsolatedStorageFile GetStorageRoot(int storeType)
    {
      // Checked first, so a disabled storage is reported the same way for every store type.
      if (!IsolatedStorageFile.IsEnabled)
      {
        throw new ArgumentException("Isolated storage not enabled.");
      }

      // Only the two domain stores defined above are accepted; any other number is rejected.
      if (storeType == MachineStoreForDomain)
      {
        return IsolatedStorageFile.GetMachineStoreForDomain();
      }
      else if (storeType == UserStoreForDomain)
      {
        return IsolatedStorageFile.GetUserStoreForDomain();
      }
      else
      {
        throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "The store type '{0}' was not recognized.", storeType));
      }
    }

    /// <summary>
    /// Creates a virtual file system for the specified root, if it exists.
    /// </summary>
    /// <param name="storeType">The root type.</param>
    /// <returns>The virtual file system; or a null reference if the <paramref name="storeType"/> does not exist.</returns>
    private VirtualFileSystemInfo CreateVirtualFileSystem(int storeType)
    {
      using (IsolatedStorageFile fs = GetStorageRoot(storeType))
      {
        // The default name is unreachable, because GetStorageRoot rejects any other store type
        // first.
        string fileSystemName = "User";
        if (storeType == UserStoreForDomain)
        {
          fileSystemName = "User Domain";
        }
        else if (storeType == MachineStoreForDomain)
        {
          fileSystemName = "Machine Domain";
        }

        return new VirtualFileSystemInfo()
        {
          Identifier = storeType,
          Name = fileSystemName,
          Type = VirtualFileSystemType.Unknown,
          LogicalType = LogicalFileSystemType.IsolatedStorageFile,
          IsCompressed = false,
          IsReadOnly = false,
          Size = fs.Quota,
          FreeSpace = fs.AvailableFreeSpace
        };
      }
    }

    /// <summary>
    /// Gets the storage file systems.
    /// </summary>
    /// <returns>The storage file systems.</returns>
    private IEnumerable<VirtualFileSystemInfo> EnumerateStorageFileSystems()
    {      
      // Both stores are always listed; if one cannot be opened, the exception stops the
      // enumeration.
      yield return CreateVirtualFileSystem(UserStoreForDomain);
      yield return CreateVirtualFileSystem(MachineStoreForDomain);
    }

    /// <summary>
    /// Appends " (n)" before the extension, starting at 2: "data\log.txt" becomes "data\log
    /// (2).txt", then "data\log (3).txt".
    /// </summary>
    private string GetUniqueFileName(IsolatedStorageFile fs, string path)
    {
      int uniqueId = 2;
      string current = path;
      // The original path is tested first and returned unchanged if it is free.
      while (fs.DirectoryExists(current) || fs.FileExists(current))
      {
        // The search gives up after number 1000 instead of looping forever.
        if (uniqueId > 1000)
        {
          throw new ArgumentException("Unable to generate unique folder or file name");
        }

        // The name is rebuilt from the original path each time, so numbers never stack up like
        // "log (2) (3)".
        current = string.Format(CultureInfo.InvariantCulture, "{0}\\{1} ({2}){3}", System.IO.Path.GetDirectoryName(path), System.IO.Path.GetFileNameWithoutExtension(path), uniqueId++, System.IO.Path.GetExtension(path));
      }

      return current;
    }

    private IEnumerable<string> GetFolders(IsolatedStorageFile fs, string path, string searchFilter)
    {
      // The store returns bare names, which are joined back onto the parent path so results are
      // full store-relative paths.
      foreach (string folder in fs.GetDirectoryNames(Path.Combine(path, searchFilter)))
      {
        yield return Path.Combine(path, folder);
      }
    }

    private IEnumerable<string> GetFiles(IsolatedStorageFile fs, string path, string searchFilter)
    {
      foreach (var file in fs.GetFileNames(Path.Combine(path, searchFilter)))
      {
        yield return Path.Combine(path, file);
      }
    }

    /// <summary>
    /// Depth-first and lazy: each folder comes before its own contents, and all subfolders come
    /// before the files at the same level.
    /// </summary>
    private IEnumerable<T> GetFoldersAndFilesRecursively<T>(IsolatedStorageFile fs, string path, string searchFilter, Func<string, bool, T> entryFactory )
      where T : FileSystemEntryInfo
    {
      // Every subfolder is descended into, not only the matching ones, so matches below
      // non-matching folders are still found.
      var matchingFolders = new HashSet<string>(GetFolders(fs, path, searchFilter));
      foreach (var folder in GetFolders(fs, path, ServiceConstants.SearchFilter))
      {
        if (matchingFolders.Contains(folder))
        {
          yield return entryFactory(folder, false);
        }
        foreach (var entry in GetFoldersAndFilesRecursively(fs, folder, searchFilter, entryFactory))
        {
          yield return entry;
        }
      }

      foreach (var file in GetFiles(fs, path, searchFilter))
      {
        yield return entryFactory(file, true);
      }
    }

    private FileSystemEntry GetFolderEntry(IsolatedStorageFile fs, string path)
    {
      return CreateFolderEntry(fs, path, -1, null);
    }

    private FileSystemEntry GetFileEntry(IsolatedStorageFile fs, string path)
    {
      long size = 0;
      string contentType = string.Empty;
      // The file is opened with read/write sharing so an entry can be built while the application
      // holds the file open for writing.
      using (Stream stream = fs.OpenFile(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
      {
        size = stream.Length;
        // The stream is only valid inside this using block, so the MIME lookup must finish before
        // it is disposed.
        contentType = MimeMapping.GetMimeType(path, () => stream);
      }

      return CreateFolderEntry(fs, path, size, contentType);
    }

    private FileSystemEntry CreateFolderEntry(IsolatedStorageFile fs, string path, long size, string contentType)
    {
      FileSystemEntry entry = new FileSystemEntry();
      entry.Path = path;
      // Size -1 is the only folder marker; a zero-length file still counts as a file.
      entry.IsFile = size != -1;
      entry.Size = size;
      entry.ContentType = contentType;
      // Timestamps are taken from the store and converted from DateTimeOffset.
      entry.CreationTime = fs.GetCreationTime(path).DateTime;
      entry.LastAccessTime = fs.GetLastAccessTime(path).DateTime;
      entry.LastWriteTime = fs.GetLastWriteTime(path).DateTime;

      return entry;
    }

    /// <summary>
    /// Contents are removed depth-first before the folder itself, because the folder must be empty
    /// before it can be deleted.
    /// </summary>
    private void DeleteFolderRecursively(IsolatedStorageFile fs, string path)
    {
      foreach (string folder in GetFolders(fs, path, ServiceConstants.SearchFilter))
      {
        DeleteFolderRecursively(fs, folder);
      }

      foreach (string file in GetFiles(fs, path, ServiceConstants.SearchFilter))
      {
        fs.DeleteFile(file);
      }

      fs.DeleteDirectory(path);
    }

    private void OnFolderOrFileCreated(int storeType, string path)
    {
      // The handler is read and then invoked without a local copy, so it can become null between
      // the check and the call if it is removed concurrently.
      if (this.m_folderOrFileCreated != null)
      {
        this.m_folderOrFileCreated(this, new PathChangedEventArgs(storeType, path));
      }
    }

    private void OnFolderOrFileChanged(int storeType, string path)
    {
      if (this.m_folderOrFileChanged != null)
      {
        this.m_folderOrFileChanged(this, new PathChangedEventArgs(storeType, path));
      }
    }

    private void OnFolderOrFileDeleted(int storeType, string path)
    {
      if (this.m_folderOrFileDeleted != null)
      {
        this.m_folderOrFileDeleted(this, new PathChangedEventArgs(storeType, path));
      }
    }

    private static void AddHandler(ref EventHandler<PathChangedEventArgs> handlers, EventHandler<PathChangedEventArgs> handler)
    {
      EventHandler<PathChangedEventArgs> current = handlers;
      EventHandler<PathChangedEventArgs> expected;
      do
      {
        expected = current;
        // A new combined delegate is built each attempt; delegates are immutable, so the old list
        // is never changed in place.
        EventHandler<PathChangedEventArgs> combined = (EventHandler<PathChangedEventArgs>)Delegate.Combine(expected, handler);
        // The loop retries while another thread changed the field since it was read.
        current = Interlocked.CompareExchange(ref handlers, combined, expected);
      }
      while (current != expected);
    }

    private static void RemoveHandler(ref EventHandler<PathChangedEventArgs> handlers, EventHandler<PathChangedEventArgs> handler)
    {
      EventHandler<PathChangedEventArgs> current = handlers;
      EventHandler<PathChangedEventArgs> expected;
      do
      {
        expected = current;
        // Removing a handler that is not registered leaves the list unchanged.
        EventHandler<PathChangedEventArgs> remaining = (EventHandler<PathChangedEventArgs>)Delegate.Remove(expected, handler);
        current = Interlocked.CompareExchange(ref handlers, remaining, expected);
      }
      while (current != expected);
    }
  }
}
