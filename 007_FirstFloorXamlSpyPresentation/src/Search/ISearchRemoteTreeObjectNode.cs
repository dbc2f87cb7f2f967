namespace FirstFloor.XamlSpy.Presentation.Search
{
    /// <summary>
    /// Marks a node that is a search result.
    /// </summary>
    public interface ISearchRemoteTreeObjectNode
    {
    }
}
