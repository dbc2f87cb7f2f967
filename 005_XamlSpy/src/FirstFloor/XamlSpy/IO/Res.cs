namespace FirstFloor.XamlSpy.IO
{
    /// <summary>
    /// The messages of the zip file system; "{0}" is the file's path.
    /// </summary>
    internal static class Res
    {
        public const string FileDoesNotExist = "The file '{0}' does not exist.";
        public const string FileIsNotZipFile = "The file '{0}' is not a zip file.";
    }
}
