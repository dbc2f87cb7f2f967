/*
 * Tree nodes linked as a first-child/next-sibling list, each pointing at its parent and at the
 * ShadowTree whose key index it updates. Add appends a keyed child and registers it with the
 * owner. Remove unlinks a node from its parent and unregisters it and its whole subtree. The
 * extension methods walk children, descendants in pre-order and ancestors up to, but not
 * including, the root.
 */
namespace FirstFloor.XamlSpy.Services.Tree
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    class ShadowTreeNode<T>
    {
        private ShadowTree<T> owner;

        internal ShadowTreeNode(ShadowTree<T> owner)
        {
            this.owner = owner;
        }

        internal ShadowTree<T> Owner
        {
            get { return this.owner; }
        }

        public T Key
        {
            get;
            private set;
        }

        public ShadowTreeNode<T> Parent
        {
            get;
            private set;
        }

        public ShadowTreeNode<T> FirstChild
        {
            get;
            private set;
        }

        public ShadowTreeNode<T> NextSibling
        {
            get;
            private set;
        }

        public ShadowTreeNode<T> Add(T key)
        {
            var child = new ShadowTreeNode<T>(this.owner)
            {
                Key = key,
                Parent = this
            };

            // The sibling chain is walked to its end, so children keep insertion order and
            // appending costs time linear in the number of existing children.
            var lastChild = this.FirstChild;

            if (lastChild == null)
            {
                this.FirstChild = child;
            }
            else
            {
                while (lastChild.NextSibling != null)
                    lastChild = lastChild.NextSibling;

                lastChild.NextSibling = child;
            }

            this.owner.Add(child);
            return child;
        }

        /// <summary>
        /// Unlinks this node from its parent's sibling chain. Its own children stay linked below
        /// it, but they and the node are all removed from the owner's index. Returns the number of
        /// nodes removed from the index.
        /// </summary>
        public int Remove()
        {
            if (this.Parent != null)
            {
                var sibling = this.Parent.FirstChild;
                ShadowTreeNode<T> last = null;

                while (sibling != null)
                {
                    if (sibling == this)
                    {
                        // Removing the first child moves FirstChild forward; any later child is
                        // skipped over by its predecessor's NextSibling.
                        if (last == null)
                            sibling.Parent.FirstChild = sibling.NextSibling;
                        else
                            last.NextSibling = sibling.NextSibling;

                        this.Parent = null;
                        break;
                    }

                    last = sibling;
                    sibling = sibling.NextSibling;
                }
            }

            return this.owner.Remove(this);
        }
    }

    static class ShadowTreeNodeExtensions
    {
        public static IEnumerable<ShadowTreeNode<T>> GetChildren<T>(this ShadowTreeNode<T> node)
        {
            // This is an iterator, so the null check runs on first enumeration, not at the call.
            if (node == null)
                throw new ArgumentNullException("node");

            var child = node.FirstChild;

            while (child != null)
            {
                yield return child;
                child = child.NextSibling;
            }
        }

        public static IEnumerable<ShadowTreeNode<T>> GetDescendants<T>(this ShadowTreeNode<T> node)
        {
            // Pre-order, depth-first traversal that excludes the node itself. Children are pushed
            // in reverse so the first child is popped first: for A with children B and C, and D
            // under B, it yields B, D, C.
            var children = new Stack<ShadowTreeNode<T>>(node.GetChildren().Reverse());

            while (children.Any())
            {
                var child = children.Pop();
                yield return child;

                foreach (var item in child.GetChildren().Reverse())
                    children.Push(item);
            }
        }

        public static IEnumerable<ShadowTreeNode<T>> GetAncestors<T>(this ShadowTreeNode<T> node)
        {
            if (node == null)
                throw new ArgumentNullException("node");

            // The walk stops before the owner's Root, so ancestors come nearest first, the root is
            // never yielded, and a direct child of the root yields nothing.
            while (node.Parent != null && node.Parent != node.Owner.Root)
            {
                yield return node.Parent;
                node = node.Parent;
            }
        }
    }
}
