namespace FirstFloor.XamlSpy
{
    using System.Runtime.Serialization;

    /// <summary>
    /// Encapsulates a response to a service request.
    /// </summary>
    [DataContract(Name = "rp")]
    public class _Response
    {
        /// <summary>
        /// Gets or sets request id.
        /// </summary>
        [DataMember(Name = "i")]
        public long RequestId { get; set; }

        /// <summary>
        /// Gets or sets response, or exception if error occured.
        /// </summary>
        [DataMember(Name = "r")]
        public object Result { get; set; }
    }
}
