/*
 * Base for a service that exposes a tree of objects T by string keys and serializes them into
 * pages of _TreeObject records. Subclasses supply the roots, the parent, the children and the key
 * lookup in both directions. Paging, search, XPath and XAML requests are all routed through those
 * members and the TreeServiceExtensions helpers. ScanForChanges keeps a private shadow copy of the
 * tree between calls and diffs the live tree against it, raising Changed with add and remove
 * records. The first call only builds that copy.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace FirstFloor.XamlSpy.Services.Tree
{
    public abstract class TreeService<T> : NamedService, ITreeService<T>
        where T : class
    {
        #region Events

        public event EventHandler<TreeChangedEventArgs> Changed;

        /// <summary>
        /// The delegate is copied to a local before the null check, so a handler removed on another
        /// thread between the check and the call cannot cause a null invocation.
        /// </summary>
        protected virtual void OnChanged(IList<_TreeChange> changes)
        {
            var handler = this.Changed;
            if (handler != null)
                handler(this, new TreeChangedEventArgs(changes));
        }

        #endregion

        #region Abstract methods

        public abstract IEnumerable<T> GetRootObjects();
        public abstract T GetParent(T o);
        public abstract IEnumerable<T> GetChildren(T o);
        /// <summary>
        /// GetKey and GetObject are used as inverses. Each request method resolves its key with
        /// GetObject and serializes results back with GetKey, and a null from GetObject is read as
        /// "not found".
        /// </summary>
        public abstract string GetKey(T o);
        public abstract T GetObject(string key);

        #endregion

        #region Virtual methods

        /// <summary>
        /// Compares the tree with the copy of it that the last scan kept, and raises Changed with
        /// the objects added and removed since. The first scan only takes the copy.
        /// </summary>
        public virtual void ScanForChanges()
        {
            var changes = new List<_TreeChange>();
            // On the first call, changes is set to null. ScanChildren reads that as "build the
            // shadow without recording", so no event is raised for the initial tree.
            if (this.shadowTree == null)
            {
                this.shadowTree = new ShadowTree<T>();
                changes = null;
            }

            // Root objects are matched against the children of the shadow root, so the forest is
            // diffed from the top level down.
            this.ScanChildren(this.shadowTree.Root, this.GetRootObjects().ToList(), changes);

            if (changes != null && changes.Count > 0)
                this.OnChanged(changes);
        }

        /// <summary>
        /// The default display name is the Name of o.GetTypeDefinition(). GetXPathExpression and
        /// search use this text as the element step and as a match target.
        /// </summary>
        public virtual string GetDisplayName(T o)
        {
            return o.GetTypeDefinition().Name;
        }

        public virtual string GetName(T o)
        {
            return null;
        }

        public virtual string GetSourceInfo(T o)
        {
            return null;
        }

        /// <summary>
        /// DescendantCount walks the whole subtree below o, and Depth counts its ancestors (0 for a
        /// root). Each serialization therefore costs time in proportion to the subtree size plus
        /// the depth.
        /// </summary>
        public virtual _TreeObject Serialize(T o)
        {
            var type = o.GetTypeDefinition();

            return new _TreeObject
                   {
                       Id = new _ObjectIdentifier { Scheme = this.Name, Key = this.GetKey(o) },
                       TypeId = type.Id,
                       DisplayName = this.GetDisplayName(o),
                       Name = this.GetName(o),
                       DescendantCount = this.GetDescendants(o).Count(),
                       SourceInfo = this.GetSourceInfo(o),
                       Depth = this.GetDepth(o)
                   };
        }

        /// <summary>
        /// Returns true only when the topmost ancestor of o is still among the current root
        /// objects. An object whose parent chain ends at a root that is no longer listed reports
        /// false.
        /// </summary>
        public virtual bool IsAvailable(T o)
        {
            var root = this.GetRoot(o);
            return this.GetRootObjects().Contains(root);
        }

        #endregion

        #region ITreeMarshaller implementation

        public object ResolveObject(string key)
        {
            return this.GetObject(key);
        }

        /// <summary>
        /// A null key pages the root objects. A key that resolves to nothing yields null instead of
        /// a page, and so does a null child sequence. The page's ParentKey is the given key.
        /// </summary>
        public _TreeObjectCollectionPage GetSerializedChildren(string key, int page, int pageSize)
        {
            T parent = null;
            if (key != null)
            {
                parent = this.GetObject(key);
                if (parent == null)
                    return null;
            }

            var children = (parent == null) ? this.GetRootObjects() : this.GetChildren(parent);

            return (children == null) ? null : this.CreateCollectionPage(key, children.ToList(), page, pageSize);
        }

        /// <summary>
        /// A null key covers every root together with all its descendants; an unknown key gives
        /// null.
        /// </summary>
        public _TreeObjectCollectionPage GetSerializedDescendants(string key, int page, int pageSize)
        {
            var descendants = this.GetDescendants(key);
            return (descendants == null) ? null : this.CreateCollectionPage(null, descendants.ToList(), page, pageSize);
        }

        /// <summary>
        /// Ancestors are listed from the direct parent up to the root; an unknown key gives null.
        /// </summary>
        public _TreeObjectCollectionPage GetSerializedAncestors(string key, int page, int pageSize)
        {
            var o = this.GetObject(key);

            if (o != null)
            {
                var ancestors = this.GetAncestors(o);
                return this.CreateCollectionPage(null, ancestors.ToList(), page, pageSize);
            }

            return null;
        }

        /// <summary>
        /// The page arguments are checked before the search runs, so a bad page fails without
        /// walking the tree. Search itself rejects a blank term.
        /// </summary>
        public _TreeObjectCollectionPage SearchSerialized(string searchTerm, string key, int page, int pageSize, bool matchCase, bool matchWholeWord, bool useRegex, SearchTargets targets)
        {
            if (searchTerm == null)
                throw new ArgumentNullException("searchTerm");

            if (page < 0)
                throw new ArgumentOutOfRangeException("page");

            if (pageSize < 1)
                throw new ArgumentOutOfRangeException("pageSize");

            var items = this.Search(searchTerm, key, matchCase, matchWholeWord, useRegex, targets).ToList();

            return this.CreateCollectionPage(null, items, page, pageSize);
        }

        /// <summary>
        /// With a null key, the expression is resolved with no context object. A key that resolves
        /// to nothing throws ArgumentException through GetRequiredObject rather than returning
        /// null.
        /// </summary>
        public _TreeObject XPathSelectSerializedObject(string expression, string key)
        {
            T o = null;
            if (key != null)
                o = this.GetRequiredObject(key);

            var result = this.XPathSelectObject(expression, o);

            return (result == null) ? null : this.Serialize(result);
        }

        public _TreeObjectCollectionPage XPathSelectSerializedObjects(string expression, string key, int page, int pageSize)
        {
            if (page < 0)
                throw new ArgumentOutOfRangeException("page");

            if (pageSize < 1)
                throw new ArgumentOutOfRangeException("pageSize");

            T o = null;
            if (key != null)
                o = this.GetRequiredObject(key);

            var result = this.XPathSelectObjects(expression, o).ToList();
            return this.CreateCollectionPage(null, result, page, pageSize);
        }

        public string GetXPathExpression(string key)
        {
            var o = this.GetRequiredObject(key);
            return this.GetXPathExpression(o);
        }

        public string GetXaml(string key)
        {
            var o = this.GetRequiredObject(key);
            return this.GetXaml(o);
        }

        #endregion

        #region Helper methods

        private ShadowTree<T> shadowTree;

        /// <summary>
        /// Brings the shadow node in line with the live children list, recursing depth first.
        /// Removals are handled before additions, and a null changes list means nothing is recorded
        /// for this subtree.
        /// </summary>
        private void ScanChildren(ShadowTreeNode<T> node, IList<T> children, List<_TreeChange> changes)
        {
            // Every change under this node carries the keys of the shadow node and of what its
            // GetAncestors yields. Direct children of the shadow root get an empty array.
            var ancestorKeys = (node == this.shadowTree.Root) ? new string[0] :
                EnumerableHelper.GetEnumerable(node).Concat(node.GetAncestors()).Select(n => this.GetKey(n.Key)).ToArray();

            // The stale children are collected into a list before Remove is called, so the
            // removals do not alter the sequence being walked. Matching here uses the list's
            // Contains equality.
            foreach (var child in node.GetChildren().Where(c => !children.Contains(c.Key)).ToList())
            {
                var key = this.GetKey(child.Key);
                // The count that Remove returns becomes AffectedCount, the number of nodes
                // dropped.
                var count = child.Remove();
                if (changes != null)
                    changes.Add(new _TreeChange { Type = TreeChangeType.Remove, Key = key, AncestorKeys = ancestorKeys, AffectedCount = count });
            }

            for (int i = 0; i < children.Count; i++)
            {
                // Existing shadow children are matched by reference. A match is recursed into with
                // recording on, so changes deeper down are still reported.
                var child = node.GetChildren().FirstOrDefault(c => c.Key == children[i]);
                if (child != null)
                {
                    this.ScanChildren(child, this.GetChildren(children[i]).ToList(), changes);
                    continue;
                }

                child = node.Add(children[i]);
                // A new child's subtree is copied with recording off, so it yields a single Add
                // record whose AffectedCount covers it. For a new panel holding two buttons,
                // AffectedCount is 1 + 2 = 3. NewIndex is the child's position i in the live list.
                this.ScanChildren(child, this.GetChildren(children[i]).ToList(), null);
                if (changes != null)
                    changes.Add(new _TreeChange { Type = TreeChangeType.Add, Key = this.GetKey(children[i]), AncestorKeys = ancestorKeys, NewIndex = i, NewObject = this.Serialize(children[i]), AffectedCount = 1 + child.GetDescendants().Count() });
            }
        }

        /// <summary>
        /// Example: with 25 items, pageSize 10 and page 2, the page skips 20 and takes the last 5,
        /// while TotalCount stays 25. A page past the end gives an empty Items array. Only the
        /// items on the page are serialized.
        /// </summary>
        private _TreeObjectCollectionPage CreateCollectionPage(string parentKey, List<T> source, int page, int pageSize)
        {
            if (page < 0)
                throw new ArgumentOutOfRangeException("page");

            if (pageSize < 1)
                throw new ArgumentOutOfRangeException("pageSize");

            var items = source.Skip(page*pageSize).Take(pageSize);

            return new _TreeObjectCollectionPage
                   {
                       Page = page,
                       PageSize = pageSize,
                       TotalCount = source.Count,
                       ParentKey = parentKey,
                       Items = items.Select(o => this.Serialize(o)).ToArray()
                   };
        }

        #endregion
    }
}
