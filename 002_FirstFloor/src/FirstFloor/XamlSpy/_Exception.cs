namespace FirstFloor.XamlSpy
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// Represents an exception in remote data.
    /// </summary>
    [DataContract(Name = "e")]
    public class _Exception : _Value
    {
        /// <summary>
        /// Gets or sets type name.
        /// </summary>
        [DataMember(Name = "tn")]
        public string FullTypeName { get; set; }

        /// <summary>
        /// Gets or sets message.
        /// </summary>
        [DataMember(Name = "m")]
        public string Message { get; set; }

        /// <summary>
        /// Gets or sets stack trace.
        /// </summary>
        [DataMember(Name = "s")]
        public string StackTrace { get; set; }

        /// <summary>
        /// Returns a value indicating whether two objects are equal.
        /// </summary>
        /// <param name="obj">The object to compare with the current object.</param>
        /// <returns>True if the specified object is equal to the current object; otherwise, false.</returns>
        public override bool Equals(object obj)
        {
            _Exception ex = obj as _Exception;
            // All three strings must match, and two nulls count as equal. Equality is based on
            // these fields only, not on members inherited from _Value.
            return ex != null &&
                this.FullTypeName == ex.FullTypeName &&
                this.Message == ex.Message &&
                this.StackTrace == ex.StackTrace;
        }

        /// <summary>
        /// Returns a hash code for this object.
        /// </summary>
        /// <returns>Hash code.</returns>
        public override int GetHashCode()
        {
            unchecked
            {
                // Null fields are skipped rather than hashed, so equal instances always produce
                // equal hashes.
                int hash = 17;
                if (this.FullTypeName != null)
                {
                    hash = hash * 23 + this.FullTypeName.GetHashCode();
                }
                if (this.Message != null)
                {
                    hash = hash * 23 + this.Message.GetHashCode();
                }
                if (this.StackTrace != null)
                {
                    hash = hash * 23 + this.StackTrace.GetHashCode();
                }
                return hash;
            }
        }

        /// <summary>
        /// Returns string representation of this object.
        /// </summary>
        /// <returns>String.</returns>
        public override string ToString()
        {
            return this.Message;
        }
    }
}
