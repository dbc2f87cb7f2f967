namespace FirstFloor.XamlSpy
{
    using System.Runtime.Serialization;

    /// <summary>
    /// A folder or file path. Type is 1 for a folder and 2 for a file.
    /// </summary>
    [DataContract(Name = "fsei")]
    public class FileSystemEntryInfo
    {
        public FileSystemEntryInfo()
        {
        }

        [DataMember(Name = "p")]
        public string Path { get; set; }

        [DataMember(Name = "t")]
        public int Type { get; set; }

        public bool IsFile
        {
            get { return Type == 2; }
            set { Type = value ? 2 : 1; }
        }

        /// <summary>
        /// The last part of the path: the folder's or file's name ("" for the root).
        /// </summary>
        public string GetFileName()
        {
            return System.IO.Path.GetFileName(Path ?? string.Empty);
        }
    }
}
