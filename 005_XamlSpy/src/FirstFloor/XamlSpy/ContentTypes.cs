/*
 * MIME-style strings that label file kinds. Unknown uses the generic octet-stream type, and the
 * vnd entries are vendor-specific names for assemblies, compact databases and layout grids.
 */
namespace FirstFloor.XamlSpy {
    public static class ContentTypes {
        public const string Assembly = "application/vnd.assembly";
        public const string Baml = "application/baml+xml";
        public const string CompactDatabaseFile = "application/vnd.compactdb";
        public const string Unknown = "application/octet-stream";
        public const string Xaml = "application/xaml+xml";
        public const string XamlSpyLayoutGrid = "application/vnd.xamlspygrid+xml";
        public const string Xbf = "application/xbf+xml";
        public const string Zip = "application/zip";
    }
}
