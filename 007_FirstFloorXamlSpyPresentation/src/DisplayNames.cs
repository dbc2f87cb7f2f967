using System;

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
