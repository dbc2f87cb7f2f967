using System.Runtime.Serialization;

namespace FirstFloor.XamlSpy {
    /// <summary>
    /// Where a property value shown in the inspector came from. A data contract, so that an array of
    /// sources can be the answer of a call.
    /// </summary>
    [DataContract(Name = "pvs")]
    public enum PropertyValueSource {
        [EnumMember] Unknown,
        [EnumMember] Inherited,
        [EnumMember] Local,
        [EnumMember] LocalBinding,
    }
}
