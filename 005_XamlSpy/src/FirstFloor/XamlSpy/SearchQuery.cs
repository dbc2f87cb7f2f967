namespace FirstFloor.XamlSpy
{
    using System.Runtime.Serialization;

    [DataContract(Name = "sq")]
    public partial class SearchQuery
    {
        public SearchQuery()
        {
        }

        [DataMember(Name = "t")]
        public string SearchTerm { get; set; }

        [DataMember(Name = "m")]
        public int MaxResults { get; set; }

        [DataMember(Name = "p")]
        public string Path { get; set; }
    }
}
