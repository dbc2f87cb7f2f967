/*
 * Wraps one remote tree object as a node with a truncated name, children loaded on demand and a
 * loaded-descendant count shown as "(+n)". The count is recomputed after children load and
 * whenever the node changes parent. Each recount walks up through every RemoteTreeObjectNode
 * ancestor, so totals stay consistent along the chain.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using FirstFloor.XamlSpy.Text;

namespace FirstFloor.XamlSpy.Presentation
{
    public class RemoteTreeObjectNode : Node
    {
        int descendantCount;
        IRemoteTreeObject obj;

        public RemoteTreeObjectNode(ITreeViewModel owner, IRemoteTreeObject o)
            : base(owner)
        {
            Object = o;
            DisplayName = TextFormatter.TrimSingleLine(o.DisplayName, 50);
            // Seeded from the remote object and kept until this node's children are loaded and
            // recounted.
            descendantCount = o.DescendantCount;
            // Set from IsLeaf so an expander can appear before any children are fetched.
            HasNodes = !o.IsLeaf;
            owner.RegisterNode(this);
        }

        public IRemoteTreeObject Object
        {
            get { return obj; }
            private set { obj = value; }
        }

        public bool HasObjectName
        {
            get { return !String.IsNullOrEmpty(Object.Name); }
        }

        public string ObjectName
        {
            get
            {
                if (!HasObjectName) return null;
                return TextFormatter.TrimSingleLine(Object.Name, 50);
            }
        }

        public int DescendantCount
        {
            get { return descendantCount; }
            private set
            {
                // Raises notifications only on a real change, and also for
                // DescendantCountDescription because that text is derived from this value.
                if (descendantCount != value)
                {
                    descendantCount = value;
                    OnPropertyChanged("DescendantCount");
                    OnPropertyChanged("DescendantCountDescription");
                }
            }
        }

        public string DescendantCountDescription
        {
            get
            {
                // Zero or less yields null, so no "(+0)" label is shown.
                if (descendantCount > 0)
                    return TextFormatter.Format("(+{0})", descendantCount);
                return null;
            }
        }

        protected override void OnParentChanged(Node oldParent, Node newParent)
        {
            base.OnParentChanged(oldParent, newParent);

            var oldTreeNode = oldParent as RemoteTreeObjectNode;
            // The old parent is recounted because it lost this node; this node's own chain is
            // recounted only when it is attached somewhere.
            if (oldTreeNode != null) oldTreeNode.RefreshDescendantCount();
            if (newParent != null) RefreshDescendantCount();
        }

        protected async override Task<Node[]> LoadNodesAsync()
        {
            // Fetches all children in one call, unlike the 100-object cap on a tree's root
            // objects.
            var children = await Object.GetChildrenAsync(0, Int32.MaxValue);
            return await this.CreateNodesAsync(children);
        }

        protected override void OnLoadNodesCompleted()
        {
            RefreshDescendantCount();
        }

        /// <summary>
        /// Each node's count is the sum of its RemoteTreeObjectNode children's counts plus its
        /// number of direct children. For example, children with counts 3 and 0 give 3 + 2 = 5. A
        /// node whose children are not loaded keeps its current count.
        /// </summary>
        public void RefreshDescendantCount(int delta = 0)
        {
            foreach (var node in this.AncestorsAndSelf().OfType<RemoteTreeObjectNode>())
            {
                var nodes = node.GetNodes();
                var count = node.DescendantCount;
                if (nodes != null) count = nodes.OfType<RemoteTreeObjectNode>().Sum(n => n.DescendantCount) + nodes.Count();
                node.DescendantCount = count + delta;
                // The delta is added only to the first node visited; the nodes above pick it up
                // through their recomputed sums.
                delta = 0;
            }
        }

        protected async override Task<MemberDictionary> LoadMembersAsync()
        {
            return await Object.GetMembersAsync();
        }
    }
}
