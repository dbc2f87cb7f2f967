using System;
using FirstFloor.XamlSpy.Platforms;
using FirstFloor.XamlSpy.Platforms.WindowsPhone;

namespace FirstFloor.XamlSpy.Presentation
{
    /// <summary>
    /// Names of platforms as the nodes show them.
    /// </summary>
    public static class DisplayNames
    {
        public static string GetDisplayName(Platform platform)
        {
            switch (platform)
            {
                case Platform.Silverlight:
                case Platform.Silverlight4:
                case Platform.Silverlight5:
                    return "Silverlight";
                case Platform.WindowsPhone:
                    return "Windows Phone";
                case Platform.WinRt:
                    return "Windows Store";
                case Platform.Wpf:
                    return "WPF";
                case Platform.Xbox360:
                    return "Xbox 360";
                case Platform.XboxOne:
                    return "Xbox One";
                case Platform.IOS:
                    return "iOS";
                case Platform.MacOS:
                    return "Mac OS";
                default:
                    return platform.ToString();
            }
        }

        /// <summary>
        /// Gets a device as the device list shows it: "Lumia 920", "Emulator WVGA (emulator)".
        /// </summary>
        public static string GetDisplayName(WindowsPhoneDevice device)
        {
            return device.IsEmulator && device.Name.IndexOf("emulator", StringComparison.OrdinalIgnoreCase) < 0 ? device.Name + " (emulator)" : device.Name;
        }

        /// <summary>
        /// Gets the kind of an app (AppTypes).
        /// </summary>
        public static string GetSubAppTypeDisplayName(string appType)
        {
            switch (appType)
            {
                case AppTypes.SilverlightInBrowser:
                    return "In browser";
                case AppTypes.SilverlightOutOfBrowser:
                    return "Out of browser";
                case AppTypes.WindowsPhone:
                    return "Windows Phone";
                case AppTypes.WinRtXaml:
                    return "XAML";
                case AppTypes.WinRtXamlUnmanaged:
                    return "XAML (native)";
                case AppTypes.WinRtHtml:
                    return "HTML";
                case AppTypes.WinRtDirectX:
                    return "DirectX";
                case AppTypes.Wpf:
                    return "WPF";
                default:
                    return appType;
            }
        }

        /// <summary>
        /// Gets the platform with its version, for example "WPF 4.5"; no version gives the
        /// platform alone.
        /// </summary>
        public static string GetPlatformVersionDisplayName(Platform platform, Version version)
        {
            return GetPlatformName(platform, null, version);
        }

        public static string GetPlatformVersionDisplayName(Platform platform, string version)
        {
            Version parsed;
            return Version.TryParse(version, out parsed)
                ? GetPlatformVersionDisplayName(platform, parsed)
                : (GetDisplayName(platform) + " " + version).TrimEnd();
        }

        /// <summary>
        /// Gets what a file system holds: an app's package, its storage, a folder or an archive.
        /// </summary>
        public static string GetFileSystemTypeDisplayName(VirtualFileSystemInfo fileSystem)
        {
            switch (fileSystem.LogicalType)
            {
                case LogicalFileSystemType.ApplicationPackage:
                    return "App package";
                case LogicalFileSystemType.IsolatedStorageFile:
                    return "Isolated storage";
            }
            switch (fileSystem.Type)
            {
                case VirtualFileSystemType.AssemblyFile:
                    return "Assembly";
                case VirtualFileSystemType.LocalFileFolder:
                    return "Folder";
                case VirtualFileSystemType.ZipFile:
                    return "Compressed folder";
                default:
                    return fileSystem.Name;
            }
        }

        /// <summary>
        /// Gets the platform with its version and, when there is one, the subplatform, for example
        /// "Windows Phone 8.0 (Silverlight)".
        /// </summary>
        public static string GetPlatformName(Platform platform, Platform? subplatform, Version version)
        {
            var name = GetDisplayName(platform);
            if (version != null)
            {
                name += " " + version.ToString(2);
            }
            if (subplatform.HasValue)
            {
                name += " (" + GetDisplayName(subplatform.Value) + ")";
            }
            return name;
        }
    }
}
