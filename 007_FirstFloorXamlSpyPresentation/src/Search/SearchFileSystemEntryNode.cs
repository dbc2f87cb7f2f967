using FirstFloor.XamlSpy.IO;
using FirstFloor.XamlSpy.Presentation.FileSystem;

namespace FirstFloor.XamlSpy.Presentation.Search
{
    /// <summary>
    /// A folder or file found in a file system of a connected app; it keeps its position in the
    /// results and shows no children.
    /// </summary>
    public class SearchFileSystemEntryNode : FileSystemEntryNode
    {
        private readonly Client client;
        private readonly int resultPosition;

        public SearchFileSystemEntryNode(IHierarchicalViewModel owner, Client client, IVirtualFileSystem fileSystem, FileSystemEntry entry, int resultPosition)
            : base(owner, fileSystem, entry)
        {
            this.client = client;
            this.resultPosition = resultPosition;
            this.HasNodes = false;
        }

        public Client Client
        {
            get { return this.client; }
        }

        public int ResultPosition
        {
            get { return this.resultPosition; }
        }
    }
}
