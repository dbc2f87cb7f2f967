using System;
using System.IO;

namespace FirstFloor.XamlSpy.Platforms {
    /// <summary>
    /// An app an app manager found: installed on this machine or loaded from a file.
    /// </summary>
    public class AppInfo {
        /// <summary>
        /// A Silverlight app that runs in the browser (a .xap, a web page).
        /// </summary>
        public const string SilverlightLightApp = AppTypes.SilverlightInBrowser;

        /// <summary>
        /// A Silverlight app installed out of the browser (unpacked in the user's Silverlight apps).
        /// </summary>
        public const string SilverlightUnpackedApp = AppTypes.SilverlightOutOfBrowser;

        public string AppId { get; set; }

        public string AppType { get; set; }

        public string Architecture { get; set; }

        public string Description { get; set; }

        public string FamilyId { get; set; }

        public AppIcon Icon { get; set; }

        public string Name { get; set; }

        public Platform Platform { get; set; }

        public Version PlatformVersion { get; set; }

        public Uri Source { get; set; }

        /// <summary>
        /// The platform's version as major.minor ("5.1", "8.1"), by which apps are grouped.
        /// </summary>
        public Version PlatformVersionNumber {
            get { return this.PlatformVersion == null ? null : new Version(this.PlatformVersion.Major, this.PlatformVersion.Minor); }
        }

        /// <summary>
        /// The version of the framework the app needs: the platform's, as no app here names another.
        /// </summary>
        public string Framework {
            get { return this.PlatformVersionNumber == null ? null : this.PlatformVersionNumber.ToString(); }
        }

        /// <summary>
        /// A Windows Store app installed from elsewhere than the store (not under WindowsApps).
        /// </summary>
        public bool IsSideloaded() {
            return this.Platform == Platform.WinRt && this.Source != null && this.Source.IsFile
                && this.Source.LocalPath.IndexOf(@"\WindowsApps\", StringComparison.OrdinalIgnoreCase) == -1;
        }

        /// <summary>
        /// The folder of a Windows Store app's storage on disk: "Installed" (its package),
        /// "LocalState", "RoamingState", "TempState"..., where it exists.
        /// </summary>
        public bool TryGetStorageLocalPath(string name, out string path) {
            path = null;
            if (this.Platform != Platform.WinRt || this.Source == null || !this.Source.IsFile)
                return false;
            if (name == "Installed") {
                path = this.Source.LocalPath;
            } else if (this.FamilyId != null) {
                path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Packages", this.FamilyId, name);
            }
            return path != null && Directory.Exists(path);
        }

        /// <summary>
        /// The app as started, with or without the spy attached.
        /// </summary>
        public ActivatedAppInfo CreateActivatedApp(bool isAttached) {
            return new ActivatedAppInfo(this, isAttached);
        }
    }
}
