using System.Collections.ObjectModel;

namespace FirstFloor.XamlSpy.Presentation
{
    /// <summary>
    /// The children of a node, or the roots of a tree; the tree view follows its changes.
    /// </summary>
    public class NodeCollection : ObservableCollection<Node>
    {
    }
}
