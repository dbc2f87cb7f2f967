namespace FirstFloor.XamlSpy.Presentation.Search.Properties
{
    /// <summary>
    /// Texts of the search nodes.
    /// </summary>
    internal static class Resources
    {
        public const string Search = "Search";
        public const string TextSearchDisplayName = "Search results for '{0}'";
    }
}
