namespace FirstFloor.XamlSpy
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// The children of one object, as returned for each id of a selection path.
    /// </summary>
    [DataContract(Name = "oic")]
    public class ObjectInfoCollection
    {
        public ObjectInfoCollection()
        {
        }

        [DataMember(Name = "o")]
        public Guid OwnerDependencyId { get; set; }

        [DataMember(Name = "i")]
        public ObjectInfo[] Items { get; set; }
    }
}
