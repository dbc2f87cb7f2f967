using System.Runtime.Serialization;

namespace FirstFloor.XamlSpy
{
    /// <summary>
    /// How many objects of one type a tree holds: Name is the type's display name, Description its
    /// full name.
    /// </summary>
    [DataContract(Name = "stat")]
    public class StatisticsItem
    {
        [DataMember(Name = "n")]
        public string Name { get; set; }

        [DataMember(Name = "d")]
        public string Description { get; set; }

        [DataMember(Name = "q")]
        public int Quantity { get; set; }
    }
}
