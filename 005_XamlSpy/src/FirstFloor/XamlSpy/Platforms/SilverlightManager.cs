using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.XPath;
using FirstFloor.XamlSpy.IO;
using FirstFloor.XamlSpy.Platforms.Packaging;
using FirstFloor.XamlSpy.Text;

namespace FirstFloor.XamlSpy.Platforms {
    [Export(typeof(AppManager))]
    /// <summary>
    /// App manager for Silverlight apps.
    /// </summary>
    public class SilverlightManager : AppManager {
        /// <summary>
        /// Initializes a new instance of the <see cref="SilverlightManager"/> class.
        /// </summary>
        public SilverlightManager()
            : base(Platform.Silverlight) {
            this.Capabilities = AppManagerCapabilities.QueryInstalledApps | AppManagerCapabilities.LoadFromDisk;
        }
        public override string FileDialogFilter {
            get {
                return "Application packages (.xap)|*.xap|All files (*)|*";
            }
        }
        /// <summary>
        /// Gets whether a file is an out-of-browser application file.
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        private bool IsOutOfBrowserFile(string filePath) {
            // An app counts as out-of-browser when the installer metadata file sits next to the
            // package file.
            return File.Exists(Path.Combine(Path.GetDirectoryName(filePath), OutOfBrowserAppInstaller.InstallerFileName));
        }
        private bool TryQueryOob(string storagePath, out OutOfBrowserMetadata installer) {
            installer = null;
            string file = Path.Combine(storagePath, OutOfBrowserAppInstaller.InstallerFileName);
            if (File.Exists(file)) {
                installer = new OutOfBrowserMetadata(file);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Returns false when the app's Source carries the unpack marker, so apps this tool
        /// expanded for inspection are not listed again as installed apps. A missing Uri or Source
        /// also gives false.
        /// </summary>
        private bool TryQueryOob(string storagePath, out string applicationUri) {
            applicationUri = null;
            OutOfBrowserMetadata v;
            string uri;
            if (this.TryQueryOob(storagePath, out v)) {
                if (v.TryGetValue(OutOfBrowserAppInstaller.UriKey, out applicationUri)) {
                    if (v.TryGetValue("Source", out uri)) {
                        return !this.IsUnpackedSource(uri);
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Gets whether the specified source URI contains the unpack marker.
        /// </summary>
        /// <param name="uri"></param>
        /// <returns></returns>
        private bool IsUnpackedSource(string uri) {
            return uri != null && uri.Contains("__unpack=1");
        }
        /// <summary>
        /// Tries to read the largest icon of the out-of-browser app.
        /// </summary>
        /// <param name="package"></param>
        /// <param name="settings"></param>
        /// <returns></returns>
        private byte[] TryQueryOobIcon(Package package, OutOfBrowserSettings settings) {
            try {
                var iconSource = settings.Icons;
                if (iconSource != null) {
                    // The largest icon is picked by area. The sizes are multiplied as doubles so
                    // large widths and heights cannot overflow an int.
                    Icon icon = iconSource.OrderByDescending(i => (double)i.Size.Width * (double)i.Size.Height).FirstOrDefault();
                    if (icon != null) {
                        using (Stream input = package.OpenRead(icon.Source)) {
                            byte[] data = new byte[input.Length];
                            // A single Read call is assumed to fill the whole buffer.
                            input.Read(data, 0, data.Length);
                            return data;
                        }
                    }
                }
            } catch (Exception) {
            }
            return null;
        }
        private IEnumerable<AppInfo> ParseUnpackedApps(string installLocation) {
            if (Directory.Exists(installLocation)) {
                string[] subDirectories = Directory.GetDirectories(installLocation);
                foreach (string dir in subDirectories) {
                    string path = Path.Combine(dir, ExpandedAppManifest.FileName);
                    string uri;
                    if (File.Exists(path) && this.TryQueryOob(dir, out uri)) {
                        // TryParseManifest throws for unsupported runtime versions, so one such
                        // app ends the whole enumeration.
                        yield return TryParseManifest(path, uri);
                    }
                }
            }
        }
        private void RunOutOfBrowserApp(AppInfo app, Package package, bool enableSpy, ITaskMonitor monitor) {
            string uri;
            string processPath = Path.Combine(Path.GetDirectoryName(RuntimeInfo.Silverlight.BinFolder), "SilverlightOutOfBrowser.exe");
            // Without the spy, the installed app is started by its app ID, and no repackaging
            // happens.
            if (!enableSpy) {
                ProcessUtility.StartProcess(new ProcessStartData { FileName = processPath, Arguments = app.AppId });
                return;
            }
            string sourceDir = Path.GetDirectoryName(package.Source.LocalPath);
            OutOfBrowserMetadata v;
            if (!this.TryQueryOob(sourceDir, out v)) {
                throw new InvalidOperationException(@"Cannot find the out-of-browser installation file.");
            }
            uri = null;
            if (v.TryGetValue("Source", out uri)) {
                var u = new Uri(uri);
                if (!string.IsNullOrEmpty(u.Query)) {
                    uri += "&";
                } else {
                    uri += "?";
                }
                uri += "__unpack=1";
            } else {
                uri = package.Source.LocalPath;
            }
            // Cancellation is checked before the costly package rebuild and again before the
            // launch.
            monitor.Token.ThrowIfCancellationRequested();
            monitor.ReportProgress(0.5, @"Preparing the application for launch...");
            // The expanded package gets a fresh name under root storage each time, so earlier
            // launches are never overwritten.
            string destination = DiskStorage.RootStorage.GetFullPath(DiskStorage.RootStorage.GetNewName("Expanded OOB App"));
            PackageBuilder builder = new PackageBuilder(package);
            PackageBuilderSettings settings = PackageBuilderSettings.Create(this.Config, Platform.Silverlight, true);
            builder.Save(settings, destination);
            monitor.Token.ThrowIfCancellationRequested();
            monitor.ReportProgress(1, @"Launching the application...");
            // A short pause after reporting progress and before starting the process.
            Thread.Sleep(50);
            ProcessUtility.StartProcess(new ProcessStartData {
                FileName = processPath,
                Arguments = string.Format(CultureInfo.InvariantCulture, "\"{0}\" \"{1}\"", destination, uri)
            });
        }
        private static string LoadLauncher() {
            using (Stream s = typeof(SilverlightManager).Assembly.GetManifestResourceStream("FirstFloor.XamlSpy.Platforms.SilverlightAppLauncher.xml")) {
                using (StreamReader reader = new StreamReader(s)) {
                    return reader.ReadToEnd();
                }
            }
        }
        private void LaunchWithTemporaryTestPage(string source, AppManifest manifest) {
            Uri uri = new Uri(source);
            string html = LoadLauncher();
            // The launcher template's placeholders are filled by plain text replacement, with no
            // escaping.
            html = html.Replace("{$InitParams}", manifest.EntryPointAssembly);
            html = html.Replace("{$Source}", uri.AbsoluteUri);
            string path = DiskStorage.RootStorage.GetNewName("Silverlight App.htm");
            DiskStorage.RootStorage.WriteAllText(path, html);
            ProcessUtility.StartBrowser(DiskStorage.RootStorage.GetFullPath(path));
        }
        private AppInfo TryParseManifest(string filePath, string applicationUri) {
            Package package = Package.Create(filePath);
            AppManifest manifest = AppManifest.ReadFrom(package, true);
            bool isSupported = false;
            string entryPointAssembly = manifest.EntryPointAssembly;
            int majorVersion = manifest.RuntimeVersion.Major;
            int minorVersion = manifest.RuntimeVersion.Minor;
            // Only versions 3.0, 4.0, 5.0 and 5.1 are accepted. Anything else throws
            // ArgumentException.
            if (majorVersion == 3 || majorVersion == 4 || majorVersion == 5) {
                isSupported = (minorVersion == 0);
                if (majorVersion == 5 && minorVersion == 1) {
                    isSupported = true;
                }
            }
            if (!isSupported) {
                throw new ArgumentException(TextFormatter.Format(Components.SilverlightOnlySupportsVersions, manifest.RuntimeVersion));
            }
            string description = null;
            byte[] iconData = null;
            string appType = AppInfo.SilverlightLightApp;
            if (manifest.OutOfBrowserSettings != null) {
                entryPointAssembly = manifest.OutOfBrowserSettings.ShortName;
                description = manifest.OutOfBrowserSettings.Blurb;
                if (description != null) {
                    description = description.Trim();
                }
                iconData = this.TryQueryOobIcon(package, manifest.OutOfBrowserSettings);
                // An unpacked type is only set for apps found through installed metadata, which
                // means a non-null URI. Packages loaded from disk keep the light app type.
                if (applicationUri != null) {
                    appType = AppInfo.SilverlightUnpackedApp;
                }
            }
            return new AppInfo {
                AppId = applicationUri,
                AppType = appType,
                Architecture = null,
                Description = description, 
                FamilyId = null,
                Icon = AppIcon.CreateFromIconData(iconData),
                Name = entryPointAssembly,
                Platform = Platform.Silverlight,
                PlatformVersion = manifest.RuntimeVersion,
                Source = package.Source
            };
        }
        /// <summary>
        /// Gets all installed apps.
        /// </summary>
        /// <returns>The installed apps.</returns>
        public override IEnumerable<AppInfo> GetInstalledApps() {
            // The machine-wide ".Silverlight" folder is a sibling of the per-user local
            // application data folder.
            string folder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.None);
            string root = Path.GetDirectoryName(folder);
            string machineVariant = Path.Combine(root, ".Silverlight");
            foreach (AppInfo app in this.ParseUnpackedApps(Path.Combine(folder, @"Apps"))) {
                yield return app;
            }
            foreach (AppInfo app in ParseUnpackedApps(Path.Combine(machineVariant, @"Apps"))) {
                yield return app;
            }
        }
        /// <summary>
        /// Loads a file from disk and transforms it into an app.
        /// </summary>
        /// <param name="filePath">Absolute path to the file.</param>
        /// <returns>The application.</returns>
        public override AppInfo LoadFromDisk(string filePath) {
            if (Package.IsZipFile(filePath)) {
                return this.TryParseManifest(filePath, null);
            }
            // Files that are not zip packages, such as web pages, are treated as a Silverlight 5
            // app that opens in the browser.
            return new AppInfo {
                Name = Path.GetFileName(filePath),
                Source = new Uri(filePath),
                AppType = AppInfo.SilverlightLightApp,
                Platform = Platform.Silverlight,
                PlatformVersion = new Version(5, 0, 0, 0)
            };
        }
        /// <summary>
        /// Determines whether the app can be activated.
        /// </summary>
        /// <param name="app">The app to activate.</param>
        /// <param name="enableSpy">Whether spy should be enabled when launching the application.</param>
        /// <returns>Whether the app can be activated.</returns>
        public override bool CanActivate(AppInfo app, bool enableSpy) {
            this.VerifyValidApp(app);
            if (enableSpy) {
                // The spy cannot be enabled while browser mode is active.
                if (BrowserMode.Instance.IsEnabled) {
                    return false;
                }
            }
            return true;
        }
        protected override ActivatedAppInfo ActivateApp(AppInfo app, bool enableSpy, ITaskMonitor monitor) {
            if (app.Source.IsFile) {
                string filePath = app.Source.LocalPath;
                if (!File.Exists(filePath)) {
                    throw new FileNotFoundException(TextFormatter.Format(Components.ApplicationFileNotFound, filePath));
                }
                //  OOB apps on non-dev machines, must be launched via SilverlightOutOfBrowser.exe.
                if (Package.IsZipFile(filePath)) {
                    Package package = Package.Create(filePath);
                    AppManifest manifest = AppManifest.ReadFrom(package, true);
                    if (manifest.OutOfBrowserSettings != null) {
                        // An OOB manifest with no installer file beside it is launched through a
                        // test page like any in-browser app.
                        if (this.IsOutOfBrowserFile(filePath)) {
                            RunOutOfBrowserApp(app, package, enableSpy, monitor);
                        } else {
                            this.LaunchWithTemporaryTestPage(filePath, manifest);
                        }
                    } else {
                        this.LaunchWithTemporaryTestPage(filePath, manifest);
                    }
                } else {
                    ProcessUtility.StartBrowser(filePath);
                }
            } else {
                // Non-file sources are opened by their original string, so the URI is not
                // normalized.
                ProcessUtility.StartBrowser(app.Source.OriginalString);
            }
            return app.CreateActivatedApp(enableSpy);
        }
    }
}
