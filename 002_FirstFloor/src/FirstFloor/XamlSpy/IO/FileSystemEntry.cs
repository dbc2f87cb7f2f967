using System;

namespace FirstFloor.XamlSpy.IO
{
    /// <summary>
    /// A file or folder of a storage; Path is relative to the storage, which the StorageId names.
    /// </summary>
    public class FileSystemEntry
    {
        public string StorageId { get; set; }
        public string Name { get; set; }
        public string Path { get; set; }
        public string FullPath { get; set; }
        public DateTime Created { get; set; }
        public DateTime Accessed { get; set; }
        public DateTime Modified { get; set; }
        public long Size { get; set; }

        /// <summary>
        /// Entries are read anew on every listing, so two entries are equal when they name the same
        /// path of the same storage.
        /// </summary>
        public override bool Equals(object obj)
        {
            var entry = obj as FileSystemEntry;
            return entry != null && entry.GetType() == this.GetType() && entry.StorageId == this.StorageId && entry.Path == this.Path;
        }

        public override int GetHashCode()
        {
            return (this.StorageId ?? string.Empty).GetHashCode() ^ (this.Path ?? string.Empty).GetHashCode();
        }
    }
}
