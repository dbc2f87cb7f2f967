namespace FirstFloor.XamlSpy
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// Represents a member.
    /// </summary>
    [DataContract(Name = "m")]
    public class _Member
    {
        /// <summary>
        /// Gets or sets member name.
        /// </summary>
        [DataMember(Name = "n")]
        public string MemberName { get; set; }

        /// <summary>
        /// Gets or sets member value.
        /// </summary>
        [DataMember(Name = "v")]
        public _Value Value { get; set; }

        /// <summary>
        /// Returns the string representation of this instance.
        /// </summary>
        /// <returns>String.</returns>
        public override string ToString()
        {
            // A null Value shows as an empty string after "=".
            return this.MemberName + "=" + this.Value;
        }
    }
}
