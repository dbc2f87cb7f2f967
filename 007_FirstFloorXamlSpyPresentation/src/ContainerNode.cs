/*
 * Tree node whose children are a fixed set given at construction: the constructor snapshots the
 * sequence, and LoadNodes returns that same array.
 */
using System.Collections.Generic;
using System.Linq;

namespace FirstFloor.XamlSpy.Presentation
{
    public class ContainerNode : Node
    {
        private Node[] _nodes;

        public ContainerNode(IHierarchicalViewModel owner, string displayName, IEnumerable<Node> nodes)
            : base(owner)
        {
            this.DisplayName = displayName;
            // ToArray enumerates a lazy sequence only once, and later changes to the caller's
            // collection no longer affect the children.
            _nodes = nodes.ToArray();
        }

        protected override IEnumerable<Node> LoadNodes()
        {
            return _nodes;
        }
    }
}
