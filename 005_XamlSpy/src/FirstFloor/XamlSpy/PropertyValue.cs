namespace FirstFloor.XamlSpy
{
    using System.Runtime.Serialization;

    /// <summary>
    /// A property of an inspected object. Value is its text, or an ObjectInfo for a value that can be
    /// opened.
    /// </summary>
    [DataContract(Name = "pv")]
    public class PropertyValue
    {
        public PropertyValue()
        {
        }

        [DataMember(Name = "n")]
        public string PropertyName { get; set; }

        [DataMember(Name = "v")]
        public object Value { get; set; }

        [DataMember(Name = "s")]
        public PropertyValueSource Source { get; set; }

        [DataMember(Name = "sd")]
        public string SourceDescription { get; set; }
    }
}
