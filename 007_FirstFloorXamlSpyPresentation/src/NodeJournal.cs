using System;
using System.Collections.Generic;

namespace FirstFloor.XamlSpy.Presentation
{
    /// <summary>
    /// Back and forward history of the tree's scope nodes; null stands for the unscoped view. Nodes
    /// are held weakly, so the history keeps no removed node alive: going back or forward to one
    /// that is gone fails and drops its entry.
    /// </summary>
    public class NodeJournal
    {
        private readonly List<WeakReference<Node>> entries = new List<WeakReference<Node>>();
        private int current = -1;

        /// <summary>
        /// Adds a node after the current entry; the forward entries are dropped.
        /// </summary>
        public void Add(Node node)
        {
            this.entries.RemoveRange(this.current + 1, this.entries.Count - this.current - 1);
            this.entries.Add(node == null ? null : new WeakReference<Node>(node));
            this.current = this.entries.Count - 1;
        }

        public bool CanGoBack()
        {
            return this.current > 0;
        }

        public bool CanGoForward()
        {
            return this.current < this.entries.Count - 1;
        }

        public bool TryGoBack(out Node node)
        {
            node = null;
            if (!CanGoBack())
            {
                return false;
            }
            if (TryGetNode(this.current - 1, out node))
            {
                this.current--;
                return true;
            }
            this.entries.RemoveAt(this.current - 1);
            this.current--;
            return false;
        }

        public bool TryGoForward(out Node node)
        {
            node = null;
            if (!CanGoForward())
            {
                return false;
            }
            if (TryGetNode(this.current + 1, out node))
            {
                this.current++;
                return true;
            }
            this.entries.RemoveAt(this.current + 1);
            return false;
        }

        private bool TryGetNode(int index, out Node node)
        {
            node = null;
            var entry = this.entries[index];
            return entry == null || entry.TryGetTarget(out node);
        }
    }
}
