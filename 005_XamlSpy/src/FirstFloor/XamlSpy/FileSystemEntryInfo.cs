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
    }
}
