namespace FirstFloor.XamlSpy
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// Represents an app.
    /// </summary>
    [DataContract(Name = "a")]
    public class _App
    {
        /// <summary>
        /// Gets or sets app id (uniquely identifies this app).
        /// </summary>
        [DataMember(Name = "i")]
        public Guid AppId { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether app is inspectable (enables / disables support for XamlSpy).
        /// </summary>
        [DataMember(Name = "s")]
        public bool IsInspectable { get; set; }

        /// <summary>
        /// Gets or sets app name.
        /// </summary>
        [DataMember(Name = "n")]
        public string Name { get; set; }
        
        /// <summary>
        /// Gets or sets platform.
        /// </summary>
        [DataMember(Name = "p")]
        public Platform Platform { get; set; }

        /// <summary>
        /// Gets or sets subplatform, if any.
        /// </summary>
        [DataMember(Name = "sp")]
        public Platform? Subplatform { get; set; }

        /// <summary>
        /// Gets or sets platform version, e.g. 4.0.61118.0.
        /// </summary>
        [DataMember(Name = "v")]
        public string PlatformVersion { get; set; }

        /// <summary>
        /// Gets or sets XamlSpy version, e.g. 4.0.61118.0
        /// </summary>
        [DataMember(Name = "x")]
        public string XamlSpyVersion { get; set; }
        
        /// <summary>
        /// Gets or sets a value indicating whether app is hosted on a device.
        /// </summary>
        [DataMember(Name = "d")]
        public bool IsRemoteDevice { get; set; }

        /// <summary>
        /// Gets or sets device IP address (IP4).
        /// </summary>
        [DataMember(Name = "e")]
        public string EndPoint { get; set; }

        /// <summary>
        /// Returns string representation of this object.
        /// </summary>
        /// <returns>String.</returns>
        public override string ToString()
        {
            // Example: the Platform value, then a space, then PlatformVersion, with " - " and the
            // subplatform appended only when a subplatform is set.
            string platform = this.Platform.ToString() + " " + this.PlatformVersion;
            if (this.Subplatform != null)
            {
                platform += " - " + this.Subplatform.Value.ToString();
            }
            // A null EndPoint leaves nothing after the "@".
            string str = this.Name + " (" + platform + ") @" + this.EndPoint;
            if (this.IsRemoteDevice)
            {
                str += " [remote]";
            }
            return str;
        }
    }
}
