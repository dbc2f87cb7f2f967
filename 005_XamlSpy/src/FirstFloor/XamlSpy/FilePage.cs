namespace FirstFloor.XamlSpy
{
    using System.Runtime.Serialization;

    /// <summary>
    /// One page of a file's data, with the size of the whole file.
    /// </summary>
    [DataContract(Name = "fpg")]
    public class FilePage
    {
        public FilePage()
        {
        }

        [DataMember(Name = "d")]
        public byte[] Data { get; set; }

        [DataMember(Name = "s")]
        public long TotalFileSize { get; set; }
    }
}
