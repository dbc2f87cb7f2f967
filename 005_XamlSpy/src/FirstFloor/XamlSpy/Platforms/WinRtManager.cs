using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using Microsoft.Win32;
using FirstFloor.XamlSpy.Win32;
using FirstFloor.XamlSpy.Platforms.Packaging;
using System.Linq;

namespace FirstFloor.XamlSpy.Platforms {
    [Export(typeof(AppManager))]
    /// <summary>
    /// App manager for WinRT apps.
    /// </summary>
    public class WinRtManager : AppManager {
        /// <summary>
        /// Initializes a new instance of the <see cref="WinRtManager"/> class.
        /// </summary>
        public WinRtManager()
            : base(Platform.WinRt) {
            this.Capabilities = AppManagerCapabilities.QueryInstalledApps;
        }

        /// <summary>
        /// Gets all installed apps.
        /// </summary>
        /// <returns>The installed apps.</returns>
        private IEnumerable<AppInfo> GetWinRtInstalledApps(RegistryKey packageKey, RegistryKey appKey) {
            foreach (string packageId in appKey.GetSubKeyNames()) {
                using (RegistryKey packageSubKey = appKey.OpenSubKey(packageId)) {
                    foreach (string appPackage in packageSubKey.GetSubKeyNames()) {
                        string manifestCacheKey;
                        if (RegistryUtility.TryGetValue(packageKey, appPackage, @"PackageManifestCache", out manifestCacheKey, false)) {
                            AppxManifest manifest = AppxManifest.Read(manifestCacheKey, appPackage, packageId);
                            if (manifest != null) {
                                foreach (AppInfo app in manifest.GetApps()) {
                                    yield return app;
                                }
                                break;
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Gets all installed apps.
        /// </summary>
        /// <returns>The installed apps.</returns>
        public override IEnumerable<AppInfo> GetInstalledApps() {
            using (RegistryKey appKey = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\AppModel\Repository\Packages", false)) {
                using (RegistryKey packageKey = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\AppModel\Repository\PackageManifests", false)) {
                    if (appKey != null && packageKey != null) {
                        // ToArray runs the enumeration while both registry keys are still open.
                        // Returning a lazy sequence would read keys that have already been
                        // disposed.
                        return this.GetWinRtInstalledApps(packageKey, appKey).ToArray();
                    }
                }
            }
            // Returns null, not an empty sequence, when either repository key is missing. Callers
            // must check for this.
            return null;
        }
        /// <summary>
        /// Determines whether the app can be activated.
        /// </summary>
        /// <param name="app">The app to activate.</param>
        /// <param name="enableSpy">Whether spy should be enabled when launching the application.</param>
        /// <returns>Whether the app can be activated.</returns>
        public override bool CanActivate(AppInfo app, bool enableSpy) {
            this.VerifyValidApp(app);
            // Apps of this kind can only be launched without the spy.
            return !enableSpy;
        }
        /// <summary>
        /// Activates the specified app and enables the spy.
        /// </summary>
        /// <param name="app">The app.</param>
        /// <param name="enableSpy">Whether spy should be enabled when launching the application.</param>
        /// <param name="monitor">The task monitor (optional).</param>
        /// <returns>The result of the activation.</returns>
        protected override ActivatedAppInfo ActivateApp(AppInfo app, bool enableSpy, ITaskMonitor monitor) {
            if (enableSpy) {
                throw new NotSupportedException("Cannot use the spy to test WinRT apps. This will be available in a future release.");
            }
            string applicationId = app.FamilyId;
            // With no AppId, the bare FamilyId is passed on. Otherwise the string has the form
            // "shell:appsfolder\family!app".
            if (!string.IsNullOrEmpty(app.AppId)) {
                applicationId = string.Format(CultureInfo.InvariantCulture, @"shell:appsfolder\{0}!{1}", app.FamilyId, app.AppId);
            }
            NativeMethods.LaunchMetroApplication(applicationId);
            return app.CreateActivatedApp(false);
        }
    }
}
