using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Windows.Storage;
using FirstFloor.XamlSpy;

namespace FirstFloor.XamlSpy.IO
{
    public static class IOUtility
    {
        /// <summary>
        /// Name of the spy.grid file.
        /// </summary>
        public const string SpyGridFileName = "spy.grid";
        public const string WPAppSettingsFileName = "__ApplicationSettings";

        /// <summary>
        /// Returns the relative path from one path to another.
        /// </summary>
        /// <param name="basePath">The absolute, fully qualified base path.</param>
        /// <param name="fullPath">The absolute, fully qualified path.</param>
        /// <returns>The path of <paramref name="fullPath"/> relative to the <paramref name="basePath"/>.</returns>
        /// <exception cref="ArgumentException">If the paths have different base paths or one path is relative.</exception>
        /// <exception cref="ArgumentNullException"><paramref name="basePath"/> or <paramref name="fullPath"/> is a null reference.</exception>
        public static string GetRelativePath(string basePath, string fullPath)
        {
            // The paths are compared segment by segment with case-sensitive ordinal equality, and
            // "\" and "/" count as the same separator.
            if (IsBasePathOf(basePath, fullPath))
            {
                // When the strings are identical, the result is empty. Without this, Substring
                // would run one character past the end and throw.
                if (basePath == fullPath)
                {
                    return "";
                }
                // The result is cut out of fullPath after as many segments as basePath has. For
                // example, base "C:\a" and full "C:\a\b.txt" give offset 4, plus 1 for the
                // separator, so the result is "b.txt".
                int length = basePath.Length;
                // An empty base has no segments, so IsBasePathOf accepts every path. The full path
                // comes back unchanged.
                if (length == 0)
                {
                    return fullPath;
                }
                length = SkipSegments(fullPath, basePath.Split(new[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries).Length);
                // Separators after the last base segment are skipped, however many there are.
                while (length < fullPath.Length && (fullPath[length] == '\\' || fullPath[length] == '/'))
                {
                    length++;
                }
                return fullPath.Substring(length);
            }
            throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Path '{0}' is not a base path for '{1}'", basePath, fullPath));
        }

        private static int SkipSegments(string path, int count)
        {
            int index = 0;
            for (int i = 0; i < count; i++)
            {
                while (index < path.Length && (path[index] == '\\' || path[index] == '/'))
                    index++;
                while (index < path.Length && path[index] != '\\' && path[index] != '/')
                    index++;
            }
            return index;
        }

        /// <summary>
        /// Indicates whether given base path is base path of the full path.
        /// </summary>
        /// <param name="basePath">The base path to check.</param>
        /// <param name="fullPath">The full path to check.</param>
        /// <returns>true if the base path is base path of the full path; false otherwise.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="basePath"/> or <paramref name="fullPath"/> is a null reference.</exception>
        public static bool IsBasePathOf(string basePath, string fullPath)
        {
            if (basePath == null) throw new ArgumentNullException("basePath");
            if (fullPath == null) throw new ArgumentNullException("fullPath");

            // Empty entries are dropped, so doubled, leading and trailing separators are ignored.
            // "C:\a\" and "C:/a" split into the same segments.
            string[] baseParts = basePath.Split(new[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries);
            string[] fullParts = fullPath.Split(new[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries);

            // A base with more segments than the full path can never be a prefix of it.
            if (baseParts.Length > fullParts.Length)
            {
                return false;
            }

            for (int i = 0; i < baseParts.Length; i++)
            {
                if (baseParts[i] != fullParts[i])
                {
                    return false;
                }
            }

            // Equal paths also return true, so every path counts as a base path of itself.
            return true;
        }

        /// <summary>
        /// Indicates whether given path is parent of the path.
        /// </summary>
        /// <param name="parent">The parent in question.</param>
        /// <param name="path">The path to check.</param>
        /// <returns>true if the path is parent of the path; false otherwise.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="parent"/> or <paramref name="path"/> is a null reference.</exception>
        public static bool IsParentOf(string parent, string path)
        {
            if (parent == null) throw new ArgumentNullException("basePath");
            if (path == null) throw new ArgumentNullException("fullPath");

            string[] baseParts = parent.Split(new[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries);
            string[] fullParts = path.Split(new[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries);

            // A parent must have exactly one segment fewer than the path. For example, "a/b" is
            // the parent of "a\b\c" but not of "a\b\c\d" or of "a\b".
            if (baseParts.Length != (fullParts.Length - 1))
            {
                return false;
            }

            for (int i = 0; i < baseParts.Length; i++)
            {
                if (baseParts[i] != fullParts[i])
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Determines type of file by inspecting the first four bytes
        /// of the file stream. It can detect whether the given files
        /// are assemblies or virtual file systems (zip).
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="openStream">The delegate that opens the file stream.</param>
        public static FileType GetFileType(string fileName, Func<Stream> openStream)
        {
            if (fileName == null)
                throw new ArgumentNullException("fileName");
            if (openStream == null)
                throw new ArgumentNullException("openStream");

            FileType type = FileType.Unknown;

            var ext = Path.GetExtension(fileName);
            // A file with the .sdf extension is classified by name alone, and its stream is never
            // opened.
            if (ext.ToUpperInvariant() == ".SDF")
            {
                type = FileType.CompactDatabaseFile;
            }
            else
            {
                byte[] code = new byte[4];
                using (Stream s = openStream())
                {
                    if (s == null)
                        throw new InvalidOperationException("Could not open stream to determine file type");

                    // A file shorter than four bytes stays Unknown.
                    if (s.Read(code, 0, code.Length) == code.Length)
                    {
                        // These four bytes are "PK\x03\x04", the local file header signature that
                        // starts a zip archive.
                        if (code[0] == 0x50 && code[1] == 0x4B && code[2] == 0x03 && code[3] == 0x04)
                        {
                            type = FileType.Zip;
                        }
                        else if (code[0] == 0x4D && code[1] == 0x5A)
                        {
                            code = new byte[128];
                            // A file too short for this second read stays Unknown even though it
                            // starts with "MZ".
                            if (s.Read(code, 0, code.Length) == code.Length)
                            {
                                // Index 124 of this buffer is file offset 128. The first pattern
                                // is the "PE\0\0" signature at that offset.
                                if (code[124] == 0x50 && code[125] == 0x45 && code[126] == 0x00 && code[127] == 0x00 ||
                                    code[124] == 0x06 && code[125] == 0x00 && code[126] == 0x02 && code[127] == 0x00)
                                {
                                    type = FileType.Assembly;
                                }
                            }
                        }
                    }
                }
            }

            return type;
        }

        /// <summary>
        /// Creates an entry that represents the folder.
        /// </summary>
        /// <param name="folder">The folder in question.</param>
        public static async Task<FileSystemEntry> CreateEntryAsync(StorageFolder folder)
        {
            if (folder == null)
                throw new ArgumentNullException("folder");

            var props = await folder.GetBasicPropertiesAsync();

            FileSystemEntry entry = new FileSystemEntry();
            entry.Path = folder.Path;
            entry.IsFile = false;
            // A size of -1 marks the entry as a folder, because folders report no byte size here.
            entry.Size = -1;
            entry.CreationTime = folder.DateCreated.DateTime;
            entry.LastWriteTime = props.DateModified.DateTime;

            return entry;
        }

        /// <summary>
        /// Creates the file system entry for the given file. This methods extracts all
        /// information that is related to the file system, such as the file size, creation
        /// time and last write time.
        /// </summary>
        /// <param name="file">The file to inspect.</param>
        /// <returns>The file system entry.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="file"/> is a null reference.</exception>
        public static async Task<FileSystemEntry> CreateEntryAsync(StorageFile file)
        {
            if (file == null)
                throw new ArgumentNullException("file");

            var type = FileType.Unknown;

            // Every file is opened and its header read just to fill FileType. Listing a large
            // folder therefore reads from every file in it.
            using (Stream s = await file.OpenStreamForReadAsync())
            {
                byte[] code = new byte[4];
                if (s.Read(code, 0, code.Length) == code.Length)
                {
                    if (code[0] == 0x50 && code[1] == 0x4B && code[2] == 0x03 && code[3] == 0x04)
                    {
                        type = FileType.Zip;
                    }
                    else if (code[0] == 0x4D && code[1] == 0x5A)
                    {
                        code = new byte[128];
                        if (s.Read(code, 0, code.Length) == code.Length)
                        {
                            // Only the "PE\0\0" pattern is accepted here, which is narrower than
                            // the check in GetFileType.
                            if (code[124] == 0x50 && code[125] == 0x45 && code[126] == 0x00 && code[127] == 0x00)
                            {
                                type = FileType.Assembly;
                            }
                        }
                    }
                }
            }

            var props = await file.GetBasicPropertiesAsync();

            FileSystemEntry entry = new FileSystemEntry();
            entry.Path = file.Path;
            entry.IsFile = true;
            entry.Size = (long)props.Size;
            entry.ContentType = type == FileType.Zip ? ContentTypes.Zip : type == FileType.Assembly ? ContentTypes.Assembly : ContentTypes.Unknown;
            entry.CreationTime = file.DateCreated.DateTime;
            entry.LastWriteTime = props.DateModified.DateTime;

            return entry;
        }

        /// <summary>
        /// Returns all file system entries in the given directory.
        /// </summary>
        /// <param name="folder">The parent folder in question.</param>
        public static async Task<FileSystemEntry[]> GetEntriesAsync(StorageFolder folder)
        {
            if (folder == null)
                throw new ArgumentNullException("folder");

            var arrList = new System.Collections.Generic.List<FileSystemEntry>();

            // Folders are listed before files. Each entry awaits its own property query, one item
            // at a time.
            foreach (var f in await folder.GetFoldersAsync())
            {
                arrList.Add(await CreateEntryAsync(f));
            }

            foreach (var f in await folder.GetFilesAsync())
            {
                arrList.Add(await CreateEntryAsync(f));
            }

            return arrList.ToArray();
        }

        /// <summary>
        /// Gets the storage folder or file with the given name directly inside a parent folder.
        /// </summary>
        /// <param name="parent">The parent folder.</param>
        /// <param name="name">The name of the folder or file.</param>
        public static async Task<IStorageItem> GetFolderOrFileAsync(StorageFolder parent, string name)
        {
            // Names are compared case-sensitively. A folder wins over a file with the same name,
            // and null means neither exists.
            var folder = (await parent.GetFoldersAsync()).FirstOrDefault(f => f.Name == name);
            if (folder != null)
            {
                return folder;
            }

            var file = (await parent.GetFilesAsync()).FirstOrDefault(f => f.Name == name);
            if (file != null)
            {
                return file;
            }

            return null;
        }

        /// <summary>
        /// Returns all file system entries in the given folder. The returned array is not hierarchical, meaning
        /// that all entries in subfolders are included too. The list is also sorted, meaning that files in the
        /// parent folder are listed first. 
        /// </summary>
        /// <param name="folder">The folder in question.</param>
        public static async Task<FileSystemEntryInfo[]> GetAllEntriesAsync(StorageFolder folder)
        {
            if (folder == null)
                throw new ArgumentNullException("folder");

            // The walk is breadth-first. Each folder's entry is followed directly by its own
            // files, and its subfolders come later in queue order.
            var arrList = new System.Collections.Generic.List<FileSystemEntryInfo>();
            var queue = new System.Collections.Generic.Queue<StorageFolder>();
            queue.Enqueue(folder);

            while (true)
            {
                // The queue always holds at least the starting folder here, because emptiness is
                // only checked after a folder has been handled.
                var dir = queue.Dequeue();
                // The starting folder itself is the first entry in the result.
                arrList.Add(new FileSystemEntryInfo { Path = dir.Path, IsFile = false });

                foreach (var d in await dir.GetFoldersAsync())
                    queue.Enqueue(d);

                foreach (var d in await dir.GetFilesAsync())
                    arrList.Add(new FileSystemEntryInfo { Path = d.Path, IsFile = true });

                if (queue.Count <= 0)
                    break;
            }

            return arrList.ToArray();
        }
    }
}
