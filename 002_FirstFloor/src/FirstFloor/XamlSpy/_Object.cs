namespace FirstFloor.XamlSpy
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// Base class for object values.
    /// </summary>
    [DataContract(Name = "o")]
    public class _Object : _Value
    {
        /// <summary>
        /// Gets or sets object identifier.
        /// </summary>
        [DataMember(Name = "i")]
        public _ObjectIdentifier Id { get; set; }

        /// <summary>
        /// Gets or sets display name (used when showing value to user).
        /// </summary>
        [DataMember(Name = "d")]
        public string DisplayName { get; set; }

        /// <summary>
        /// Gets or sets object name.
        /// </summary>
        [DataMember(Name = "n")]
        public string Name { get; set; }

        /// <summary>
        /// Returns a value indicating whether the specified object is equal to the current object.
        /// </summary>
        /// <param name="obj">The object to compare with the current object.</param>
        /// <returns>True if the specified object is equal to the current object; otherwise, false.</returns>
        public override bool Equals(object obj)
        {
            _Object o = obj as _Object;
            // Identity is decided only by Id, so two objects with different display names but the
            // same Id are equal. A null Id throws here.
            return o != null && this.Id.Equals(o.Id);
        }

        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        /// <returns>Hash code.</returns>
        public override int GetHashCode()
        {
            // Throws when Id is null.
            return this.Id.GetHashCode();
        }

        /// <summary>
        /// Returns string representation of this object.
        /// </summary>
        /// <returns>String.</returns>
        public override string ToString()
        {
            // When DisplayName is null and Name is set, the result starts with " (".
            string str = this.DisplayName;
            if (this.Name != null)
            {
                str += " (" + this.Name + ")";
            }
            return str;
        }
    }
}
