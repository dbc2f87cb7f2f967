namespace FirstFloor.XamlSpy.Platforms {
    /// <summary>
    /// The app managers' messages; "{0}" is the version or the file.
    /// </summary>
    internal static class Components {
        public const string SilverlightOnlySupportsVersions = "Silverlight apps of version 3.0, 4.0, 5.0 and 5.1 are supported; this app is of version {0}.";
        public const string ApplicationFileNotFound = "The app's file '{0}' was not found.";
    }
}
