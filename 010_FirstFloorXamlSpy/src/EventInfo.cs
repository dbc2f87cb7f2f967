using System.Runtime.Serialization;

namespace FirstFloor.XamlSpy
{
    /// <summary>
    /// A monitored event, named "Type.Event", and whether it is reported to listening clients.
    /// </summary>
    [DataContract(Name = "evt")]
    public class EventInfo
    {
        [DataMember(Name = "n")]
        public string FullEventName { get; set; }

        [DataMember(Name = "e")]
        public bool Enabled { get; set; }
    }
}
