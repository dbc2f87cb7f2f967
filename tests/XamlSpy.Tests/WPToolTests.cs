using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Ionic.Zip;
using Microsoft.SmartDevice.Connectivity;
using Xunit;

namespace FirstFloor.XamlSpy.Tests
{
    /// <summary>
    /// Runs WPTool's Main as its user would, against the phone SDK stand-in's data file. It shares
    /// the console with the print helpers' tests (AppRegistrationTests), so it runs in their collection.
    /// </summary>
    [Collection("config.xml")]
    public class WPToolTests : IDisposable
    {
        internal const string ProductId = "{3c1a6f0e-2b7d-4e59-9a41-6f0d2c8b7e13}";
        internal const string Manifest =
            "<Deployment xmlns='http://schemas.microsoft.com/windowsphone/2012/deployment' AppPlatformVersion='8.0'>" +
            "<App xmlns='' ProductID='" + ProductId + "' Title='Hello' Genre='apps.normal'>" +
            "<IconPath IsRelative='true' IsResource='false'>Assets\\ApplicationIcon.png</IconPath></App></Deployment>";

        readonly string folder = Path.Combine(Path.GetTempPath(), "WPToolTests-" + Guid.NewGuid());
        readonly string datastore;

        public WPToolTests()
        {
            Directory.CreateDirectory(folder);
            datastore = Path.Combine(folder, "datastore.xml");
            File.WriteAllText(datastore,
                "<datastore><platform id='8.0' name='Phone 8.0'>" +
                "<device id='emu-1' name='Emulator WVGA' isEmulator='true'/><device id='dev-1' name='Phone' isEmulator='false'/></platform>" +
                "<platform id='7.1' name='Phone 7.1'><device id='emu-7' name='Emulator 7' isEmulator='true'/></platform></datastore>");
            Environment.SetEnvironmentVariable(DatastoreManager.DatastoreVariable, datastore);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable(DatastoreManager.DatastoreVariable, null);
            Directory.Delete(folder, true);
        }

        internal static string MakePackage(string path, string manifest)
        {
            using (var zip = new ZipFile())
            {
                if (manifest != null)
                    zip.AddEntry("WMAppManifest.xml", manifest);
                zip.AddEntry("Assets/ApplicationIcon.png", new byte[] { 1, 2, 3 });
                zip.Save(path);
            }
            return path;
        }

        static int Run(out string output, out string error, params string[] args)
        {
            var main = Type.GetType("WPTool.Program, WPTool", true).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static);
            TextWriter stdout = Console.Out, stderr = Console.Error;
            var outWriter = new StringWriter();
            var errorWriter = new StringWriter();
            try
            {
                Console.SetOut(outWriter);
                Console.SetError(errorWriter);
                main.Invoke(null, new object[] { args });
                return Environment.ExitCode;
            }
            finally
            {
                Console.SetOut(stdout);
                Console.SetError(stderr);
                Environment.ExitCode = 0;
                output = outWriter.ToString();
                error = errorWriter.ToString();
            }
        }

        XElement InstalledApp(string deviceId)
        {
            return XDocument.Load(datastore).Descendants("device").Single(d => (string)d.Attribute("id") == deviceId).Element("application");
        }

        [Fact]
        public void ListDevicesWritesEachPlatformWithItsDevices()
        {
            string output, error;
            Assert.Equal(0, Run(out output, out error, "listdevices"));
            var platforms = XElement.Parse(output).Elements("platform").ToList();
            Assert.Equal(new[] { "8.0|Phone 8.0", "7.1|Phone 7.1" }, platforms.Select(p => p.Attribute("id").Value + "|" + p.Attribute("name").Value));
            Assert.Equal(new[] { "emu-1|Emulator WVGA|True", "dev-1|Phone|False" },
                platforms[0].Element("devices").Elements("device").Select(d => d.Attribute("id").Value + "|" + d.Attribute("name").Value + "|" + d.Attribute("isEmulator").Value));
            Assert.Equal("", error);
        }

        [Fact]
        public void LaunchAppInstallsThenUpdatesAndLaunchesEachTime()
        {
            var xap = MakePackage(Path.Combine(folder, "Hello.xap"), Manifest);
            string output, error;
            Assert.Equal(0, Run(out output, out error, "launchapp", "emu-7", xap));
            var app = InstalledApp("emu-7");
            Assert.Equal(ProductId, (string)app.Attribute("productId"));
            Assert.Equal("apps.normal", (string)app.Attribute("genre"));
            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes((string)app.Attribute("iconPath")));
            Assert.Null(app.Attribute("updated"));

            Assert.Equal(0, Run(out output, out error, "launchapp", "EMU-7", xap));
            app = InstalledApp("emu-7");
            Assert.NotNull(app.Attribute("updated"));
            Assert.Equal(2, (int)app.Attribute("launches"));
            Assert.Equal("", error);
        }

        [Fact]
        public void LaunchAppFailsWithOnlyTheMessageOnAnUnknownDeviceOrAPackageWithoutManifest()
        {
            var xap = MakePackage(Path.Combine(folder, "Hello.xap"), Manifest);
            string output, error;
            Assert.Equal(-1, Run(out output, out error, "launchapp", "nope", xap));
            Assert.Equal("Unknown device id nope", error);

            Assert.Equal(-1, Run(out output, out error, "launchapp", "emu-1", MakePackage(Path.Combine(folder, "Bare.xap"), null)));
            Assert.Equal("'WMAppManifest.xml' could not be located.", error);
            Assert.Null(InstalledApp("emu-1"));
            Assert.Equal(0, Run(out output, out error, "launchapp", "emu-1"));
            Assert.Equal("", output + error);
        }
    }
}
