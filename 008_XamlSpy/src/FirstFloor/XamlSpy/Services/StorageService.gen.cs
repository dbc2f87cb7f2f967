/*
 * Produces storage listings lazily, so nothing runs until a caller enumerates. EnumerateEntries
 * walks a tree level by level and wraps each name through a caller-supplied factory.
 * GetVirtualRoots gathers up to two roots. The isolated storage helpers return matched names with
 * their directory put back in front.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.IsolatedStorage;
namespace FirstFloor.XamlSpy.Services
{
    public partial class  StorageService : RpcService
    {
        IEnumerable<T> EnumerateEntries<T>(Guid id, string path, string searchPattern, Func<string, bool, T> createEntry) where T : FileSystemEntryInfo
        {
            var queue = new Queue<string>();
            queue.Enqueue(path);
            // Each dequeued path is searched with searchPattern before its children are queued, so
            // shallower results come before deeper ones.
            while (queue.Count > 0)
            {
                var item = queue.Dequeue();
                foreach (var file in this.amp(id, item, searchPattern))
                {
                    yield return createEntry(file, false);
                                    }
                foreach (var directory in this.amq(id, item, searchPattern))
                {
                    yield return createEntry(directory, true);
                                    }
                // Children are queued from a "*" search, not from searchPattern, so how deep the
                // walk goes does not depend on the pattern.
                foreach (var s in this.amq(id, item, "*"))
                {
                    queue.Enqueue(s);
                                    }}}

        /// <summary>
        /// Yields baf(0), then baf(1), skipping either when null, so the result holds zero to two
        /// entries.
        /// </summary>
        IEnumerable<VirtualFileSystemInfo> GetVirtualRoots()
        {
            var first = this.baf(0);
            if (first != null)
                yield return first;
            var second = this.baf(1);
            if (second != null)
                yield return second;
                    }}
    public partial class  StorageService
    {
        IEnumerable<string> GetFileNames(IsolatedStorageFile store, string directory, string pattern)
        {
            // Prefixes the pattern with the directory as a path. For example, "logs" and "*.txt"
            // give "logs\*.txt".
            if (!String.IsNullOrEmpty(directory))
                pattern = Path.Combine(directory, pattern);
            foreach (var info in store.GetFileNames(pattern))
            {
                var s = info;
                // IsolatedStorageFile.GetFileNames returns bare names, so the directory is added
                // back. An empty directory passes this null check, and Path.Combine then returns
                // the name unchanged.
                if (directory != null)
                    s = Path.Combine(directory, info);
                yield return s;
                                }}
        IEnumerable<string> GetDirectoryNames(IsolatedStorageFile store, string directory, string pattern)
        {
            if (!String.IsNullOrEmpty(directory))
                pattern = Path.Combine(directory, pattern);
            foreach (var info in store.GetDirectoryNames(pattern))
            {
                var s = info;
                if (directory != null)
                    s = Path.Combine(directory, info);
                yield return s;
                                }}}}
