/*
 * Exposes per-user isolated storage as a browsable file system. Each public call opens the
 * application or site store chosen by StorageId, reads from it and disposes it again. Listings and
 * single lookups both go through GetFileSystemEntry, which turns a store-relative path into an
 * entry with names and timestamps, plus a size for files.
 */
using System;
using System.Collections.Generic;

namespace FirstFloor.XamlSpy.IO
{
  using IO = System.IO;
  using IS = System.IO.IsolatedStorage;
  public class IsolatedFileStorage : FileStorage
  {
    internal const string IdApp = "app";
    internal const string IdSite = "site";

    internal IsolatedFileStorage()
    {
    }

    /// <summary>
    /// Maps StorageId to a store; any value other than IdApp or IdSite throws
    /// NotSupportedException, so every public member fails the same way for an unknown id.
    /// </summary>
    private IS.IsolatedStorageFile GetStorage()
    {
      if (StorageId == IdApp)
      {
        return IS.IsolatedStorageFile.GetUserStoreForApplication();
      }
      else if (StorageId == IdSite)
      {
        return IS.IsolatedStorageFile.GetUserStoreForSite();
      }
      else
      {
        throw new NotSupportedException();
      }
    }

    public override void Refresh()
    {
      using (IS.IsolatedStorageFile storage = GetStorage())
      {
        FreeSpace = storage.AvailableFreeSpace;
        Quota = storage.Quota;
        // Total size is derived as free plus used space, e.g. 800 bytes free and 200 used gives a
        // Size of 1000.
        Size = storage.AvailableFreeSpace + storage.UsedSize;
      }
    }

    /// <summary>
    /// As an iterator, the store is opened only when enumeration starts and is disposed when it
    /// ends or the enumerator is disposed; directories are yielded before files.
    /// </summary>
    public override IEnumerable<FileSystemEntry> GetEntries(string path)
    {
      using (IS.IsolatedStorageFile storage = GetStorage())
      {
        string filter = "*";
        if (path != null)
        {
          // A null path lists the store root with "*"; otherwise only that folder's children
          // match, e.g. "logs" becomes "logs\*".
          filter = path + "\\*";
        }

        foreach (string dir in storage.GetDirectoryNames(filter))
        {
          yield return GetFileSystemEntry(storage, GetPath(path, dir), false);
        }

        foreach (string file in storage.GetFileNames(filter))
        {
          yield return GetFileSystemEntry(storage, GetPath(path, file), true);
        }
      }
    }

    public override FileSystemEntry GetEntry(string path)
    {
      using (IS.IsolatedStorageFile storage = GetStorage())
      {
        return GetFileSystemEntry(storage, path, storage.FileExists(path));
      }
    }

    public override IO.Stream OpenRead(string path)
    {
      using (IS.IsolatedStorageFile storage = GetStorage())
      {
        return storage.OpenFile(path, IO.FileMode.Open, IO.FileAccess.Read, IO.FileShare.ReadWrite);
      }
    }

    /// <summary>
    /// Builds the store-relative child path, e.g. parent "logs" and name "old" give "logs\old"; a
    /// null or empty parent leaves just the name.
    /// </summary>
    private string GetPath(string parentPath, string fileName)
    {
      if (String.IsNullOrEmpty(parentPath))
      {
        return fileName;
      }
      else
      {
        return parentPath + "\\" + fileName;
      }
    }

    private FileSystemEntry GetFileSystemEntry(IS.IsolatedStorageFile storage, string path, bool isFile)
    {
      FileSystemEntry fse = new FileSystemEntry()
      {
        StorageId = StorageId,
        Name = IO.Path.GetFileName(path),
        Path = path,
        FullPath = null,
        Created = storage.GetCreationTime(path).DateTime,
        Accessed = storage.GetLastAccessTime(path).DateTime,
        Modified = storage.GetLastWriteTime(path).DateTime
      };

      // Directories keep the default Size.
      if (isFile)
      {
        // The isolated storage file system does not support getting the file size without actually
        // opening the file, which works fine for small files
        using (IS.IsolatedStorageFileStream stream = storage.OpenFile(path, IO.FileMode.Open, IO.FileAccess.Read, IO.FileShare.ReadWrite))
        {
          fse.Size = stream.Length;
        }
      }

      return fse;
    }
  }
}
