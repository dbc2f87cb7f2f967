using System.IO;
using FirstFloor.XamlSpy.IO;

namespace FirstFloor.XamlSpy
{
    /// <summary>
    /// The search of a file system on this machine: the query as sent (SearchTerm, Path) resolved to
    /// a folder on disk and a name pattern, with the conditions a local search can check.
    /// </summary>
    public partial class SearchQuery
    {
        public string Expression { get; set; }

        /// <summary>
        /// The folder the search started in; an Expression with a folder part is matched against the
        /// path below it.
        /// </summary>
        public string SubfolderScope { get; set; }

        public FileSystemEntryKind TargetKind { get; set; }

        public bool IncludeSubfolder { get; set; }

        public bool IsFolderFoldingEnabled { get; set; }

        /// <summary>
        /// The name of a hidden folder that is searched all the same.
        /// </summary>
        public string FolderFoldingException { get; set; }

        public long? MinSize { get; set; }

        public long? MaxSize { get; set; }

        /// <summary>
        /// Entries accessed, written or created before these times are left out.
        /// </summary>
        public System.DateTime? LastAccessTime { get; set; }

        public System.DateTime? LastWriteTime { get; set; }

        public System.DateTime? CreationTime { get; set; }

        /// <summary>
        /// The query for the file system's folder on disk: folders and files below Path whose names
        /// hold the search term (MimeMapping.GetSearchPattern), in all subfolders.
        /// </summary>
        public SearchQuery Resolve(VirtualFileSystemInfo fileSystem)
        {
            string folder = System.IO.Path.Combine(fileSystem.LocalPath, this.Path ?? string.Empty);
            return new SearchQuery
            {
                SearchTerm = this.SearchTerm,
                MaxResults = this.MaxResults,
                Path = folder,
                Expression = MimeMapping.GetSearchPattern(this.SearchTerm),
                SubfolderScope = folder,
                TargetKind = FileSystemEntryKind.FolderAndFile,
                IncludeSubfolder = true
            };
        }
    }
}
