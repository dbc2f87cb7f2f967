using System;
using System.Collections.Generic;

namespace FirstFloor.XamlSpy.IO
{
  using IO = System.IO;
    /// <summary>
    /// A storage that is a folder of the file system (FullPath); its entries are the files and
    /// folders below it.
    /// </summary>
    public class FileStorage : FileSystemEntry
    {
        public long FreeSpace { get; set; }
        public long Quota { get; set; }

        public virtual void Refresh()
        {
            var info = new IO.DirectoryInfo(this.FullPath);
            this.Created = info.CreationTime;
            this.Accessed = info.LastAccessTime;
            this.Modified = info.LastWriteTime;
        }

        /// <summary>
        /// Lists the folders, then the files, of the folder at the given path.
        /// </summary>
        public virtual IEnumerable<FileSystemEntry> GetEntries(string path)
        {
            var folder = IO.Path.Combine(this.FullPath, path ?? string.Empty);
            foreach (var directory in IO.Directory.GetDirectories(folder))
                yield return this.CreateEntry(new IO.DirectoryInfo(directory));
            foreach (var file in IO.Directory.GetFiles(folder))
                yield return this.CreateEntry(new IO.FileInfo(file));
        }

        /// <summary>
        /// Returns the file or folder at the given path, or null if there is none.
        /// </summary>
        public virtual FileSystemEntry GetEntry(string path)
        {
            var fullPath = IO.Path.Combine(this.FullPath, path);
            if (IO.File.Exists(fullPath))
                return this.CreateEntry(new IO.FileInfo(fullPath));
            if (IO.Directory.Exists(fullPath))
                return this.CreateEntry(new IO.DirectoryInfo(fullPath));
            return null;
        }

        public virtual IO.Stream OpenRead(string path)
        {
            return IO.File.Open(IO.Path.Combine(this.FullPath, path), IO.FileMode.Open, IO.FileAccess.Read, IO.FileShare.ReadWrite);
        }

        private FileSystemEntry CreateEntry(IO.FileSystemInfo info)
        {
            var file = info as IO.FileInfo;
            return new FileSystemEntry
            {
                StorageId = this.StorageId,
                Name = info.Name,
                Path = info.FullName.Substring(IO.Path.GetFullPath(this.FullPath).Length).TrimStart(IO.Path.DirectorySeparatorChar, IO.Path.AltDirectorySeparatorChar),
                FullPath = info.FullName,
                Created = info.CreationTime,
                Accessed = info.LastAccessTime,
                Modified = info.LastWriteTime,
                Size = file != null ? file.Length : 0
            };
        }
    }
}
