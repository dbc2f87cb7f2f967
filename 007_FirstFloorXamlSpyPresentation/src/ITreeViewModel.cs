using System;

namespace FirstFloor.XamlSpy.Presentation
{
    /// <summary>
    /// Tree of remote apps: creates the nodes of remote objects and keeps them findable by id.
    /// </summary>
    public interface ITreeViewModel : IHierarchicalViewModel
    {
        NodeFactory NodeFactory { get; }

        void RegisterNode(RemoteTreeObjectNode node);

        bool TryGetNodeCache(Guid appId, out RemoteTreeObjectNodeCache cache);
    }
}
