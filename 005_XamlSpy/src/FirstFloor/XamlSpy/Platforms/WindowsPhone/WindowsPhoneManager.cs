using System;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using FirstFloor.XamlSpy.IO;
using FirstFloor.XamlSpy.Platforms.Packaging;

namespace FirstFloor.XamlSpy.Platforms.WindowsPhone {
    /// <summary>
    /// App manager for Windows Phone apps (.xap): they are deployed to a device or emulator of the
    /// phone SDK and started there. The SDK is reached through WPTool (001) beside this assembly:
    /// "listdevices" lists its platforms and devices, "launchapp" installs and starts an app.
    /// </summary>
    [Export(typeof(AppManager))]
    public class WindowsPhoneManager : AppManager {
        public const string ToolFileName = "WPTool.exe";

        private WindowsPhoneDevice[] devices;

        public WindowsPhoneManager()
            : base(Platform.WindowsPhone) {
            this.Capabilities = AppManagerCapabilities.LoadFromDisk;
        }

        public override string FileDialogFilter {
            get { return "Windows Phone apps (*.xap)|*.xap"; }
        }

        /// <summary>
        /// The devices and emulators of the SDK's phone platforms.
        /// </summary>
        public WindowsPhoneDevice[] GetDevices() {
            var platforms = XDocument.Parse(RunTool("listdevices")).Root.Elements("platform").Select(p => {
                var platform = new WindowsPhonePlatform();
                platform.SetId((string)p.Attribute("id"));
                platform.SetName((string)p.Attribute("name"));
                platform.SetDevices(p.Descendants("device").Select(d => {
                    var device = new WindowsPhoneDevice();
                    device.SetId((string)d.Attribute("id"));
                    device.SetName((string)d.Attribute("name"));
                    device.SetIsEmulator(string.Equals((string)d.Attribute("isEmulator"), "True", StringComparison.OrdinalIgnoreCase));
                    device.SetPlatform(platform);
                    return device;
                }).ToArray());
                return platform;
            });
            this.devices = platforms.Where(p => p.IsSupportedPhonePlatform()).SelectMany(p => p.Devices).ToArray();
            return this.devices;
        }

        /// <summary>
        /// The device apps are deployed to, of those listed last: the one the settings name, else the
        /// first phone, else the first emulator; null where there is none.
        /// </summary>
        public WindowsPhoneDevice GetDefaultDevice() {
            var listed = this.devices ?? GetDevices();
            var target = this.Config.Phone.TargetDevice;
            return listed.FirstOrDefault(d => d.Id == target) ?? listed.FirstOrDefault(d => !d.IsEmulator) ?? listed.FirstOrDefault();
        }

        public override AppInfo LoadFromDisk(string filePath) {
            var manifest = WMAppManifest.ReadFrom(Package.Create(filePath), true);
            return new AppInfo {
                AppId = manifest.ProductId.ToString("B"),
                Name = Path.GetFileNameWithoutExtension(filePath),
                AppType = AppTypes.WindowsPhone,
                Platform = Platform.WindowsPhone,
                Source = new Uri(filePath)
            };
        }

        public override bool CanActivate(AppInfo app, bool enableSpy) {
            this.VerifyValidApp(app);
            return app.Source != null && app.Source.IsFile;
        }

        /// <summary>
        /// Installs the app on the default device and starts it. With the spy the package is written
        /// anew first, with the agent where it is there (WindowsPhone\FirstFloor.XamlSpy.dll).
        /// </summary>
        protected override ActivatedAppInfo ActivateApp(AppInfo app, bool enableSpy, ITaskMonitor monitor) {
            var device = GetDefaultDevice();
            if (device == null) {
                throw new InvalidOperationException("No Windows Phone device or emulator is installed.");
            }
            string xapPath = app.Source.LocalPath;
            if (enableSpy) {
                monitor.ReportProgress(0.3, "Preparing the application for launch...");
                string destination = DiskStorage.RootStorage.GetFullPath(DiskStorage.RootStorage.GetNewName(Path.GetFileName(xapPath)));
                new PackageBuilder(Package.Create(xapPath)).Save(PackageBuilderSettings.Create(this.Config, Platform.WindowsPhone, true), destination);
                xapPath = destination;
            }
            monitor.Token.ThrowIfCancellationRequested();
            monitor.ReportProgress(0.6, "Deploying the application to {0}...", device.Name);
            RunTool("launchapp", device.Id, xapPath);
            return app.CreateActivatedApp(enableSpy);
        }

        /// <summary>
        /// Runs WPTool with the arguments and returns what it wrote; it fails with the message the
        /// tool wrote where it fails.
        /// </summary>
        private static string RunTool(params string[] args) {
            // where the assembly was loaded from (a shadow copy of it lies elsewhere)
            string folder = Path.GetDirectoryName(new Uri(typeof(WindowsPhoneManager).Assembly.CodeBase).LocalPath);
            var info = new ProcessStartInfo(Path.Combine(folder, ToolFileName),
                string.Join(" ", args.Select(a => "\"" + a + "\""))) {
                UseShellExecute = false,
                CreateNoWindow = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            using (var process = Process.Start(info)) {
                var error = process.StandardError.ReadToEndAsync();
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                if (process.ExitCode != 0) {
                    throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "{0}: {1}", ToolFileName, error.Result));
                }
                return output;
            }
        }
    }
}
