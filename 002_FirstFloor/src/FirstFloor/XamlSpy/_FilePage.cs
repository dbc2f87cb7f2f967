namespace FirstFloor.XamlSpy
{
    using System.Runtime.Serialization;

    /// <summary>
    /// Reprents a single file data.
    /// </summary>
    [DataContract(Name = "fp")]
    public class _FilePage
    {
        /// <summary>
        /// Gets or sets total file size.
        /// </summary>
        [DataMember(Name = "s")]
        public long TotalFileSize { get; set; }

        /// <summary>
        /// Gets or sets the file data segment.
        /// </summary>
        [DataMember(Name = "d")]
        public byte[] Data { get; set; }
    }
}
