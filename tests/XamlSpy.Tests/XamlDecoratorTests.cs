extern alias build;

using System;
using System.Linq;
using System.Xml.Linq;
using build::FirstFloor.XamlSpy.Xaml;
using Xunit;

namespace FirstFloor.XamlSpy.Tests
{
    /// <summary>
    /// The decorator's rules, on XAML text, against the WPF reference assemblies.
    /// </summary>
    public class XamlDecoratorTests
    {
        static readonly XamlTypeResolver Resolver = XamlTypeResolver.Create(BuildTaskTests.References().Select(i => i.ItemSpec));

        static XamlDecoratorSettings Settings(XamlMetadataOptions options, Platform platform = Platform.Wpf)
        {
            return new XamlDecoratorSettings
            {
                XamlSpyServiceSettings = new build::FirstFloor.XamlSpy.XamlSpyServiceSettings("127.0.0.1", 4530, "pw"),
                XamlMetadataOptions = options,
                Platform = platform,
                TypeResolver = Resolver,
            };
        }

        [Fact]
        public void UIElementsGetLineInfoOnTheirSourceLinesAndTheFirstOneTheService()
        {
            const string xaml = @"<UserControl xmlns=""http://schemas.microsoft.com/winfx/2006/xaml/presentation"">
    <Grid>
        <Grid.RowDefinitions>
            <RowDefinition />
        </Grid.RowDefinitions>
        <TextBlock
            Text=""a""
            Margin=""1"" />
        <Button Content=""b"" />
    </Grid>
</UserControl>";

            string decorated = XamlDecorator.Decorate(xaml, "Page.xaml", Settings(XamlMetadataOptions.All));

            var root = XDocument.Parse(decorated, LoadOptions.SetLineInfo).Root;
            Assert.Equal("clr-namespace:System.Windows", (string)root.Attribute(XNamespace.Xmlns + "xamlspy"));
            var service = root.DescendantsAndSelf().Where(e => e.Attribute(BuildTaskTests.XamlSpy + "XamlSpyService.Settings") != null);
            Assert.Equal(new[] { "UserControl" }, service.Select(e => e.Name.LocalName));
            Assert.Equal("127.0.0.1|4530|pw", (string)root.Attribute(BuildTaskTests.XamlSpy + "XamlSpyService.Settings"));

            // RowDefinition is no UI element and Grid.RowDefinitions a property element: neither
            // gets line info. Each UI element stays on the line that its info names, although
            // the writer puts TextBlock's attributes on one line.
            var lineInfo = root.DescendantsAndSelf().Select(e => new { e, info = (string)e.Attribute(BuildTaskTests.XamlSpy + "XamlSpyService.LineInfo") }).Where(x => x.info != null).ToList();
            Assert.Equal(new[] { "UserControl", "Grid", "TextBlock", "Button" }, lineInfo.Select(x => x.e.Name.LocalName));
            Assert.Equal(new[] { "Page.xaml|1", "Page.xaml|2", "Page.xaml|6", "Page.xaml|9" }, lineInfo.Select(x => x.info));
            Assert.All(lineInfo, x => Assert.Equal(x.info, "Page.xaml|" + ((System.Xml.IXmlLineInfo)x.e).LineNumber));
        }

        [Fact]
        public void TheOptionsDecideWhatIsWritten()
        {
            const string xaml = "<Grid xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\"><Button /></Grid>";

            Assert.Same(xaml, XamlDecorator.Decorate(xaml, "Page.xaml", Settings(XamlMetadataOptions.None)));

            // Service only: the first UI element, and no line info.
            var root = XDocument.Parse(XamlDecorator.Decorate(xaml, "Page.xaml", Settings(XamlMetadataOptions.SetService))).Root;
            Assert.Single(root.DescendantsAndSelf().Attributes().Where(a => a.Name.Namespace == BuildTaskTests.XamlSpy));

            // A Windows Store page names the namespace with "using:".
            root = XDocument.Parse(XamlDecorator.Decorate(xaml, "Page.xaml", Settings(XamlMetadataOptions.SetService, Platform.WindowsStore))).Root;
            Assert.Equal("using:System.Windows", (string)root.Attribute(XNamespace.Xmlns + "xamlspy"));
        }

        [Fact]
        public void MissingSettingsAreRefused()
        {
            const string xaml = "<Grid xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\" />";

            var settings = Settings(XamlMetadataOptions.SetService);
            settings.XamlSpyServiceSettings = null;
            Assert.Throws<InvalidOperationException>(() => XamlDecorator.Decorate(xaml, "Page.xaml", settings));

            settings = Settings(XamlMetadataOptions.All);
            settings.TypeResolver = null;
            Assert.Throws<ArgumentException>(() => XamlDecorator.Decorate(xaml, "Page.xaml", settings));

            Assert.Throws<ArgumentException>(() => XamlDecorator.Decorate("Page.xaml", "Out.xaml", "Page.xaml", Settings(XamlMetadataOptions.All)));
        }
    }
}
