extern alias build;

using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using build::FirstFloor.XamlSpy;
using build::FirstFloor.XamlSpy.Build.Tasks;
using FirstFloor.XamlSpy.Services.Config;
using Microsoft.Build.Framework;
using Microsoft.Build.Utilities;
using Xunit;

namespace FirstFloor.XamlSpy.Tests
{
    /// <summary>
    /// The two MSBuild tasks run through MSBuild's task API on a small WPF page, against the WPF
    /// reference assemblies that the build restored. They read the settings from the machine's
    /// config.xml, which these tests write and put back.
    /// </summary>
    [Collection("config.xml")]
    public class BuildTaskTests : IDisposable
    {
        internal static readonly XNamespace XamlSpy = "clr-namespace:System.Windows";

        internal const string Page = @"<Window x:Class=""App.MainWindow""
        xmlns=""http://schemas.microsoft.com/winfx/2006/xaml/presentation""
        xmlns:x=""http://schemas.microsoft.com/winfx/2006/xaml"">
    <Grid>
        <Button
            Content=""Press"" />
    </Grid>
</Window>";

        readonly string dir = Path.Combine(Path.GetTempPath(), "xamlspy-tasks-" + Guid.NewGuid().ToString("N"));
        readonly string configFile = Path.Combine(FirstFloor.XamlSpy.IO.IOUtility.GetAppDataFolder(null), "config.xml");
        readonly string savedConfig;
        readonly BuildEngine engine = new BuildEngine();

