/*
 * Maps remote object identifiers to their tree nodes through weak references, so the cache does
 * not keep nodes alive. A lookup succeeds only while the node is alive and its topmost ancestor is
 * a RemoteAppNode. Any other entry found during a lookup is dropped. Scavenge sweeps out entries
 * whose nodes have been collected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace FirstFloor.XamlSpy.Presentation
{
    public class RemoteTreeObjectNodeCache
    {
        Dictionary<ObjectIdentifier, WeakReference<RemoteTreeObjectNode>> nodes =
            new Dictionary<ObjectIdentifier, WeakReference<RemoteTreeObjectNode>>();

        public void Add(RemoteTreeObjectNode node)
        {
            if (node == null) throw new ArgumentNullException("node");
            // The indexer overwrites any existing entry for the same Id, so the most recently
            // added node wins.
            nodes[node.Object.Id] = new WeakReference<RemoteTreeObjectNode>(node);
        }

        public bool TryGetNode(ObjectIdentifier id, out RemoteTreeObjectNode node)
        {
            if (id == null) throw new ArgumentNullException("id");
            WeakReference<RemoteTreeObjectNode> weak;
            if (nodes.TryGetValue(id, out weak))
            {
                // The last element of AncestorsAndSelf is the root, so a node detached from its
                // app's tree fails this test even though it is still alive.
                if (weak.TryGetTarget(out node) && node.AncestorsAndSelf().LastOrDefault() is RemoteAppNode)
                {
                    return true;
                }
                else nodes.Remove(id); // remove obsolette mapping
            }
            node = null;
            return false;
        }

        public bool TryGetNode(string scheme, string key, out RemoteTreeObjectNode node)
        {
            var id = ObjectIdentifier.Create(scheme, key);
            return TryGetNode(id, out node);
        }

        public bool TryRemoveNode(string scheme, string key, out RemoteTreeObjectNode removedNode)
        {
            var id = ObjectIdentifier.Create(scheme, key);
            // Only a live node that is still attached is reported as removed; a stale entry was
            // already dropped by the lookup and returns false.
            if (TryGetNode(id, out removedNode))
            {
                // there is no immediate need to clear removedNode.Children, just remove id mapping
                nodes.Remove(id);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Optional operation. Call to free memory from node to which no controls reference anymore.
        /// </summary>
        public void Scavenge()
        {
            // Iterates over a snapshot because removing from a Dictionary while enumerating it
            // throws.
            foreach (var pair in nodes.ToArray())
            {
                RemoteTreeObjectNode target;
                if (!pair.Value.TryGetTarget(out target))
                    nodes.Remove(pair.Key);
            }
        }
    }
}
