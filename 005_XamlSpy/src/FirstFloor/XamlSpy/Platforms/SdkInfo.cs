using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using FirstFloor.XamlSpy.Win32;

namespace FirstFloor.XamlSpy.Platforms {
    /// <summary>
    /// Utilities for accessing various SDK installation paths.
    /// </summary>
    public static class SdkInfo {
        /// <summary>
        /// Filled once when the class is first used, so an SDK installed or removed later is not
        /// seen until the process restarts. The order is newest first, 8.1 down to 7.0.
        /// </summary>
        private static readonly Version[] installedPhoneVersions = GetInstalledPhoneVersions().ToArray();
        /// <summary>
        /// Gets the installed Windows Phone versions.
        /// </summary>
        public static Version[] InstalledPhoneVersions {
            get {
                return installedPhoneVersions;
            }
        }
        /// <summary>
        /// Gets the Silverlight SDK install path.
        /// </summary>
        /// <param name="version">The version.</param>
        /// <returns></returns>
        public static string GetSilverlightSdkInstallPath(Version version) {
            if (version == null) {
                return null;
            }
            // Only the major version is used, so Silverlight 5.1 looks up the "v5.0" subkey. The
            // format has no culture, but a plain integer renders the same in every culture.
            return GetSilverlightSdkInstallPath(string.Format(@"v{0}.0", version.Major), @"InstallDir");
        }
        /// <summary>
        /// Gets the installation path for the Silverlight Reference Assemblies Path.
        /// </summary>
        /// <param name="version">The version.</param>
        /// <returns></returns>
        public static string GetSilverlightReferenceAssembliesPath(Version version) {
            if (version == null) {
                return null;
            }
            return GetSilverlightSdkInstallPath(string.Format(@"v{0}.0", version.Major), @"RefAssembly");
        }
        /// <summary>
        /// Gets the Windows Phone SDK install path.
        /// </summary>
        /// <param name="majorVersion">The major version.</param>
        /// <param name="minorVersion">The minor version.</param>
        /// <returns></returns>
        public static string GetWindowsPhoneSdkInstallPath(int majorVersion, int minorVersion) {
            // Invariant culture keeps the subkey as "v8.0" and not a localized form. For example,
            // (7, 1) gives "v7.1".
            return GetSilverlightSdkInstallPath(string.Format(CultureInfo.InvariantCulture, @"v{0}.{1}", majorVersion, minorVersion), @"InstallDir");
        }
        /// <summary>
        /// Gets the Windows Phone SDK install path.
        /// </summary>
        /// <returns></returns>
        public static string GetWindowsPhoneApp81SdkInstallPath() {
            // This reads the "v8.1" subkey, which also backs GetWindowsPhoneSdkInstallPath(8, 1),
            // but a different value name.
            return GetSilverlightSdkInstallPath(@"v8.1", @"InstallationFolder");
        }
        /// <summary>
        /// Gets the Windows Phone Reference Assemblies path.
        /// </summary>
        /// <param name="majorVersion">The major version.</param>
        /// <param name="minorVersion">The minor version.</param>
        /// <returns></returns>
        public static string GetWindowsPhoneReferenceAssembliesPath(int majorVersion, int minorVersion) {
            string path;
            // Version 7 SDKs keep their reference assemblies under Toolkit\Redist, and later
            // versions under a ".LocalBuild" subkey. For example, (8, 0) gives "Microsoft
            // SDKs\Windows Phone\v8.0.LocalBuild".
            if (majorVersion == 7) {
                path = string.Format(CultureInfo.InvariantCulture, @"Microsoft SDKs\Windows Phone\v{0}.{1}\Toolkit\Redist", majorVersion, minorVersion);
            } else {
                path = string.Format(CultureInfo.InvariantCulture, @"Microsoft SDKs\Windows Phone\v{0}.{1}.LocalBuild", majorVersion, minorVersion);
            }
            // A null value name reads the key's default value.
            return GetSilverlightSdkInstallPath(path, null);
        }
        /// <summary>
        /// Gets the path to the .NET Framework 4.0 Reference Assemblies.
        /// </summary>
        /// <returns></returns>
        public static string GetNetFramework40ReferenceAssembliesPath() {
            // The path is only returned if the directory exists, and null otherwise.
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), @"Reference Assemblies\Microsoft\Framework\.NETFramework\v4.0");
            if (Directory.Exists(path)) {
                return path;
            }
            return null;
        }
        /// <summary>
        /// Gets the root path of the Windows 8/8.1 kits, if installed.
        /// </summary>
        /// <returns>The root path.</returns>
        public static string GetWindows8KitsRootPath() {
            return GetSilverlightSdkInstallPath(@"v8.0", @"InstallationFolder");
        }
        /// <summary>
        /// Gets the root path of the Windows 8.1 or later kits, if installed.
        /// </summary>
        /// <returns>The root path.</returns>
        public static string GetWindows81KitsRootPath() {
            // This reads the v8.0 subkey with a different value name than GetWindows8KitsRootPath.
            return GetSilverlightSdkInstallPath(@"v8.0", @"InstallationFolderPreviousWin81");
        }
        /// <summary>
        /// A version counts as installed only when its registry entry names a directory that exists
        /// on disk.
        /// </summary>
        private static IEnumerable<Version> GetInstalledPhoneVersions() {
            if (GetWindowsPhoneSdkInstallPath(8, 1) != null) {
                yield return new Version(8, 1);
            }
            if (GetWindowsPhoneSdkInstallPath(8, 0) != null) {
                yield return new Version(8, 0);
            }
            if (GetWindowsPhoneSdkInstallPath(7, 1) != null) {
                yield return new Version(7, 1);
            }
            if (GetWindowsPhoneSdkInstallPath(7, 0) != null) {
                yield return new Version(7, 0);
            }
        }
        /// <summary>
        /// Gets the Silverlight SDK install path.
        /// </summary>
        /// <returns></returns>
        private static string GetSilverlightSdkInstallPath(string subkey, string value) {
            string path;
            using (RegistryKey key = RegistryUtility.OpenLocalMachine32()) {
                if (RegistryUtility.TryGetValue(key, subkey, value, out path, true)) {
                    if (Directory.Exists(path)) {
                        return path;
                    }
                }
            }
            return null;
        }
    }
}
