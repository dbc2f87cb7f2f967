namespace FirstFloor.XamlSpy
{
    using System.Runtime.Serialization;

    [DataContract(Name = "tdi")]
    public class TypeDefinitionInfo
    {
        public TypeDefinitionInfo()
        {
        }

        [DataMember(Name = "i")]
        public int TypeId { get; set; }

        [DataMember(Name = "n")]
        public string TypeName { get; set; }

        [DataMember(Name = "c")]
        public CollectionType CollectionType { get; set; }

        [DataMember(Name = "d")]
        public bool IsDependencyObject { get; set; }

        [DataMember(Name = "nl")]
        public bool IsNullable { get; set; }

        [DataMember(Name = "ns")]
        public string Namespace { get; set; }

        [DataMember(Name = "a")]
        public string AssemblyFullName { get; set; }

        [DataMember(Name = "sv")]
        public string[] StandardValues { get; set; }

        [DataMember(Name = "se")]
        public bool StandardValuesExclusive { get; set; }

        [DataMember(Name = "cm")]
        public string[] CollectionMemberValues { get; set; }

        /// <summary>
        /// The namespace-qualified name, for example "System.Windows.Controls.Button".
        /// </summary>
        public string FullTypeName
        {
            get { return string.IsNullOrEmpty(Namespace) ? TypeName : Namespace + "." + TypeName; }
        }

        /// <summary>
        /// The simple name of the assembly, the part of AssemblyFullName before the first comma.
        /// </summary>
        public string AssemblyName
        {
            get { return AssemblyFullName == null ? null : AssemblyFullName.Split(',')[0]; }
        }

        /// <summary>
        /// A brush type of the UI platforms: SolidColorBrush, LinearGradientBrush, Brush.
        /// </summary>
        public bool OfTypeBrush()
        {
            return TypeName != null && TypeName.EndsWith("Brush", System.StringComparison.Ordinal);
        }
    }
}
