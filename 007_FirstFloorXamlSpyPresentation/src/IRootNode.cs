namespace FirstFloor.XamlSpy.Presentation
{
    /// <summary>
    /// Marks a node that stands at the top of a tree (an app, a search).
    /// </summary>
    public interface IRootNode
    {
    }
}
