namespace FirstFloor.XamlSpy
{
    using System.Runtime.Serialization;

    /// <summary>
    /// Matches UI objects by full type name, or else by automation name, tag or automation id.
    /// </summary>
    [DataContract(Name = "sreq")]
    public class SearchRequestInfo
    {
        public SearchRequestInfo()
        {
        }

        [DataMember(Name = "t")]
        public string TypeFilter { get; set; }

        [DataMember(Name = "ti")]
        public string Title { get; set; }

        [DataMember(Name = "tg")]
        public string Tag { get; set; }

        [DataMember(Name = "m")]
        public int MaxResults { get; set; }
    }
}
