using FirstFloor.XamlSpy.IO;

namespace FirstFloor.XamlSpy.Extensions
{
    // the storage tree's entry, not the P2P transfer class FirstFloor.XamlSpy.FileSystemEntry
    using FileSystemEntry = FirstFloor.XamlSpy.IO.FileSystemEntry;

    internal static class FileSystemEntryExtensions
    {
        /// <summary>
        /// Returns whether the entry is a storage itself rather than an entry of one.
        /// </summary>
        public static bool IsStorage(this FileSystemEntry entry)
        {
            return entry is FileStorage;
        }

        /// <summary>
        /// Returns whether the entry is a file (a leaf of the storage tree).
        /// </summary>
        public static bool IsFile(this FileSystemEntry entry)
        {
            return !entry.IsStorage() && System.IO.File.Exists(entry.FullPath);
        }
    }
}
