namespace FirstFloor.XamlSpy
{
    using System.Runtime.Serialization;

    /// <summary>
    /// Represents information about a member of a type.
    /// </summary>
    [DataContract(Name = "md")]
    public class _MemberDefinition
    {
        /// <summary>
        /// Gets or sets member name.
        /// </summary>
        [DataMember(Name = "n")]
        public string MemberName { get; set; }
        
        /// <summary>
        /// Gets or sets type id.
        /// </summary>
        [DataMember(Name = "t")]
        public int MemberTypeId { get; set; }

        /// <summary>
        /// Gets or sets display name.
        /// </summary>
        [DataMember(Name = "dn")]
        public string DisplayName { get; set; }

        /// <summary>
        /// Gets or sets category, if any.
        /// </summary>
        [DataMember(Name = "c")]
        public string Category { get; set; }

        /// <summary>
        /// Gets or sets description, if any.
        /// </summary>
        [DataMember(Name = "d")]
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets declaring type id.
        /// </summary>
        [DataMember(Name = "tc")]
        public int DeclaringTypeId { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether member is read-only. Note that a member can be read-only (its value cannot be
        /// modified), yet the underlying value can be complex and editable.
        /// </summary>
        [DataMember(Name = "r")]
        public bool IsReadOnly { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether member is attached to the type it was declared in.
        /// </summary>
        [DataMember(Name = "a")]
        public bool IsAttached { get; set; }

        /// <summary>
        /// Gets default value for the property.
        /// </summary>
        [DataMember(Name = "v")]
        public _PrimitiveValue DefaultValue { get; set; }

        /// <summary>
        /// Returns string representation of this instance.
        /// </summary>
        /// <returns>String.</returns>
        public override string ToString()
        {
            // Only the name is shown. Type, category and default value are left out of the display
            // text.
            return this.MemberName;
        }
    }
}
