namespace FirstFloor.XamlSpy
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.Serialization;
    using System.Windows.Markup;
    using FirstFloor.XamlSpy.Services;
    using FirstFloor.XamlSpy.Services.Members;

    /// <summary>
    /// Serialized data contract designed to provide information about a type.
    /// </summary>
    [DataContract(Name = XS.TypeDefinition)]
    public class _TypeDefinition
    {
        /// <summary>
        /// Gets or sets unique identifier.
        /// </summary>
        [DataMember(Name = XS.TypeId)]
        public int Id { get; set; }

        /// <summary>
        /// Gets or sets type name.
        /// </summary>
        [DataMember(Name = XS.TypeName)]
        public string Name { get; set; }
        
        /// <summary>
        /// Gets or sets namespace.
        /// </summary>
        [DataMember(Name = XS.TypeNamespace)]
        public string Namespace { get; set; }
        
        /// <summary>
        /// Assembly full name.
        /// </summary>
        [DataMember(Name = XS.TypeAssemblyFullName)]
        public string AssemblyFullName { get; set; }
        
        /// <summary>
        /// Gets or sets ids of base types contained in this type chain.
        /// </summary>
        [DataMember(Name = XS.TypeBaseTypeIds)]
        public int[] BaseTypeIds { get; set; }
        
        /// <summary>
        /// Gets or sets features supported by this type.
        /// </summary>
        [DataMember(Name = XS.TypeFeatures)]
        public TypeDefinitionFeatures Features { get; set; }

        /// <summary>
        /// Gets or sets values supported by this type, for editors that support completion.
        /// </summary>
        [DataMember(Name = XS.TypeStandardValues)]
        public string[] StandardValues { get; set; }

        /// <summary>
        /// Gets a value indicating whether standard values are exclusive.
        /// </summary>
        [DataMember(Name = XS.TypeStandardValuesExclusive)]
        public bool StandardValuesExclusive { get; set; }
    }
}
