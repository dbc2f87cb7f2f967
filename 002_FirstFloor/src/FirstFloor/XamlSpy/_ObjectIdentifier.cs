namespace FirstFloor.XamlSpy
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// Implements a unique object identifier.
    /// </summary>
    [DataContract(Name = "i")]
    public class _ObjectIdentifier
    {
        /// <summary>
        /// Gets or sets unique identifier scheme or group.
        /// </summary>
        [DataMember(Name = "s")]
        public string Scheme { get; set; }

        /// <summary>
        /// Gets or sets unique identifier key unique within the scheme.
        /// </summary>
        [DataMember(Name = "k")]
        public string Key { get; set; }

        /// <summary>
        /// Gets or sets member path under the key unique within the scheme.
        /// </summary>
        [DataMember(Name = "m")]
        public string MemberPath { get; set; }

        /// <summary>
        /// Determines whether the specified System.Object is equal to the current System.Object.
        /// </summary>
        /// <param name="obj">The System.Object to compare with the current System.Object.</param>
        /// <returns>True if the specified System.Object is equal to the current System.Object; otherwise, false.</returns>
        public override bool Equals(object obj)
        {
            _ObjectIdentifier id = obj as _ObjectIdentifier;
            // Scheme, Key and MemberPath are all compared, so an identifier with a member path
            // never equals its bare key.
            return id != null &&
                this.Scheme == id.Scheme &&
                this.Key == id.Key &&
                this.MemberPath == id.MemberPath;
        }

        /// <summary>
        /// Serves as a hash function for a particular type.
        /// </summary>
        /// <returns>A hash code for the current System.Object.</returns>
        public override int GetHashCode()
        {
            unchecked
            {
                int hash = 17;
                // Scheme and Key must not be null, or hashing throws. MemberPath is optional.
                hash = hash * 23 + this.Scheme.GetHashCode();
                hash = hash * 23 + this.Key.GetHashCode();
                if (this.MemberPath != null)
                {
                    hash = hash * 23 + this.MemberPath.GetHashCode();
                }
                return hash;
            }
        }

        /// <summary>
        /// Returns string representation of this instance.
        /// </summary>
        /// <returns>String.</returns>
        public override string ToString()
        {
            string str = this.Scheme + ":///" + this.Key;
            if (this.MemberPath != null)
            {
                str += "?" + this.MemberPath;
            }
            return str;
        }
    }
}
