namespace FirstFloor.XamlSpy.IO
{
    /// <summary>
    /// What a file search returns.
    /// </summary>
    public enum FileSystemEntryKind
    {
        FolderAndFile,
        Folder,
        File
    }
}
