using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using FirstFloor.XamlSpy.Platforms.Packaging;
using FirstFloor.XamlSpy.Win32;
using Ionic.Zip;
using Xunit;

namespace FirstFloor.XamlSpy.Tests
{
    /// <summary>
    /// A Silverlight app's manifest read from a .xap made here, as SilverlightManager reads it.
    /// </summary>
    public class AppManifestTests : IDisposable
    {
        private const string Manifest =
@"<Deployment xmlns=""http://schemas.microsoft.com/client/2007/deployment"" xmlns:x=""http://schemas.microsoft.com/winfx/2006/xaml""
            EntryPointAssembly=""Notes"" EntryPointType=""Notes.App"" RuntimeVersion=""5.0.61118.0"">
  <Deployment.Parts>
    <AssemblyPart x:Name=""Notes"" Source=""Notes.dll"" />
  </Deployment.Parts>
  <Deployment.ExternalParts>
    <ExtensionPart Source=""System.Xml.Linq.zip"" />
  </Deployment.ExternalParts>
  <Deployment.OutOfBrowserSettings>
    <OutOfBrowserSettings ShortName=""Notes"" EnableGPUAcceleration=""True"">
      <OutOfBrowserSettings.Blurb> Keeps notes. </OutOfBrowserSettings.Blurb>
      <OutOfBrowserSettings.WindowSettings>
        <WindowSettings Title=""Notes"" Width=""800"" Height=""600"" WindowStyle=""None"" />
      </OutOfBrowserSettings.WindowSettings>
      <OutOfBrowserSettings.SecuritySettings>
        <SecuritySettings ElevatedPermissions=""Required"" />
      </OutOfBrowserSettings.SecuritySettings>
      <OutOfBrowserSettings.Icons>
        <Icon Size=""16,16"">Icons/16.png</Icon>
        <Icon Size=""128,128"">Icons/128.png</Icon>
      </OutOfBrowserSettings.Icons>
    </OutOfBrowserSettings>
  </Deployment.OutOfBrowserSettings>
</Deployment>";

        private readonly string folder = Path.Combine(Path.GetTempPath(), "xap" + Guid.NewGuid().ToString("N"));

        public AppManifestTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        private string MakeXap(string manifest)
        {
            string path = Path.Combine(folder, Guid.NewGuid().ToString("N") + ".xap");
            using (var zip = new ZipFile())
            {
                if (manifest != null)
                {
                    zip.AddEntry(AppManifest.ManifestFileName, Encoding.UTF8.GetBytes(manifest));
                }
                zip.AddEntry("Notes.dll", new byte[] { 0 });
                zip.Save(path);
            }
            return path;
        }

        [Fact]
        public void TheManifestOfAXapTellsTheAppsEntryPointRuntimeAndOutOfBrowserSettings()
        {
            var manifest = AppManifest.ReadFrom(Package.Create(MakeXap(Manifest)), true);
            Assert.Equal("Notes", manifest.EntryPointAssembly);
            Assert.Equal("Notes.App", manifest.EntryPointType);
            Assert.Equal(new Version(5, 0, 61118, 0), manifest.RuntimeVersion);
            Assert.Single(manifest.AssemblyParts);
            Assert.Equal(new[] { "System.Xml.Linq.zip" }, manifest.ExternalParts.Select(p => p.Source));

            var oob = manifest.OutOfBrowserSettings;
            Assert.Equal("Notes", oob.ShortName);
            Assert.Equal(" Keeps notes. ", oob.Blurb);
            Assert.True(oob.EnableGPUAcceleration);
            Assert.False(oob.ShowInstallMenuItem);
            Assert.Equal(ElevatedPermissions.Required, oob.SecuritySettings.ElevatedPermissions);
            Assert.Equal("Notes", oob.WindowSettings.Title);
            Assert.Equal(800, oob.WindowSettings.Width);
            Assert.Equal(WindowStyle.None, oob.WindowSettings.WindowStyle);
            Assert.Equal(new[] { "Icons/16.png", "Icons/128.png" }, oob.Icons.Select(i => i.Source));
            Assert.Equal(128, oob.Icons.Last().Size.Width);

            // the spy's assembly part goes in as Silverlight writes one
            manifest.AddAssemblyPart("FirstFloor.XamlSpy");
            var written = XDocument.Load(new MemoryStream(manifest.ToByteArray()));
            var part = written.Descendants(XName.Get("AssemblyPart", Xmlns.ClientDeployment)).Last();
            Assert.Equal("FirstFloor.XamlSpy", (string)part.Attribute(XName.Get("Name", Xmlns.Xaml)));
            Assert.Equal("FirstFloor.XamlSpy.dll", (string)part.Attribute("Source"));
        }

        [Fact]
        public void AXapWithoutAManifestOrItsPartsIsRefused()
        {
            var package = Package.Create(MakeXap(null));
            Assert.Null(AppManifest.ReadFrom(package, false));
            Assert.Throws<FileNotFoundException>(() => AppManifest.ReadFrom(package, true));

            var noParts = Package.Create(MakeXap(@"<Deployment xmlns=""http://schemas.microsoft.com/client/2007/deployment"" RuntimeVersion=""5.0.61118.0"" />"));
            Assert.Throws<ArgumentException>(() => AppManifest.ReadFrom(noParts, true));
        }

        [Fact]
        public void AProgramFileTellsWhetherItIsADotNetProgram()
        {
            Assert.True(ExecutableInfo.GetVersionInfo(typeof(AppManifestTests).Assembly.Location).IsDotNetApplication());
            string notAProgram = Path.Combine(folder, "readme.txt");
            File.WriteAllText(notAProgram, "MZ is not enough");
            Assert.Null(ExecutableInfo.GetVersionInfo(notAProgram));
        }
    }
}
