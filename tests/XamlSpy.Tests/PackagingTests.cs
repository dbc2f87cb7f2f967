using System;
using System.IO;
using FirstFloor.XamlSpy.Platforms.Packaging;
using Xunit;

namespace FirstFloor.XamlSpy.Tests
{
    public class PackagingTests : IDisposable
    {
        readonly string folder = Path.Combine(Path.GetTempPath(), "PackagingTests-" + Guid.NewGuid());

        public PackagingTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        Package MakePackage(string manifest)
        {
            return Package.Create(WPToolTests.MakePackage(Path.Combine(folder, Guid.NewGuid() + ".xap"), manifest));
        }

        [Fact]
        public void PackageOpensOnlyZipFilesAndFindsEntriesByEitherSeparator()
        {
            var notZip = Path.Combine(folder, "text.xap");
            File.WriteAllText(notZip, "text");
            Assert.False(Package.IsZipFile(notZip));
            Assert.Throws<ArgumentException>(() => Package.Create(notZip));
            Assert.Throws<FileNotFoundException>(() => Package.Create(Path.Combine(folder, "none.xap")));

            var package = MakePackage(null);
            Assert.True(package.ContainsEntry("Assets\\ApplicationIcon.png"));
            Assert.False(package.ContainsEntry("WMAppManifest.xml"));
            Assert.Throws<FileNotFoundException>(() => package.OpenRead("WMAppManifest.xml"));
            var copy = package.ExtractEntryToTempStorage("Assets\\ApplicationIcon.png");
            Assert.Equal("ApplicationIcon.png", Path.GetFileName(copy));
            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(copy));
        }

        [Fact]
        public void PhoneManifestReadsTheAppElementOfAPhoneDeployment()
        {
            var manifest = WMAppManifest.ReadFrom(MakePackage(WPToolTests.Manifest), true);
            Assert.Equal(new Guid(WPToolTests.ProductId), manifest.ProductId);
            Assert.Equal("apps.normal", manifest.Genre);
            Assert.Equal("Assets\\ApplicationIcon.png", manifest.IconPath);

            var noIcon = WMAppManifest.ReadFrom(MakePackage(
                "<Deployment xmlns='http://schemas.microsoft.com/windowsphone/2009/deployment'><App xmlns='' ProductID='" + WPToolTests.ProductId + "'/></Deployment>"), true);
            Assert.Null(noIcon.IconPath);

            Assert.Null(WMAppManifest.ReadFrom(MakePackage(null), false));
            Assert.Throws<ArgumentException>(() => WMAppManifest.ReadFrom(MakePackage("<Deployment><App/></Deployment>"), true));
        }
    }
}
