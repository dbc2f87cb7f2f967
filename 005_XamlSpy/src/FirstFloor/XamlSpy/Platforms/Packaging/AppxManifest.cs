/*
 * Reads AppxManifest.xml from an installed app folder and turns each Application entry into an
 * AppInfo with name, description, app type, platform version, architecture and icon. Read loads
 * the file and stores the package id and family name. ExpandString combines these with the
 * Identity name to resolve "ms-resource:" strings through ShellApi. GetApps is an iterator, so
 * nothing is read until it is enumerated. It reads the target device family once, then yields one
 * AppInfo per Application that has VisualElements. Icon bytes come from the first candidate file
 * that exists under the root folder. The app type comes from inspecting the executable and the
 * folder contents.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Xml.Linq;

namespace FirstFloor.XamlSpy.Platforms.Packaging {
    using Win32;

    /// <summary>
    /// Represents the AppxManifest.xml file.
    /// </summary>
    public class AppxManifest : ManifestBase {
        public const string ManifestFileName = "AppxManifest.xml";

        /// <summary>
        /// These names use only the 2010 appx namespace; GetApps also tries the 2013 namespace for
        /// VisualElements.
        /// </summary>
        static readonly XName PropertiesNode = XName.Get("Properties", "http://schemas.microsoft.com/appx/2010/manifest");
        static readonly XName DependenciesNode = XName.Get("Dependencies", "http://schemas.microsoft.com/appx/2010/manifest");
        static readonly XName TargetDeviceFamilyNode = XName.Get("TargetDeviceFamily", "http://schemas.microsoft.com/appx/2010/manifest");
        static readonly XName VisualElementsNode = XName.Get("VisualElements", "http://schemas.microsoft.com/appx/2010/manifest");
        static readonly XName ApplicationsNode = XName.Get("Applications", "http://schemas.microsoft.com/appx/2010/manifest");
        static readonly XName ApplicationNode = XName.Get("Application", "http://schemas.microsoft.com/appx/2010/manifest");

        readonly string packageId;
        readonly string familyName;
        readonly string packageName;
        readonly string architecture;
        readonly string rootFolder;

        AppxManifest(XDocument document, string packageId, string familyName, string rootFolder)
            : base(document, ManifestFileName) {
            this.packageId = packageId;
            this.familyName = familyName;
            this.rootFolder = rootFolder;
            // packageName and architecture are set only when a Properties element exists;
            // otherwise both stay null.
            var props = Document.Root.Element(PropertiesNode);
            if(props != null) {
                var identity = Document.Root.Element(XName.Get("Identity", "http://schemas.microsoft.com/appx/2010/manifest"));
                packageName = identity != null ? (string)identity.Attribute("Name") : null;
                architecture = (string)props.Attribute(XName.Get("ProcessorArchitecture"));
            }
        }

        public string RootFolder {
            get { return rootFolder; }
        }

        string ExpandString(string text) {
            if(text != null && text.StartsWith("ms-resource:")) {
                var value = text.Substring(12);
                if(value.StartsWith("//"))
                    value = value.Substring(2);
                if(!value.StartsWith("Resources"))
                    value = string.Format(CultureInfo.InvariantCulture, "Resources/{0}", value);
                string expanded;
                // Builds "@{packageId? ms-resource://packageName/Resources/...}". When the lookup fails, the
                // original ms-resource text is returned unchanged.
                if(ShellApi.TryLoadIndirectString(string.Format(CultureInfo.InvariantCulture, "@{{{0}? ms-resource://{1}/{2}}}", packageId, packageName, value), out expanded))
                    text = expanded;
            }
            return text;
        }

        string GetScaledImageFileName(string file) {
            // For example, "Assets\Logo.png" gives "Assets\Logo.scale-100.png".
            return string.Format(CultureInfo.InvariantCulture, @"{0}\{1}.scale-100{2}", Path.GetDirectoryName(file), Path.GetFileNameWithoutExtension(file), Path.GetExtension(file));
        }

        string GetTargetSizedPngFileName(string file) {
            // Keeps the full file name including its extension: "Assets\Logo.png" gives
            // "Assets\Logo.png_targetsize_256_altform-colorstrong.png".
            return string.Format(CultureInfo.InvariantCulture, @"{0}\{1}_targetsize_256_altform-colorstrong.png", Path.GetDirectoryName(file), Path.GetFileName(file));
        }

        /// <summary>
        /// The yield order sets priority, because GetIconData takes the first candidate that
        /// exists.
        /// </summary>
        IEnumerable<string> GetIconFiles(string file) {
            yield return Path.Combine(rootFolder, file);
            yield return Path.Combine(rootFolder, GetScaledImageFileName(file));
            yield return Path.Combine(rootFolder, GetTargetSizedPngFileName(file));
        
            var resourcesFolder = Path.Combine(rootFolder, "Resources");
            yield return Path.Combine(resourcesFolder, file);
            yield return Path.Combine(resourcesFolder, GetScaledImageFileName(file));
        }

        byte[] GetIconData(string file) {
            if(file != null) {
                try {
                    // The lazy chain reads only the first existing file. Any read error is
                    // swallowed and gives null, like a missing or null logo.
                    return GetIconFiles(file).Where(File.Exists).Select(File.ReadAllBytes).FirstOrDefault();
                } catch(Exception) { }
            }
            return null;
        }

        Color GetIconBackground(string color) {
            // A null or empty color gives Transparent; otherwise ColorConverter parses it, for
            // example "#FF0000", and throws on text it cannot parse.
            return string.IsNullOrEmpty(color) ? Colors.Transparent : (Color)ColorConverter.ConvertFromString(color);
        }

        string GetAppType(XElement app) {
            // Checked first: an ActivatableClass attribute gives "WinRT" without looking at any
            // files.
            if(app.Attribute("ActivatableClass") != null)
                return "WinRT";
            
            var entry = (string)app.Attribute("Executable");
            // If there is no Executable attribute or the file does not exist, the type is null.
            if(entry != null) {
                var file = Path.Combine(rootFolder, entry);
                if(File.Exists(file)) {
                    var appinfo = ExecutableInfo.GetVersionInfo(file);
                    if(appinfo != null && appinfo.IsDotNetApplication())
                        return "Silverlight";
                    // A non-.NET executable counts as "Unsupported" if the root folder's top level
                    // has any .winmd or .xbf file, and as "Native" otherwise.
                    if(Directory.GetFiles(rootFolder, "*.winmd", SearchOption.TopDirectoryOnly).Length != 0 || Directory.GetFiles(rootFolder, "*.xbf", SearchOption.TopDirectoryOnly).Length != 0)
                        return "Unsupported";
                    return "Native";
                }
            }
            return null;
        }

        /// <summary>
        /// Runs lazily, so parse or file errors appear while enumerating, not when GetApps is
        /// called.
        /// </summary>
        public IEnumerable<AppInfo> GetApps() {
            string appName = null;
            var visualElements = Document.Root.Element(VisualElementsNode);
            if(visualElements != null) {
                var displayName = visualElements.Element(XName.Get("DisplayName", "http://schemas.microsoft.com/appx/2010/manifest"));
                if(displayName != null)
                    appName = ExpandString(displayName.Value);
            }
            Version platformVersion = null;
            var dependencies = Document.Root.Element(DependenciesNode);
            if(dependencies != null) {
                var targetDeviceFamily = dependencies.Element(TargetDeviceFamilyNode);
                if(targetDeviceFamily != null)
                    platformVersion = new Version(targetDeviceFamily.Value);
                if(platformVersion != (Version)null && platformVersion.Major == 6) {
                    // map Windows 8 (6.2) to 8.0 and Windows 8.1 (6.3) to 8.1
                    if(platformVersion.Minor == 2)
                        platformVersion = new Version(8, 0);
                    else if(platformVersion.Minor == 3)
                        platformVersion = new Version(8, 1);
                }
            }
            var applications = Document.Root.Element(ApplicationsNode);
            if(applications != null) {
                // Counted before the loop, so the ShortName fallback below knows whether the
                // package has more than one application.
                var count = applications.Elements(ApplicationNode).Count();
                foreach(var application in applications.Elements(ApplicationNode)) {
                    var visual = application.Element(XName.Get("VisualElements", "http://schemas.microsoft.com/appx/2010/manifest"));
                    if(visual == null)
                        visual = application.Element(XName.Get("VisualElements", "http://schemas.microsoft.com/appx/2013/manifest"));
                    // An Application with VisualElements in neither namespace is skipped and
                    // yields nothing.
                    if(visual == null)
                        continue;
                    var color = ExpandString((string)visual.Attribute("BackgroundColor"));
                    if(count > 1 || appName == null) {
                        appName = ExpandString((string)visual.Attribute("ShortName")) ?? appName;
                    }
                    // The icon lookup uses the logo named in the visual elements as its file path,
                    // relative to the root.
                    yield return new AppInfo {
                        Name = ExpandString((string)visual.Attribute("DisplayName")),
                        Description = ExpandString((string)visual.Attribute("Description")),
                        Source = new Uri(rootFolder),
                        AppId = (string)application.Attribute("Id"),
                        AppType = GetAppType(application),
                        FamilyId = familyName,
                        Platform = Platform.WinRt,
                        PlatformVersion = platformVersion,
                        Architecture = architecture,
                        Icon = new AppIcon {
                            IconData = GetIconData((string)visual.Attribute("Logo") ?? (string)visual.Attribute("Square150x150Logo")),
                            IconBackground = GetIconBackground(color)
                        }
                    };
                }
            }
        }

        /// <summary>
        /// Reads an AppxManifest.xml file from the specified root folder.
        /// </summary>
        public static AppxManifest Read(string rootFolder, string packageId = null, string familyName = null) {
            // Returns null when the file is absent; malformed XML throws from XDocument.Load.
            var manifestPath = Path.Combine(rootFolder, AppxManifest.ManifestFileName);
            if(File.Exists(manifestPath))
                return new AppxManifest(XDocument.Load(manifestPath), packageId, familyName, rootFolder);
            return null;
        }
    }
}
