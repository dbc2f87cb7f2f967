using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace FirstFloor.XamlSpy.Platforms {
    public class BuildInfo {

        /// <summary>
        /// Filled by the static initializer, so a missing resource or a malformed attribute fails
        /// the type's initialization on first use.
        /// </summary>
        static BuildInfo[] builds = Build();

        static BuildInfo[] Build() {
            // The name must match the embedded resource name exactly.
            using (var stream = typeof(BuildInfo).Assembly.GetManifestResourceStream("Builds.xml"))
                return XDocument.Load(stream).Root.Elements("Platform").SelectMany(p => p.Elements("Build"), (p, b) => {
                    var result = new BuildInfo();
                    result.SetPlatform(ParsePlatform((string)p.Attribute("Name")));
                    result.SetName((string)b.Attribute("Name"));
                    // Version is required: new Version throws on missing or malformed text.
                    result.SetVersion(new Version((string)b.Attribute("Version")));
                    // Missing optional attributes default to DateTime.MinValue for Date and to
                    // false for each flag.
                    result.SetDate((DateTime?)b.Attribute("Date") ?? DateTime.MinValue);
                    result.SetIsRelease((bool?)b.Attribute("IsRelease") ?? false);
                    result.SetIsApplicationSupported((bool?)b.Attribute("IsApplicationSupported") ?? false);
                    result.SetIsInstallationSupported((bool?)b.Attribute("IsInstallationSupported") ?? false);
                    // Catalog entries are always marked known; only FromUnknownVersion creates
                    // entries marked unknown.
                    result.SetIsKnownBuild(true);
                    result.SetUrl(ParseUri((string)b.Attribute("Url")));
                    return result;
                }).ToArray();
        }

        static Platform ParsePlatform(string platform) {
            // Throws for any name that is not a Platform member.
            return (Platform) Enum.Parse(typeof(Platform), platform);
        }

        static Uri ParseUri(string uri) {
            // A missing or empty Url gives null instead of an exception.
            return string.IsNullOrEmpty(uri) ? null : new Uri(uri);
        }

        public static IEnumerable<BuildInfo> Builds {
            get { return builds; }
        }

        public Platform Platform { get; private set; }

        void SetPlatform(Platform value) {
            Platform = value;
        }

        public string Name { get; private set; }

        void SetName(string value) {
            Name = value;
        }

        public Version Version { get; private set; }

        void SetVersion(Version value) {
            Version = value;
        }

        public DateTime Date { get; private set; }

        void SetDate(DateTime value) {
            Date = value;
        }

        public bool IsRelease { get; private set; }

        void SetIsRelease(bool value) {
            IsRelease = value;
        }

        public bool IsApplicationSupported { get; private set; }

        void SetIsApplicationSupported(bool value) {
            IsApplicationSupported = value;
        }

        public bool IsInstallationSupported { get; private set; }

        void SetIsInstallationSupported(bool value) {
            IsInstallationSupported = value;
        }

        public bool IsKnownBuild { get; private set; }

        void SetIsKnownBuild(bool value) {
            IsKnownBuild = value;
        }

        public Uri Url { get; private set; }

        void SetUrl(Uri value) {
            Url = value;
        }

        public override string ToString() {
            // Unknown builds already carry platform and version in Name (see FromUnknownVersion),
            // so only Name is shown for them.
            return IsKnownBuild ? string.Format("{0} {1}", Name, Version) : Name;
        }

        public BuildInfo Copy() {
            var result = new BuildInfo();
            result.SetDate(Date);
            result.SetIsApplicationSupported(IsApplicationSupported);
            result.SetIsInstallationSupported(IsInstallationSupported);
            result.SetIsKnownBuild(IsKnownBuild);
            result.SetIsRelease(IsRelease);
            result.SetName(Name);
            result.SetPlatform(Platform);
            result.SetUrl(Url);
            result.SetVersion(Version);
            return result;
        }

        static BuildInfo FromUnknownVersion(Platform platform, Version version) {
            var result = new BuildInfo();
            result.SetPlatform(platform);
            // For example, platform Wpf with version 4.5.1 gives the name "Wpf 4.5.1".
            result.SetName(string.Format("{0} {1}", platform, version));
            result.SetDate(DateTime.MinValue);
            result.SetIsApplicationSupported(true);
            result.SetIsInstallationSupported(true);
            result.SetIsKnownBuild(false);
            result.SetIsRelease(false);
            result.SetVersion(version);
            return result;
        }

        public static BuildInfo FromVersion(Platform platform, string version) {
            return FromVersion(platform, new Version(version));
        }

        public static BuildInfo FromVersion(Platform platform, Version version) {
            // The first match in resource order wins. Release entries also match through
            // VersionComparer.Equals, not only by exact equality.
            var result = builds.FirstOrDefault(p => p.Platform == platform && (p.Version == version || p.IsRelease && VersionComparer.Equals(version, p.Version)));
            if (result == null) {
                if (IsPreBeta(platform, version)) {
                    // Version equality compares all four parts, so this matches only an entry
                    // whose Version attribute has four parts; Version("4.0") has Build and
                    // Revision of -1.
                    result = builds.FirstOrDefault(p => p.Platform == Platform.Wpf && p.Version == new Version(4, 0, 0, 0));
                    if (result != null) {
                        result = result.Copy();
                        result.SetVersion(version);
                    }
                }
                if (result == null)
                    result = FromUnknownVersion(platform, version);
            }
            return result;
        }

        static bool IsPreBeta(Platform platform, Version version) {
            // Revision is ignored, so any WPF 4.0.30319.x version qualifies.
            return platform == Platform.Wpf && version.Major == 4 && version.Minor == 0 && version.Build == 30319;
        }
    }
}
