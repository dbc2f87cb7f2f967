namespace FirstFloor.XamlSpy
{
    using System.Runtime.Serialization;

    [DataContract(Name = "pdi")]
    public class PropertyDefinitionInfo
    {
        public PropertyDefinitionInfo()
        {
        }

        [DataMember(Name = "n")]
        public string PropertyName { get; set; }

        [DataMember(Name = "c")]
        public string PropertyCategory { get; set; }

        [DataMember(Name = "d")]
        public string PropertyDescription { get; set; }

        [DataMember(Name = "t")]
        public int PropertyTypeId { get; set; }

        [DataMember(Name = "o")]
        public int OwnerTypeId { get; set; }

        [DataMember(Name = "r")]
        public bool IsReadOnly { get; set; }

        [DataMember(Name = "dv")]
        public string DefaultValueString { get; set; }
    }
}
