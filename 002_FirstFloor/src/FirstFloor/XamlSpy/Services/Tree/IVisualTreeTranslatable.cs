namespace FirstFloor.XamlSpy.Services.Tree
{
    /// <summary>
    /// A tree whose keys can be translated to keys of the visual tree; null when a key has no
    /// visual.
    /// </summary>
    public interface IVisualTreeTranslatable
    {
        string GetVisualTreeKey(string key);
    }
}
