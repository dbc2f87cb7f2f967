namespace FirstFloor.XamlSpy
{
    /// <summary>
    /// A plain holder; XamlWriter reads MemberName and Value from it.
    /// </summary>
    public class LocalMember
    {
        public string MemberName
        {
            get; set;
        }

        public object Value
        {
            get; set;
        }

        public _PrimitiveValue DefaultValueSerialized
        {
            get; set;
        }
    }
}
