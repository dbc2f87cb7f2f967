namespace FirstFloor.XamlSpy
{
    using System;
    using System.Runtime.Serialization;

    [DataContract(Name = "fse")]
    public class FileSystemEntry : FileSystemEntryInfo
    {
        public FileSystemEntry()
        {
        }

        [DataMember(Name = "s")]
        public long Size { get; set; }

        [DataMember(Name = "cs")]
        public long? CompressedSize { get; set; }

        [DataMember(Name = "ct")]
        public string ContentType { get; set; }

        [DataMember(Name = "c")]
        public DateTime? CreationTime { get; set; }

        [DataMember(Name = "la")]
        public DateTime? LastAccessTime { get; set; }

        [DataMember(Name = "lw")]
        public DateTime? LastWriteTime { get; set; }
    }
}
