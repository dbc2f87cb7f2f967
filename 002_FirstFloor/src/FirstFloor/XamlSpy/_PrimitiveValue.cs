namespace FirstFloor.XamlSpy
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// Represents pirimitive typed remote data (string, int, etc).
    /// </summary>
    [DataContract(Name = "v")]
    public class _PrimitiveValue : _Value
    {
        /// <summary>
        /// Gets or sets value.
        /// </summary>
        [DataMember(Name = "v")]
        public string Value { get; set; }

        /// <summary>
        /// Returns a value indicating whether the two objects are equal.
        /// </summary>
        /// <param name="obj">The object to compare with the current object.</param>
        /// <returns>True if the specified object is equal to the current object; otherwise, false.</returns>
        public override bool Equals(object obj)
        {
            _PrimitiveValue value = obj as _PrimitiveValue;
            // TypeId is compared as well, so the same text under different type ids does not count
            // as equal.
            return value != null &&
                this.TypeId == value.TypeId &&
                this.Value == value.Value;
        }

        /// <summary>
        /// Returns a hash code for this object.
        /// </summary>
        /// <returns>Hash code.</returns>
        public override int GetHashCode()
        {
            unchecked
            {
                int hash = 17;
                // TypeId is always hashed. Value is hashed only when not null, which stays
                // consistent with Equals.
                hash = hash * 23 + this.TypeId.GetHashCode();
                if (this.Value != null)
                {
                    hash = hash * 23 + this.Value.GetHashCode();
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
            return this.Value;
        }
    }
}
