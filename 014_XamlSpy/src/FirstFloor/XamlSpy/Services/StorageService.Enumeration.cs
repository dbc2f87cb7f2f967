/*
 * Walks an isolated storage store for the storage service. EnumerateEntries runs a breadth-first
 * walk over a queue of directory paths, listing one directory at a time through EnumerateFolders
 * and EnumerateFiles and turning each name into an entry through the caller's factory. All results
 * are lazy, so the store is queried only as the caller iterates.
 */
namespace FirstFloor.XamlSpy.Services {
    using System;
    using System.Collections.Generic;
    using System.Text;
    using System.IO;
    using System.IO.IsolatedStorage;
    using System.Globalization;
    using System.Windows;
    
    public partial class StorageService : RpcService {
        
        private IEnumerable<string> EnumerateFiles(IsolatedStorageFile store, string directory, string searchPattern) {
            if (!string.IsNullOrEmpty(directory)) {
                // A non-empty directory is folded into the pattern through a resource format
                // string, so the store lists that directory rather than the root; a null or empty
                // directory keeps the pattern as given.
                searchPattern = string.Format(CultureInfo.InvariantCulture, ResourceStringDecoder.GetString(-1878152364), directory, searchPattern);
            }
            string[] files = store.GetFileNames(searchPattern);
            int i = 0;
            while ((i < files.Length)) {
                string value = files[i];
                string file = value;
                // The store returns bare names, so the directory is joined back on; an empty
                // directory still reaches Path.Combine, which then returns the bare name.
                if ((directory != null)) {
                    file = Path.Combine(directory, value);
                }
                yield return file;
                i = (i + 1);
            }
        }
        
        private IEnumerable<T0> EnumerateEntries<T0>(IsolatedStorageFile store, string path, string searchPattern, Func<string, bool, T0> createEntry) where T0 : FileSystemEntryInfo {
            Queue<string> result = new Queue<string>();
            result.Enqueue(path);
            string dir;
            // Each directory yields its matching folders before its matching files; the start path
            // itself is never yielded, and a null or empty path starts at the store root.
            do {
                dir = result.Dequeue();
                IEnumerable<string> directoryNames = this.EnumerateFolders(store, dir, searchPattern);
                foreach (string subsubdir in directoryNames) {
                    T0 vd = createEntry(subsubdir, false);
                    yield return vd;
                }
                IEnumerable<string> files = this.EnumerateFiles(store, dir, searchPattern);
                foreach (string file in files) {
                    T0 t = createEntry(file, true);
                    yield return t;
                }
                // Descent uses "*", so subfolders are visited even when their names miss
                // searchPattern; the pattern filters only what is yielded.
                IEnumerable<string> subdirs = this.EnumerateFolders(store, dir, "*");
                foreach (string subdir in subdirs) {
                    result.Enqueue(subdir);
                }
            }
            while ((result.Count > 0));
        }
        
        private IEnumerable<VirtualFileSystemInfo> EnumerateFileSystems() {
            // A candidate is yielded only when CreateVirtualFileSystem returns one, so 3 always
            // precedes 2 and either may be absent.
            VirtualFileSystemInfo dirInfo = this.CreateVirtualFileSystem(3);
            if ((dirInfo != null)) {
                yield return dirInfo;
            }
            dirInfo = this.CreateVirtualFileSystem(2);
            if ((dirInfo != null)) {
                yield return dirInfo;
            }
        }
        
        private IEnumerable<string> EnumerateFolders(IsolatedStorageFile store, string directory, string searchPattern) {
            if (!string.IsNullOrEmpty(directory)) {
                searchPattern = string.Format(CultureInfo.InvariantCulture, ResourceStringDecoder.GetString(-1878152364), directory, searchPattern);
            }
            string[] dirs = store.GetDirectoryNames(searchPattern);
            int i = 0;
            while ((i < dirs.Length)) {
                string value = dirs[i];
                string dir = value;
                if ((directory != null)) {
                    dir = Path.Combine(directory, value);
                }
                yield return dir;
                i = (i + 1);
            }
        }
    }
}
