using FirstFloor.XamlSpy.IO;

namespace FirstFloor.XamlSpy.Presentation.FileSystem
{
    /// <summary>
    /// The root folder of a file system on this computer (an app's files, its storage); it opens in
    /// the program that shows the folder.
    /// </summary>
    public class LocalFileSystemNode : FileSystemEntryNode, ILocalFileNode
    {
        private readonly LocalPath localFilePath;

        public LocalFileSystemNode(IHierarchicalViewModel owner, IVirtualFileSystem fileSystem, string path)
            : base(owner, fileSystem, new FileSystemEntry { Path = string.Empty, IsFile = false })
        {
            this.localFilePath = new LocalPath(path, false);
        }

        public LocalPath LocalFilePath
        {
            get { return this.localFilePath; }
        }
    }
}
