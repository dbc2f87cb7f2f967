/*
 * Pairs a tree of ShadowTreeNode objects with a dictionary from key to node. Nodes register
 * themselves through Add when created under a parent. The Root node is created without a key and
 * is never put in the dictionary.
 */
namespace FirstFloor.XamlSpy.Services.Tree
{
    using System.Collections.Generic;

    class ShadowTree<T>
    {
        private Dictionary<T, ShadowTreeNode<T>> nodes = new Dictionary<T, ShadowTreeNode<T>>();

        public ShadowTree()
        {
            this.Root = new ShadowTreeNode<T>(this);
        }

        public ShadowTreeNode<T> Root
        {
            get;
            private set;
        }

        public bool TryGetNode(T key, out ShadowTreeNode<T> node)
        {
            return this.nodes.TryGetValue(key, out node);
        }

        internal void Add(ShadowTreeNode<T> node)
        {
            // The indexer overwrites, so a duplicate key leaves the dictionary pointing at the
            // newest node.
            this.nodes[node.Key] = node;
        }

        /// <summary>
        /// Drops the node and all its descendants from the index and returns how many were dropped,
        /// for example 4 for a node with two children and one grandchild.
        /// </summary>
        internal int Remove(ShadowTreeNode<T> node)
        {
            int nodeCount = 1;

            this.nodes.Remove(node.Key);

            foreach (ShadowTreeNode<T> descendant in node.GetDescendants())
            {
                this.nodes.Remove(descendant.Key);
                nodeCount++;
            }

            return nodeCount;
        }
    }
}
