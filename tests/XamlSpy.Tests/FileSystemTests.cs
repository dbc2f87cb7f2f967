using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using FirstFloor.XamlSpy.IO;
using Ionic.Zip;
using Xunit;

namespace FirstFloor.XamlSpy.Tests
{
    /// <summary>
    /// Folders and zip files opened as the explorer opens them (IOUtility.CreateFileSystem), on
    /// files each test makes in a folder of its own.
    /// </summary>
    public class FileSystemTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "fs" + Guid.NewGuid().ToString("N"));

        public FileSystemTests()
        {
            Directory.CreateDirectory(Path.Combine(folder, "app", "docs", "deep"));
            File.WriteAllText(Path.Combine(folder, "app", "docs", "deep", "needle.txt"), "found");
            File.WriteAllText(Path.Combine(folder, "app", "hay.txt"), "hay");
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        private static string ReadText(IVirtualFileSystem fs, string path)
        {
            using (var reader = new StreamReader(fs.ReadFileAsync(path).Result))
            {
                return reader.ReadToEnd();
            }
        }

        private static FileSystemEntry WriteText(IVirtualFileSystem fs, string path, string text, PathCollisionOption option)
        {
            return fs.WriteFileAsync(new MemoryStream(Encoding.UTF8.GetBytes(text)), path, option, null).Result;
        }

        [Fact]
        public void AFolderIsAFileSystemToListSearchReadWriteRenameAndDelete()
        {
            var fs = IOUtility.CreateFileSystem(Path.Combine(folder, "app"), false, LogicalFileSystemType.IsolatedStorageFile);
            Assert.IsType<LocalFileSystem>(fs);
            Assert.Equal("app", fs.FileSystemInfo.Name);

            var entries = fs.GetFoldersAndFilesAsync(string.Empty).Result;
            Assert.Equal(new[] { "docs", "hay.txt" }, entries.Select(e => e.Path));
            Assert.Equal(new[] { false, true }, entries.Select(e => e.IsFile));
            Assert.Equal(3, entries[1].Size);

            // the search walks folders whose names don't match too
            var found = fs.SearchAsync(new SearchQuery { SearchTerm = "needle", MaxResults = 10 }).Result;
            Assert.Equal(new[] { Path.Combine("docs", "deep", "needle.txt") }, found.Select(e => e.Path));
            Assert.Equal("found", ReadText(fs, found[0].Path));

            var written = WriteText(fs, "hay.txt", "more hay", PathCollisionOption.GenerateUniqueName);
            Assert.Equal("hay (2).txt", written.Path);
            Assert.Throws<AggregateException>(() => WriteText(fs, "hay.txt", "x", PathCollisionOption.FailIfExists));
            WriteText(fs, "hay.txt", "new hay", PathCollisionOption.OpenIfExists);
            Assert.Equal("new hay", ReadText(fs, "hay.txt"));
            // a rename onto a name that exists replaces the file or folder there
            fs.RenameFolderOrFileAsync("hay (2).txt", "hay.txt", PathCollisionOption.ReplaceExisting).Wait();
            Assert.Equal("more hay", ReadText(fs, "hay.txt"));

            Assert.False(fs.CreateFolderAsync("empty", PathCollisionOption.FailIfExists).Result.IsFile);
            fs.CreateFolderAsync("spare", PathCollisionOption.FailIfExists).Wait();
            Assert.Equal("empty", fs.RenameFolderOrFileAsync("spare", "empty", PathCollisionOption.ReplaceExisting).Result.Path);
            var renamed = fs.RenameFolderOrFileAsync(Path.Combine("docs", "deep"), "shallow", PathCollisionOption.FailIfExists).Result;
            Assert.Equal(Path.Combine("docs", "shallow"), renamed.Path);
            Assert.True(fs.GetFolderOrFileAsync(Path.Combine("docs", "shallow", "needle.txt")).Result.IsFile);

            fs.DeleteFoldersAndFilesAsync(new[] { "docs", "hay (2).txt" }).Wait();
            Assert.Equal(new[] { "empty", "hay.txt" }, fs.GetFoldersAndFilesAsync(string.Empty).Result.Select(e => e.Path));

            var readOnly = IOUtility.CreateFileSystem(Path.Combine(folder, "app"), true, LogicalFileSystemType.IsolatedStorageFile);
            Assert.Throws<NotSupportedException>(() => WriteText(readOnly, "x.txt", "x", PathCollisionOption.FailIfExists));
            Assert.Throws<ArgumentException>(() => IOUtility.CreateFileSystem(Path.Combine(folder, "app", "hay.txt"), true, LogicalFileSystemType.ApplicationPackage));
        }

        [Fact]
        public void AZipFileIsAReadOnlyFileSystemWithTheFoldersOfItsEntries()
        {
            string zipPath = Path.Combine(folder, "app.xap");
            using (var zip = new ZipFile())
            {
                zip.AddEntry("AppManifest.xaml", "<Deployment />");
                zip.AddEntry("Assets/Logo.png", new byte[] { 1, 2, 3 });
                zip.AddEntry("Assets/Fonts/A.ttf", new byte[] { 4 });
                zip.Save(zipPath);
            }

            var fs = IOUtility.CreateFileSystem(zipPath, false, LogicalFileSystemType.ApplicationPackage);
            Assert.IsType<ZipFileSystem>(fs);
            Assert.True(fs.FileSystemInfo.IsReadOnly);

            Assert.Equal(new[] { "Assets", "AppManifest.xaml" }, fs.GetFoldersAndFilesAsync(string.Empty).Result.Select(e => e.Path));
            var assets = fs.GetFoldersAndFilesAsync("Assets").Result;
            Assert.Equal(new[] { "Assets/Fonts", "Assets/Logo.png" }, assets.Select(e => e.Path));
            Assert.Equal(3, assets[1].Size);
            Assert.True(assets[1].CompressedSize.HasValue);
            Assert.Equal("<Deployment />", ReadText(fs, "AppManifest.xaml"));
            Assert.False(fs.GetFolderOrFileAsync("Assets/Fonts").Result.IsFile);
            Assert.Equal(3, fs.GetAllFoldersAndFilesAsync(string.Empty).Result.Length);

            Assert.Throws<NotSupportedException>(() => WriteText(fs, "x.txt", "x", PathCollisionOption.FailIfExists));
        }

        [Fact]
        public void ABackupOfAFileSystemRestoresItsFoldersAndFiles()
        {
            var fs = IOUtility.CreateFileSystem(Path.Combine(folder, "app"), false, LogicalFileSystemType.IsolatedStorageFile);
            string archive = Path.Combine(folder, "backup.zip");
            var monitor = new Monitor();
            fs.CreateArchiveAsync(archive, "app", monitor).Wait();

            WriteText(fs, "hay.txt", "changed", PathCollisionOption.OpenIfExists);
            WriteText(fs, "added.txt", "added", PathCollisionOption.FailIfExists);
            fs.RestoreArchiveAsync(archive, monitor).Wait();

            Assert.Equal(new[] { "docs", "hay.txt" }, fs.GetFoldersAndFilesAsync(string.Empty).Result.Select(e => e.Path));
            Assert.Equal("hay", ReadText(fs, "hay.txt"));
            Assert.Equal("found", ReadText(fs, Path.Combine("docs", "deep", "needle.txt")));
            Assert.Contains("Creating archive...", monitor.Messages);

            // the monitor is optional
            WriteText(fs, "hay.txt", "changed again", PathCollisionOption.OpenIfExists);
            fs.RestoreArchiveAsync(archive, null).Wait();
            Assert.Equal("hay", ReadText(fs, "hay.txt"));

            // a file system not on local disk is copied to local disk first, a step per entry
            var zip = IOUtility.CreateFileSystem(archive, true, LogicalFileSystemType.ApplicationPackage);
            var copy = zip.GetOrCreateLocalFolderPathAsync(null, "copy", LocalFileOptions.CreateLocalCopy, monitor).Result;
            Assert.True(copy.InTempStorage);
            Assert.Equal("found", File.ReadAllText(Path.Combine(copy.Path, "docs", "deep", "needle.txt")));
            Assert.True((File.GetAttributes(Path.Combine(copy.Path, "hay.txt")) & FileAttributes.ReadOnly) != 0);
            Assert.Contains(monitor.Progress, p => p > 0 && p < 1);
            Assert.Throws<AggregateException>(() => fs.RestoreArchiveAsync(Path.Combine(folder, "app", "hay.txt"), monitor).Wait());
        }

        private sealed class Monitor : ITaskMonitor
        {
            public readonly List<string> Messages = new List<string>();
            public readonly List<double> Progress = new List<double>();

            public CancellationToken Token
            {
                get { return CancellationToken.None; }
            }

            public void ReportProgress(double? progress, string message, params object[] o)
            {
                lock (Messages)
                {
                    Messages.Add(string.Format(message, o));
                    if (progress.HasValue)
                    {
                        Progress.Add(progress.Value);
                    }
                }
            }

            public void Dispose()
            {
            }
        }
    }
}
