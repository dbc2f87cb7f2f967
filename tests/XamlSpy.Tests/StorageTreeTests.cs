using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using FirstFloor.XamlSpy.Services;
using FirstFloor.XamlSpy.Services.Tree;
using Xunit;

namespace FirstFloor.XamlSpy.Tests
{
    /// <summary>
    /// A file of an app's storage tree, read by the desktop through the agent's "storage-rpc" (the
    /// explorer opens storage files this way), over the registration server of the tests beside.
    /// </summary>
    public partial class AppRegistrationTests
    {
        [Fact]
        public async Task TheDesktopReadsAStorageFilePageByPage()
        {
            // the agent's storage services, under the names AgentServices gives them; its "package"
            // storage is the app's folder, here the tests'
            ServiceProvider.RegisterService<StorageTreeService>("storage");
            ServiceProvider.RegisterService<StorageRpcService>("storage-rpc");
            var content = Enumerable.Range(0, 64 * 1024 * 2 + 1000).Select(i => (byte)i).ToArray();
            var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data.bin");
            File.WriteAllBytes(path, content);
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

                Assert.Equal(content, await file.ReadAllBytesAsync());
            }
            finally
            {
                client.Close();
                File.Delete(path);
            }
        }
    }
}
