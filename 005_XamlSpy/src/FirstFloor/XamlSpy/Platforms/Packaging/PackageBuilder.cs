using System;
using System.IO;
using FirstFloor.XamlSpy.Configuration;
using FirstFloor.XamlSpy.IO;
using Ionic.Zip;

namespace FirstFloor.XamlSpy.Platforms.Packaging {
    /// <summary>
    /// What goes into a rebuilt package: the platform's agent, where the spy is to run in the app.
    /// </summary>
    public class PackageBuilderSettings {
        /// <summary>
        /// The agent's assembly of a platform: FirstFloor.XamlSpy.dll in the platform's folder beside
        /// this assembly (Silverlight\FirstFloor.XamlSpy.dll).
        /// </summary>
        public const string AgentAssemblyName = "FirstFloor.XamlSpy";

        public Platform Platform { get; private set; }

        public bool IncludeSpy { get; private set; }

        public string AgentAssemblyPath { get; private set; }

        public static PackageBuilderSettings Create(Config config, Platform platform, bool includeSpy) {
            if (config == null)
                throw new ArgumentNullException("config");
            string folder = Path.GetDirectoryName(typeof(PackageBuilderSettings).Assembly.Location);
            return new PackageBuilderSettings {
                Platform = platform,
                IncludeSpy = includeSpy,
                AgentAssemblyPath = Path.Combine(folder, platform.ToString(), AgentAssemblyName + ".dll")
            };
        }
    }

    /// <summary>
    /// Writes a package anew: its files, and its manifest with the agent's assembly part added where
    /// the settings include the spy and the agent's assembly is there.
    /// </summary>
    public class PackageBuilder {
        private readonly Package package;

        public PackageBuilder(Package package) {
            if (package == null)
                throw new ArgumentNullException("package");
            this.package = package;
        }

        public void Save(PackageBuilderSettings settings, string destination) {
            if (settings == null)
                throw new ArgumentNullException("settings");
            var manifest = AppManifest.ReadFrom(this.package, true);
            bool addAgent = settings.IncludeSpy && File.Exists(settings.AgentAssemblyPath);
            if (addAgent)
                manifest.AddAssemblyPart(PackageBuilderSettings.AgentAssemblyName);

            IOUtility.EnsureParentFolderExists(destination);
            using (var source = ZipFile.Read(this.package.Source.LocalPath))
            using (var target = new ZipFile()) {
                foreach (var entry in source) {
                    if (entry.IsDirectory || string.Equals(entry.FileName, AppManifest.ManifestFileName, StringComparison.OrdinalIgnoreCase))
                        continue;
                    var data = new MemoryStream();
                    entry.Extract(data);
                    target.AddEntry(entry.FileName, data.ToArray());
                }
                target.AddEntry(AppManifest.ManifestFileName, manifest.ToByteArray());
                if (addAgent)
                    target.AddEntry(PackageBuilderSettings.AgentAssemblyName + ".dll", File.ReadAllBytes(settings.AgentAssemblyPath));
                target.Save(destination);
            }
        }
    }
}
