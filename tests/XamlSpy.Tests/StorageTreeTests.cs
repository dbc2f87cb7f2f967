using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FirstFloor.XamlSpy.Services;
using Xunit;

namespace FirstFloor.XamlSpy.Tests
{
    /// <summary>
    /// A file of an app's storage tree, read by the desktop through the app's "storage-rpc" (the
    /// explorer opens storage files this way), over the registration server of the tests beside.
    /// </summary>
    public partial class AppRegistrationTests
    {
        [Fact]
        public async Task TheDesktopReadsAStorageFilePageByPage()
        {
            ServiceProvider.RegisterService<FileRpcService>("storage-rpc");
            var client = server.Connect();
            try
            {
                var app = new RemoteApp(DefineApp("App"), client);
                var file = new StorageObject(app.GetAppService<StorageTree>(), new _TreeObject
                {
                    Id = new _ObjectIdentifier { Scheme = "storage", Key = "package?Data.bin" },
                    DisplayName = "Data.bin",
                    IsLeaf = true,
                });

                Assert.Equal(FileRpcService.Content, await file.ReadAllBytesAsync());
                Assert.Equal(new[] { "package?Data.bin|0", "package?Data.bin|1", "package?Data.bin|2" }, FileRpcService.Reads);
            }
            finally
            {
                client.Close();
            }
        }

        /// <summary>
        /// The app's side of the storage service, with one file of two full pages and a short one.
        /// </summary>
        internal class FileRpcService : NamedService, IRpcService
        {
            public static readonly byte[] Content = Enumerable.Range(0, 64 * 1024 * 2 + 1000).Select(i => (byte)i).ToArray();
            public static readonly List<string> Reads = new List<string>();

            public _FilePage ReadFilePage(string key, int pageIndex, int pageSize)
            {
                Reads.Add(key + "|" + pageIndex);
                var data = Content.Skip(pageIndex * pageSize).Take(pageSize).ToArray();
                return new _FilePage { Data = data, TotalFileSize = Content.Length };
            }
        }
    }
}
