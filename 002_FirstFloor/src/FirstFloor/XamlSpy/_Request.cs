namespace FirstFloor.XamlSpy
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// Encapsulates a service request.
    /// </summary>
    [DataContract(Name = "rq")]
    public class _Request
    {
        /// <summary>
        /// Gets or sets request id.
        /// </summary>
        [DataMember(Name = "i")]
        public long RequestId { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this is one-way (no response) request.
        /// </summary>
        [DataMember(Name = "o")]
        public bool IsOneWay { get; set; }

        /// <summary>
        /// Gets or sets service name.
        /// </summary>
        [DataMember(Name = "s")]
        public string ServiceName { get; set; }

        /// <summary>
        /// Gets or sets method name.
        /// </summary>
        [DataMember(Name = "m")]
        public string MethodName { get; set; }

        /// <summary>
        /// Gets or sets raw arguments.
        /// </summary>
        [DataMember(Name = "a")]
        public object[] Args { get; set; }

        /// <summary>
        /// Returns string representation of this instance.
        /// </summary>
        /// <returns>String.</returns>
        public override string ToString()
        {
            // Only the service and method names are shown. The request id and arguments are left
            // out of the display text.
            return this.ServiceName + "." + this.MethodName;
        }
    }
}
