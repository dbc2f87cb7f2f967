using System.Collections.Generic;

namespace FirstFloor.XamlSpy.Services.Tree
{
    /// <summary>
    /// A tree of objects as the remote side sees it: objects travel in serialized form and are
    /// named by their keys.
    /// </summary>
    public interface ITreeService : IObjectResolver
    {
        _TreeObjectCollectionPage GetSerializedChildren(string key, int page, int pageSize);
        _TreeObjectCollectionPage GetSerializedDescendants(string key, int page, int pageSize);
        _TreeObjectCollectionPage GetSerializedAncestors(string key, int page, int pageSize);
        _TreeObjectCollectionPage SearchSerialized(string searchTerm, string key, int page, int pageSize, bool matchCase, bool matchWholeWord, bool useRegex, SearchTargets targets);
        _TreeObject XPathSelectSerializedObject(string expression, string key);
        _TreeObjectCollectionPage XPathSelectSerializedObjects(string expression, string key, int page, int pageSize);
        string GetXPathExpression(string key);
        string GetXaml(string key);
    }

    /// <summary>
    /// A tree of objects of type T; the extension methods in TreeServiceExtensions and the XPath
    /// engine work over these members.
    /// </summary>
    public interface ITreeService<T> : ITreeService
        where T : class
    {
        IEnumerable<T> GetRootObjects();
        T GetParent(T o);
        IEnumerable<T> GetChildren(T o);
        string GetKey(T o);
        T GetObject(string key);
        string GetDisplayName(T o);
        string GetName(T o);
        string GetSourceInfo(T o);
        _TreeObject Serialize(T o);
        bool IsAvailable(T o);
    }
}
