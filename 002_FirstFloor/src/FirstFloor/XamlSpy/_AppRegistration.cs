namespace FirstFloor.XamlSpy
{
    using System.Runtime.Serialization;

    /// <summary>
    /// Contains registration data.
    /// </summary>
    [DataContract(Name = "ar")]
    public class _AppRegistration
    {
        /// <summary>
        /// Gets or sets a value indicating whether app is hosted on a remote device.
        /// </summary>
        [DataMember(Name = "d")]
        public bool IsRemoteDevice { get; set; }

        /// <summary>
        /// Gets or sets remote device IP address.
        /// </summary>
        [DataMember(Name = "e")]
        public string EndPoint { get; set; }

        /// <summary>
        /// Gets or sets selection settings.
        /// </summary>
        [DataMember(Name = "s")]
        public _SelectionSettings SelectionSettings { get; set; }
    }
}