        public BuildTaskTests()
        {
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "MainWindow.xaml"), Page);
            File.WriteAllText(Path.Combine(dir, "Broken.xaml"), "<Window><Grid></Window>");
            savedConfig = File.Exists(configFile) ? File.ReadAllText(configFile) : null;
            WriteConfig(new XElement("service", new XAttribute("address", "0.0.0.0"), new XAttribute("port", "4600"),
                new XAttribute("password", Crypto.Encrypt("secret")), new XAttribute("preferredNonLocalAddress", "phone.host")));
        }

        public void Dispose()
        {
            if (savedConfig != null)
                File.WriteAllText(configFile, savedConfig);
            else
                File.Delete(configFile);
            Directory.Delete(dir, true);
        }

        void WriteConfig(params XElement[] sections)
        {
            new XDocument(new XElement("config", sections)).Save(configFile);
        }

        ITaskItem Item(string name)
        {
            // As for a linked item: where the output goes in OutputPath.
            var item = new TaskItem(Path.Combine(dir, name));
            item.SetMetadata("Link", name);
            return item;
        }

        internal static ITaskItem[] References()
        {
            string packages = Environment.GetEnvironmentVariable("NUGET_PACKAGES") ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".nuget", "packages");
            string folder = Path.Combine(packages, "microsoft.netframework.referenceassemblies.net48", "1.0.3", "build", ".NETFramework", "v4.8");
            return new[] { "mscorlib", "System", "System.Xaml", "WindowsBase", "PresentationCore", "PresentationFramework" }
                .Select(n => (ITaskItem)new TaskItem(Path.Combine(folder, n + ".dll"))).ToArray();
        }

        IncludeXamlSpy CreateIncludeXamlSpy(string targetFramework)
        {
            return new IncludeXamlSpy
            {
                BuildEngine = engine,
                ApplicationDefinitions = new ITaskItem[0],
                CompileItems = new ITaskItem[0],
                Pages = new[] { Item("MainWindow.xaml"), Item("Broken.xaml") },
                References = References(),
                Language = "C#",
                LanguageSourceExtension = ".cs",
                TargetFrameworkMoniker = targetFramework,
                TargetPlatformIdentifier = "Windows",
                OutputPath = Path.Combine(dir, "out"),
                RootNamespace = "App",
            };
        }

        [Fact]
        public void IncludeXamlSpyDecoratesThePagesAndWritesTheStartCode()
        {
            var task = CreateIncludeXamlSpy(".NETFramework");

            Assert.True(task.Execute());

            // The service on every address is reached over loopback from a WPF app.
            var root = XDocument.Load(Path.Combine(dir, "out", "MainWindow.xaml")).Root;
            Assert.Equal("127.0.0.1|4600|secret", (string)root.Attribute(XamlSpy + "XamlSpyService.Settings"));
            Assert.Equal(new[] { "MainWindow.xaml|1", "MainWindow.xaml|4", "MainWindow.xaml|5" },
                new[] { root }.Concat(root.Descendants()).Select(e => (string)e.Attribute(XamlSpy + "XamlSpyService.LineInfo")).Where(v => v != null).Select(v => Path.GetFileName(v)));

            // A page that can't be decorated is copied as it is, with a message.
            Assert.Equal("<Window><Grid></Window>", File.ReadAllText(Path.Combine(dir, "out", "Broken.xaml")));
            Assert.Contains(engine.Messages, m => m.StartsWith("XamlSpy: Failed to decorate Broken.xaml"));
            Assert.Equal(new[] { "MainWindow.xaml", "Broken.xaml" }, task.ProcessedPages.Select(i => i.GetMetadata("Link")));

            string code = File.ReadAllText(task.GeneratedCodeFiles.Single().ItemSpec);
            Assert.Equal("XamlSpyService.cs", task.GeneratedCodeFiles.Single().GetMetadata("Link"));
            Assert.Contains("global::FirstFloor.XamlSpy.XamlMetadata.SetXamlSpyServiceSettings(o, (string)e.NewValue);", code);
            Assert.Contains("global::FirstFloor.XamlSpy.XamlMetadata.SetSourceInfo(o, (string)e.NewValue);", code);
        }

        [Fact]
        public void IncludeXamlSpyGivesAPhoneThePublicAddressAndSilverlight4AStartupClass()
        {
            var phone = CreateIncludeXamlSpy("WindowsPhone");
            Assert.True(phone.Execute());
            var root = XDocument.Load(Path.Combine(dir, "out", "MainWindow.xaml")).Root;
            Assert.Equal("phone.host|4600|secret", (string)root.Attribute(XamlSpy + "XamlSpyService.Settings"));

            // Silverlight 4 decorates nothing: a startup class connects the agent.
            var silverlight = CreateIncludeXamlSpy("Mono+Silverlight,v4.0");
            silverlight.OutputPath = Path.Combine(dir, "sl4");
            Assert.True(silverlight.Execute());
            Assert.Empty(silverlight.ProcessedPages);
            Assert.Equal(new[] { "App.cs", "XamlSpyService.cs" }, silverlight.GeneratedCodeFiles.Select(i => i.GetMetadata("Link")));
            Assert.Contains("XamlSpyService.Current.Connect(\"127.0.0.1\", 4600, \"secret\")", File.ReadAllText(Path.Combine(dir, "sl4", "App.cs")));
        }

        [Fact]
        public void IncludeXamlSpyFailsOnAnUnknownFrameworkOrLanguage()
        {
            var task = CreateIncludeXamlSpy("Unknown");
            Assert.False(task.Execute());
            Assert.Contains(engine.Errors, e => e.Contains("Target frameworks Unknown and Windows are not supported."));

            task = CreateIncludeXamlSpy(".NETFramework");
            task.Language = "F#";
            Assert.False(task.Execute());
            Assert.Contains(engine.Errors, e => e.Contains("F# language is not supported."));
            Assert.Null(task.GeneratedCodeFiles);
        }

        [Fact]
        public void DecorateXamlTakesTheOptionsFromTheConfigAndWritesXamlInformation()
        {
            WriteConfig(new XElement("general", new XAttribute("generateXamlSourceCodeLineInfo", "False")),
                new XElement("service", new XAttribute("address", "127.0.0.2"), new XAttribute("port", "4601")));
            var task = new DecorateXaml
            {
                BuildEngine = engine,
                ApplicationDefinitions = new ITaskItem[0],
                Pages = new[] { Item("MainWindow.xaml") },
                References = References(),
                Language = "CS",
                LanguageSourceExtension = "cs",
                Platform = "Wpf",
                SolutionPath = dir,
                OutputPath = Path.Combine(dir, "out"),
            };

            Assert.True(task.Execute());

            var root = XDocument.Load(Path.Combine(dir, "out", "MainWindow.xaml")).Root;
            Assert.Equal("127.0.0.2|4601|" + new ServiceElement().Password, (string)root.Attribute(XamlSpy + "XamlSpyService.Settings"));
            Assert.Empty(root.DescendantsAndSelf().Attributes(XamlSpy + "XamlSpyService.LineInfo"));
            Assert.Equal("XamlInformation.cs", task.GeneratedCodeFiles.Single().GetMetadata("Link"));
            Assert.Contains("public static class XamlSpyService", File.ReadAllText(task.GeneratedCodeFiles.Single().ItemSpec));

            task.Platform = "Phone";
            Assert.False(task.Execute());
            Assert.Contains(engine.Errors, e => e.Contains("Platform Phone is unspecified or unknown."));
        }

        [Fact]
        public void ConfigServiceSavesItsSectionsAndKeepsTheOthers()
        {
            WriteConfig(new XElement("mui", new XAttribute("theme", "dark")));
            var config = new ConfigService();
            config.Load();
            config.Service.Password = "04711";
            config.Selection.SetOption(SelectionOptions.Fill, true);
            config.Selection.SetOption(SelectionOptions.Inverted, false);
            bool saved = false;
            config.Saved += (s, e) => saved = true;

            Exception error;
            Assert.True(config.TrySave(out error));
            Assert.True(saved);

            var file = XDocument.Load(configFile).Root;
            Assert.Equal("dark", (string)file.Element("mui").Attribute("theme"));
            Assert.NotEqual("04711", (string)file.Element("service").Attribute("password"));
            var again = new ConfigService();
            again.Load();
            Assert.Equal("04711", again.Service.Password);
            Assert.Equal(SelectionOptions.Stroke | SelectionOptions.Fill, again.Selection.Options);
            Assert.Equal(0xFFFF0000, again.Selection.Color);
        }

        internal class BuildEngine : IBuildEngine
        {
            public readonly List<string> Messages = new List<string>();
            public readonly List<string> Errors = new List<string>();

            public bool ContinueOnError { get { return false; } }
            public int LineNumberOfTaskNode { get { return 0; } }
            public int ColumnNumberOfTaskNode { get { return 0; } }
            public string ProjectFileOfTaskNode { get { return "test.proj"; } }

            public bool BuildProjectFile(string projectFileName, string[] targetNames, IDictionary globalProperties, IDictionary targetOutputs)
            {
                throw new NotSupportedException();
            }

            public void LogCustomEvent(CustomBuildEventArgs e) { }
            public void LogErrorEvent(BuildErrorEventArgs e) { Errors.Add(e.Message); }
            public void LogMessageEvent(BuildMessageEventArgs e) { Messages.Add(e.Message); }
            public void LogWarningEvent(BuildWarningEventArgs e) { Messages.Add(e.Message); }
        }
    }
}
