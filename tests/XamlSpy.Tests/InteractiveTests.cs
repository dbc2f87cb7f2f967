using System;
using System.IO;
using System.Threading.Tasks;
using FirstFloor.XamlSpy.Interactive;
using FirstFloor.XamlSpy.Services;
using FirstFloor.XamlSpy.Services.Client;
using Xunit;

namespace FirstFloor.XamlSpy.Tests
{
    /// <summary>
    /// 006's print helpers over a tree of an app reached through RemoteApp (the test "obj-rpc" of
    /// AppRegistrationTests: a Window holding a Button), and over the desktop's ClientService.
    /// </summary>
    public partial class AppRegistrationTests
    {
        private static string Printed(Action print)
        {
            var stdout = Console.Out;
            var writer = new StringWriter();
            try
            {
                Console.SetOut(writer);
                print();
            }
            finally
            {
                Console.SetOut(stdout);
            }
            return writer.ToString().Replace("\r\n", "\n");
        }

        [Fact]
        public async Task ThePrintHelpersPrintTheTreeOfAnApp()
        {
            ServiceProvider.RegisterService<TreeRpcService>("obj-rpc");
            var client = server.Connect();
            try
            {
                var app = new RemoteApp(DefineApp("App"), client);
                IRemoteTree tree = app.GetVisualTree();
                var roots = await tree.GetRootObjectsAsync();
                var window = (VisualObject)Assert.Single(roots);
                var children = await ((IRemoteTreeObject)window).GetChildrenAsync(0, 10);

                Assert.Equal("  1. Window\n1 object\n", Printed(() => roots.PrintIndented()));
                Assert.Equal("  1.   Button\n1 object out of 3\n", Printed(() => children.PrintIndented()));
                Assert.Equal("  1. System.Windows.Controls.Control\n  2. System.Windows.Controls.ContentControl\n  3. System.Windows.Window\n3 elements\n",
                    Printed(() => window.TypeDefinition.Print()));
            }
            finally
            {
                client.Close();
            }
        }

        [Fact]
        public void TheClientServiceHelpersPrintItsVersionAndStatus()
        {
            var service = ServiceProvider.GetService<ClientService>();

            Assert.Equal("XamlSpy 3.0.0.0\n", Printed(service.About));
            Assert.Equal("No client connected.\n", Printed(service.Status));
            Assert.Equal("No object.\n", Printed(() => service.Apps.Print()));
            Assert.Equal("  1. a\n  2. -\n2 objects\n", Printed(() => new[] { "a", null }.Print()));
        }
    }
}
