namespace FirstFloor.XamlSpy.Presentation.Media
{
    /// <summary>
    /// Names of the icons the nodes ask the <see cref="IconCache"/> for.
    /// </summary>
    public static class IconNames
    {
        public const string Applications = "Applications";
        public const string DevicePhone = "DevicePhone";
        public const string DevicePhoneSmall = "DevicePhoneSmall";
        public const string FolderDocument = "FolderDocument";
        public const string FolderOpened = "FolderOpened";
        public const string Magnify = "Magnify";
        public const string Silverlight = "Silverlight";
        public const string UIAutomation = "UIAutomation";
        public const string VisualTree = "VisualTree";
        public const string WindowsStore = "WindowsStore";
        public const string WPF = "WPF";

        public static string GetIconNameForPlatform(Platform platform)
        {
            switch (platform)
            {
                case Platform.Wpf:
                    return WPF;
                case Platform.WindowsPhone:
                    return DevicePhone;
                case Platform.WinRt:
                    return WindowsStore;
                case Platform.Silverlight:
                case Platform.Silverlight4:
                case Platform.Silverlight5:
                    return Silverlight;
                default:
                    return platform.ToString();
            }
        }
    }
}
