namespace FirstFloor.XamlSpy.Platforms {
    /// <summary>
    /// What Silverlight writes beside an app it installs out of the browser: the metadata file
    /// (lines "key=value", in UTF-16) and the key of the app's id there.
    /// </summary>
    public static class OutOfBrowserAppInstaller {
        public const string InstallerFileName = "metadata";
        public const string UriKey = "AppID";
    }

    /// <summary>
    /// The package of an app installed out of the browser, in its folder.
    /// </summary>
    public static class ExpandedAppManifest {
        public const string FileName = "application.xap";
    }
}
