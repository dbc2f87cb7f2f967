namespace FirstFloor.XamlSpy
{
    using System.Runtime.Serialization;

    [DataContract(Name = "pmi")]
    public class PerformanceMonitorInfo
    {
        public PerformanceMonitorInfo()
        {
        }

        [DataMember(Name = "n")]
        public string Name { get; set; }

        [DataMember(Name = "t")]
        public PerformanceMonitorType Type { get; set; }

        [DataMember(Name = "ti")]
        public string Title { get; set; }

        [DataMember(Name = "dn")]
        public string DisplayName { get; set; }

        [DataMember(Name = "d")]
        public string Description { get; set; }
    }
}
