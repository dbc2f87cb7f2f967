namespace FirstFloor.XamlSpy.Presentation
{
    /// <summary>
    /// Texts of the app nodes (their names carry the suffixes of the resource keys).
    /// </summary>
    internal static class CoreLanguage
    {
        public const string AppType_c227 = "App type";
        public const string Appss_333a = "{0} apps ({1:F0}%)";
        public const string Appss_b2ad = "{0}: {1}";
        public const string CommaSeparatedListOfCriteriaToLimitTheAppListingToTheMatchingApps_eb95 = "Text that limits the list to the apps whose name, description, type or architecture holds it.";
        public const string CountOfAppsOfTheSpecifiedType_202c = "The number of apps of {0}.";
        public const string Count_6abf = "Count";
        public const string FrameworkVersionOrPlatformVersionWhenNoFrameworkRequired_dafd = "Whether the list holds the apps that were installed from the store only, or all apps of the platform.";
        public const string He_783d = "Remote device";
        public const string InstalledAppCount_a876 = "Installed apps";
        public const string Platform_93ab = "All apps";
        public const string She_77eb = "This computer";
        public const string TheNumberOfInstalledAppsForTheSelectedProfile_3b87 = "The number of apps installed for the platform.";
        public const string Version_25b9 = "Version";

        internal static class Common
        {
            public const string AppList = "Installed apps";
            public const string DeviceName_5535 = "The name of the app.";
            public const string DeviceType_7474 = "Device";
            public const string FilterSideloadedApps = "Store apps";
            public const string Filter_6a80 = "Filter";
            public const string Framework_5630 = "Framework";
            public const string IPAddress_8dd7 = "Address";
            public const string InstalledApps = "installed apps";
            public const string LocalIPAddress_0ce6 = "The address the app connected from.";
            public const string Name_256b = "Name";
            public const string NoApps = "No apps";
            public const string PlatformType_fdec = "The platform the app runs on.";
            public const string PlatformVersion_7275 = "The version of the platform.";
            public const string Platform_b501 = "Platform";
            public const string RunApp = "Run";
            public const string Version_25b9 = "Version";
        }
    }

    /// <summary>
    /// Categories of the app nodes' properties.
    /// </summary>
    internal static class CategoryNames
    {
        public const string Device_e133 = "Device";
        public const string Filter_3967 = "Filter";
        public const string General_623a = "General";
    }
}
