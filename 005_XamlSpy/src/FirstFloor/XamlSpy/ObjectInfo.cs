namespace FirstFloor.XamlSpy
{
    using System.Runtime.Serialization;

    [DataContract(Name = "oi")]
    public class ObjectInfo
    {
        public ObjectInfo()
        {
        }

        [DataMember(Name = "i")]
        public ObjectIdentifier Id { get; set; }

        [DataMember(Name = "n")]
        public string Name { get; set; }

        [DataMember(Name = "t")]
        public int TypeId { get; set; }

        [DataMember(Name = "tn")]
        public string TypeName { get; set; }

        [DataMember(Name = "c")]
        public int DescendantCount { get; set; }

        [DataMember(Name = "s")]
        public string SourceInfo { get; set; }

        [DataMember(Name = "dc")]
        public bool HasNewDataContext { get; set; }

        [DataMember(Name = "wd")]
        public bool IsWindowWithOwnDispatcher { get; set; }
    }
}
