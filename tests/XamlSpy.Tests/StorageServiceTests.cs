using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using FirstFloor.XamlSpy.Services;
using Xunit;

namespace FirstFloor.XamlSpy.Tests
{
    /// <summary>
    /// The WPF agent's storage service over the user's isolated storage, each test in a folder of its own.
    /// </summary>
    public class StorageServiceTests : IDisposable
    {
        private const int Store = StorageService.UserStoreForDomain;
        private readonly StorageService service = new StorageService();
        private readonly string root = "t" + Guid.NewGuid().ToString("N");

        public void Dispose()
        {
            service.DeleteFoldersAndFiles(Store, new[] { root });
        }

        private string Write(string path, string text, PathCollisionOption option)
        {
            return service.WriteFilePage(Store, path, Encoding.UTF8.GetBytes(text), option);
        }

        [Fact]
        public void FoldersFilesAndPagesRoundTrip()
        {
            FileSystemEntry folder = service.CreateFolder(Store, Path.Combine(root, "docs"), PathCollisionOption.FailIfExists);
            Assert.False(folder.IsFile);
            string file = Write(Path.Combine(root, "a.txt"), "0123456789", PathCollisionOption.FailIfExists);
            Write(file, "ab", PathCollisionOption.OpenIfExists);

            FileSystemEntry[] entries = service.GetFoldersAndFiles(Store, root);
            Assert.Equal(new[] { "docs", "a.txt" }, entries.Select(e => Path.GetFileName(e.Path)));
            Assert.Equal(new[] { false, true }, entries.Select(e => e.IsFile));
            Assert.Equal(12, service.GetFolderOrFile(Store, file).Size);

            FilePage page = service.ReadFilePage(Store, file, 2, 5);
            Assert.Equal("ab", Encoding.UTF8.GetString(page.Data));
            Assert.Equal(12, page.TotalFileSize);
            Assert.Empty(service.ReadFilePage(Store, file, 3, 5).Data);

            Assert.Contains(service.GetStorageFileSystems(), fs => fs.Identifier == Store && fs.LogicalType == LogicalFileSystemType.IsolatedStorageFile);

            // a page that makes a new file tells of its creation, whatever the collision option
            var created = new List<string>();
            EventHandler<PathChangedEventArgs> handler = (sender, e) => created.Add(e.Path);
            typeof(StorageService).GetMethod("AddCreated", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(service, new object[] { handler });
            Write(Path.Combine(root, "b.txt"), "x", PathCollisionOption.OpenIfExists);
            Write(file, "x", PathCollisionOption.GenerateUniqueName);
            Assert.Equal(new[] { "b.txt", "a (2).txt" }, created.Select(p => p.Substring(root.Length + 1)));

            // a rename onto a name that exists replaces the file there
            service.RenameFolderOrFile(Store, Path.Combine(root, "b.txt"), "a.txt", PathCollisionOption.ReplaceExisting);
            Assert.Equal(1, service.GetFolderOrFile(Store, file).Size);
        }

        [Fact]
        public void SearchFindsMatchesBelowFoldersThatDoNotMatch()
        {
            Write(Path.Combine(root, "docs", "deep", "needle.txt"), "x", PathCollisionOption.FailIfExists);
            Write(Path.Combine(root, "hay.txt"), "x", PathCollisionOption.FailIfExists);

            FileSystemEntry[] found = service.Search(Store, new SearchQuery { SearchTerm = "needle", MaxResults = 10 });
            Assert.Equal(new[] { Path.Combine(root, "docs", "deep", "needle.txt") }, found.Select(e => e.Path));

            FileSystemEntryInfo[] all = service.GetAllFoldersAndFiles(Store, root);
            Assert.Equal(4, all.Length);
            Assert.Equal(new[] { false, false, true, true }, all.Select(e => e.IsFile));
        }

        [Fact]
        public void BadPathsAndOptionsAreRejected()
        {
            string file = Write(Path.Combine(root, "a.txt"), "x", PathCollisionOption.FailIfExists);

            Assert.Throws<FileNotFoundException>(() => service.GetFolderOrFile(Store, Path.Combine(root, "missing")));
            Assert.Throws<ArgumentException>(() => service.ReadFilePage(Store, Path.Combine(root, "missing"), 0, 10));
            Assert.Throws<ArgumentOutOfRangeException>(() => service.ReadFilePage(Store, file, -1, 10));
            Assert.Throws<IOException>(() => Write(file, "y", PathCollisionOption.FailIfExists));
            Assert.Throws<ArgumentException>(() => service.RenameFolderOrFile(Store, file, "b/c.txt", PathCollisionOption.FailIfExists));
            Assert.Throws<ArgumentException>(() => service.GetFolderOrFile(7, root));
        }
    }
}
