namespace FirstFloor.XamlSpy.IO
{
    /// <summary>
    /// The messages of the file system helpers; "{0}" is the path.
    /// </summary>
    internal static class Errors
    {
        public static string CannotGetPath()
        {
            return "The file system is not on local disk, so its entries have no local path.";
        }

        public static string ExpectedFile()
        {
            return "'{0}' is not a file.";
        }

        public static string ExpectedFolder()
        {
            return "'{0}' is not a folder.";
        }

        public static string FileNotFound()
        {
            return "'{0}' was not found.";
        }

        public static string InvalidZipArchive()
        {
            return "The file is not a zip archive.";
        }

        public static string CouldNotAccessOutsideFileSystemRoot()
        {
            return "The path leads outside the root of the file system.";
        }
    }
}
