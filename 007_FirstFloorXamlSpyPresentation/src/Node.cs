using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Windows.Input;
using FirstFloor.ModernUI.Presentation;
using FirstFloor.XamlSpy.ComponentModel;

namespace FirstFloor.XamlSpy.Presentation
{
    /// <summary>
    /// Base of every tree node: display state (the name shown is Displayable's), children loaded
    /// on demand, and the members shown for the node.
    /// </summary>
    public abstract class Node : Displayable
    {
        private readonly IHierarchicalViewModel owner;
        private readonly NodeCollection nodes = new NodeCollection();
        private Node parent;
        private bool isEnabled = true;
        private bool hasNodes = true;
        private bool isExpanded;
        private bool isSelected;
        private bool isRenaming;
        private NodeCapabilities capabilities = NodeCapabilities.All;
        private bool nodesLoaded;
        private Task<IEnumerable<Node>> loadNodesTask;
        private int nodesVersion;
        private MemberDictionary members;
        private Task<MemberDictionary> loadMembersTask;
        private PropertiesViewModel properties;
        private Task<PropertiesViewModel> loadPropertiesTask;

        protected Node(IHierarchicalViewModel owner)
        {
            this.owner = owner;
        }

        public IHierarchicalViewModel Owner
        {
            get { return this.owner; }
        }

        public Node Parent
        {
            get { return this.parent; }
            private set
            {
                if (this.parent != value)
                {
                    var oldParent = this.parent;
                    this.parent = value;
                    OnParentChanged(oldParent, value);
                    OnPropertyChanged("Parent");
                }
            }
        }

        /// <summary>
        /// Gets the number of ancestors; root nodes are at depth 0.
        /// </summary>
        public int Depth
        {
            get { return this.parent == null ? 0 : this.parent.Depth + 1; }
        }

        public bool IsEnabled
        {
            get { return this.isEnabled; }
            set
            {
                if (this.isEnabled != value)
                {
                    this.isEnabled = value;
                    OnPropertyChanged("IsEnabled");
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the node can have children; a node without them shows no expander.
        /// </summary>
        public bool HasNodes
        {
            get { return this.hasNodes; }
            set
            {
                if (this.hasNodes != value)
                {
                    this.hasNodes = value;
                    OnPropertyChanged("HasNodes");
                    OnPropertyChanged("Nodes");
                }
            }
        }

        /// <summary>
        /// Expanding a node loads its children, once.
        /// </summary>
        public bool IsExpanded
        {
            get { return this.isExpanded; }
            set
            {
                if (this.isExpanded != value)
                {
                    this.isExpanded = value;
                    OnPropertyChanged("IsExpanded");
                    if (value && this.hasNodes && !this.nodesLoaded)
                    {
                        var task = GetNodesAsync();
                    }
                }
            }
        }

        public bool IsSelected
        {
            get { return this.isSelected; }
            set
            {
                if (this.isSelected != value)
                {
                    this.isSelected = value;
                    OnPropertyChanged("IsSelected");
                }
            }
        }

        public bool IsRenaming
        {
            get { return this.isRenaming; }
            set
            {
                if (this.isRenaming != value)
                {
                    this.isRenaming = value;
                    OnPropertyChanged("IsRenaming");
                }
            }
        }

        /// <summary>
        /// Gets or sets what the node provides (children, properties, content, statistics).
        /// </summary>
        public NodeCapabilities Capabilities
        {
            get { return this.capabilities; }
            set
            {
                if (this.capabilities != value)
                {
                    this.capabilities = value;
                    // a node that doesn't provide child nodes has none: no expander, no loading
                    if ((value & NodeCapabilities.Nodes) == 0)
                    {
                        HasNodes = false;
                    }
                    OnPropertyChanged("Capabilities");
                }
            }
        }

        /// <summary>
        /// Gets the command run when a leaf node is double-clicked.
        /// </summary>
        public virtual ICommand DefaultCommand
        {
            get { return null; }
        }

        /// <summary>
        /// Gets the text shown as the only child while the children load.
        /// </summary>
        public virtual string LoadingNodesMessage
        {
            get { return Strings.LoadingNodes; }
        }

        public virtual bool CanRename()
        {
            return false;
        }

        /// <summary>
        /// Gets the children the tree binds to: while they are not loaded, a single loading text, so
        /// that the node shows an expander.
        /// </summary>
        public NodeCollection Nodes
        {
            get
            {
                if (!this.nodesLoaded && this.hasNodes && this.nodes.Count == 0)
                {
                    AddNode(new TextNode(LoadingNodesMessage), this.nodes.Count);
                }
                return this.nodes;
            }
        }

        /// <summary>
        /// Gets the loaded children, or null while they are not loaded.
        /// </summary>
        public IEnumerable<Node> GetNodes()
        {
            return this.nodesLoaded ? this.nodes : null;
        }

        /// <summary>
        /// Loads the children if they are not loaded yet. A load that fails leaves one text node
        /// with the error message.
        /// </summary>
        public Task<IEnumerable<Node>> GetNodesAsync()
        {
            if (this.nodesLoaded)
            {
                return Task.FromResult<IEnumerable<Node>>(this.nodes);
            }
            if (this.loadNodesTask == null)
            {
                this.loadNodesTask = LoadAndSetNodesAsync();
            }
            return this.loadNodesTask;
        }

        /// <summary>
        /// Gets the first child of the given type, loading the children first.
        /// </summary>
        public async Task<T> GetNodeAsync<T>() where T : Node
        {
            var children = await GetNodesAsync();
            return children.OfType<T>().FirstOrDefault();
        }

        private async Task<IEnumerable<Node>> LoadAndSetNodesAsync()
        {
            var version = this.nodesVersion;
            Node[] loaded;
            try
            {
                loaded = await LoadNodesAsync() ?? new Node[0];
            }
            catch (Exception ex)
            {
                loaded = new Node[] { new TextNode(ex.GetRootCauseMessage()) };
            }

            // A refresh or an edit of the children during the load makes this result stale.
            if (version != this.nodesVersion)
            {
                return this.nodes;
            }
            ClearNodes();
            AddNodes(loaded);
            OnLoadNodesCompleted();
            return this.nodes;
        }

        /// <summary>
        /// Drops the loaded children and loads them again when the node is expanded or was loaded.
        /// </summary>
        public void RefreshNodes()
        {
            var wasLoaded = this.nodesLoaded || this.loadNodesTask != null;
            RemoveAll();
            this.nodesVersion++;
            this.nodesLoaded = false;
            this.loadNodesTask = null;
            OnPropertyChanged("Nodes");
            if (this.hasNodes && (wasLoaded || this.isExpanded))
            {
                var task = GetNodesAsync();
            }
        }

        /// <summary>
        /// Reloads what the capabilities name: the children, the members.
        /// </summary>
        public virtual void Refresh(NodeCapabilities capabilities)
        {
            if ((capabilities & NodeCapabilities.Nodes) != 0 && GetNodes() != null)
            {
                RefreshNodes();
            }
            if ((capabilities & NodeCapabilities.Properties) != 0)
            {
                this.members = null;
                this.loadMembersTask = null;
                this.properties = null;
                this.loadPropertiesTask = null;
                OnPropertyChanged("Members");
                OnPropertyChanged("Properties");
            }
        }

        /// <summary>
        /// Removes all children; the children count as loaded from now on.
        /// </summary>
        public void ClearNodes()
        {
            this.nodesVersion++;
            this.loadNodesTask = null;
            RemoveAll();
            this.nodesLoaded = true;
        }

        public void AddNodes(IEnumerable<Node> nodes)
        {
            if (nodes == null) throw new ArgumentNullException("nodes");
            EnsureLoaded();
            foreach (var node in nodes.ToArray())
            {
                AddNode(node, this.nodes.Count);
            }
        }

        /// <summary>
        /// Inserts a child at the index, or last when the index is past the end.
        /// </summary>
        public void InsertNode(Node node, int index)
        {
            if (node == null) throw new ArgumentNullException("node");
            EnsureLoaded();
            AddNode(node, Math.Max(0, Math.Min(index, this.nodes.Count)));
        }

        /// <summary>
        /// Inserts a child right after another one, or first when that one is null.
        /// </summary>
        public void InsertNodeAfter(Node node, Node after)
        {
            InsertNode(node, after == null ? 0 : this.nodes.IndexOf(after) + 1);
        }

        /// <summary>
        /// Moves a child right after another one, or first when that one is null.
        /// </summary>
        public void MoveNodeAfter(Node node, Node after)
        {
            var oldIndex = this.nodes.IndexOf(node);
            if (oldIndex < 0 || node == after) return;
            var newIndex = after == null ? 0 : this.nodes.IndexOf(after) + 1;
            if (newIndex > oldIndex) newIndex--;
            this.nodes.Move(oldIndex, newIndex);
        }

        public void RemoveNodes(params Node[] nodes)
        {
            if (nodes == null) throw new ArgumentNullException("nodes");
            foreach (var node in nodes)
            {
                if (node != null && node.parent == this)
                {
                    BeforeRemove(node);
                    this.nodes.Remove(node);
                    node.Parent = null;
                }
            }
        }

        private void EnsureLoaded()
        {
            if (!this.nodesLoaded)
            {
                ClearNodes();
            }
        }

        private void AddNode(Node node, int index)
        {
            if (node.parent != null)
            {
                node.parent.RemoveNodes(node);
            }
            this.nodes.Insert(index, node);
            node.Parent = this;
        }

        private void RemoveAll()
        {
            foreach (var node in this.nodes.ToArray())
            {
                BeforeRemove(node);
            }
            var old = this.nodes.ToArray();
            this.nodes.Clear();
            foreach (var node in old)
            {
                node.Parent = null;
            }
        }

        private void BeforeRemove(Node node)
        {
            if (this.owner != null)
            {
                this.owner.OnBeforeRemoveNode(node);
            }
        }

        public IEnumerable<Node> Ancestors()
        {
            for (var node = this.parent; node != null; node = node.parent)
            {
                yield return node;
            }
        }

        public IEnumerable<Node> AncestorsAndSelf()
        {
            yield return this;
            foreach (var node in Ancestors())
            {
                yield return node;
            }
        }

        /// <summary>
        /// Enumerates this node and its loaded descendants, depth first.
        /// </summary>
        public IEnumerable<Node> DescendantsAndSelf()
        {
            yield return this;
            var children = GetNodes();
            if (children != null)
            {
                foreach (var child in children.ToArray())
                {
                    foreach (var node in child.DescendantsAndSelf())
                    {
                        yield return node;
                    }
                }
            }
        }

        public IEnumerable<Node> NodesAfterSelf()
        {
            return this.parent == null ? Enumerable.Empty<Node>() : this.parent.nodes.SkipWhile(n => n != this).Skip(1);
        }

        public IEnumerable<Node> NodesBeforeSelf()
        {
            return this.parent == null ? Enumerable.Empty<Node>() : this.parent.nodes.TakeWhile(n => n != this).Reverse();
        }

        /// <summary>
        /// Gets the loaded members, or null while they are not loaded.
        /// </summary>
        public MemberDictionary GetMembers()
        {
            return this.members;
        }

        /// <summary>
        /// Loads the members once, until a refresh of the properties.
        /// </summary>
        public async Task<MemberDictionary> GetMembersAsync()
        {
            if (this.members != null)
            {
                return this.members;
            }
            if (this.loadMembersTask == null)
            {
                this.loadMembersTask = LoadMembersAsync();
            }
            var task = this.loadMembersTask;
            var result = await task;
            if (task == this.loadMembersTask)
            {
                this.members = result;
                this.loadMembersTask = null;
            }
            return result;
        }

        /// <summary>
        /// Gets the loaded properties, or null while they are not loaded.
        /// </summary>
        public PropertiesViewModel GetProperties()
        {
            return this.properties;
        }

        /// <summary>
        /// Loads the properties once, until a refresh of the properties; a load that fails gives
        /// properties that show its error.
        /// </summary>
        public async Task<PropertiesViewModel> GetPropertiesAsync()
        {
            if (this.properties != null)
            {
                return this.properties;
            }
            if (this.loadPropertiesTask == null)
            {
                this.loadPropertiesTask = LoadPropertiesViewModelAsync();
            }
            var task = this.loadPropertiesTask;
            var result = await task;
            if (task == this.loadPropertiesTask)
            {
                this.properties = result;
                this.loadPropertiesTask = null;
            }
            return result;
        }

        private async Task<PropertiesViewModel> LoadPropertiesViewModelAsync()
        {
            try
            {
                return new PropertiesViewModel(await LoadPropertiesAsync() ?? new PropertyCollection());
            }
            catch (Exception ex)
            {
                return new PropertiesViewModel(ex);
            }
        }

        /// <summary>
        /// Creates the nodes of remote tree objects, each of the type the owner's factory picks.
        /// </summary>
        protected Task<Node[]> CreateNodesAsync(IEnumerable<IRemoteTreeObject> objects)
        {
            var factory = ((ITreeViewModel)this.owner).NodeFactory;
            return Task.FromResult(objects.Select(o => (Node)factory.CreateNode(o)).ToArray());
        }

        protected virtual IEnumerable<Node> LoadNodes()
        {
            return null;
        }

        protected virtual Task<Node[]> LoadNodesAsync()
        {
            var loaded = LoadNodes();
            return Task.FromResult(loaded == null ? null : loaded.ToArray());
        }

        protected virtual void OnLoadNodesCompleted()
        {
        }

        /// <summary>
        /// Creates the members of a node that shows no remote object: an empty dictionary that
        /// subclasses fill.
        /// </summary>
        protected virtual MemberDictionary LoadMembers()
        {
            return new DefaultMemberDictionary();
        }

        protected virtual Task<MemberDictionary> LoadMembersAsync()
        {
            return Task.FromResult(LoadMembers());
        }

        /// <summary>
        /// Creates the properties of the node (a node of an app's sections): an empty collection
        /// that subclasses fill.
        /// </summary>
        protected virtual PropertyCollection LoadProperties()
        {
            return new PropertyCollection();
        }

        protected virtual Task<PropertyCollection> LoadPropertiesAsync()
        {
            return Task.FromResult(LoadProperties());
        }

        protected virtual void OnParentChanged(Node oldParent, Node newParent)
        {
        }

        protected void OnPropertyChanged<T>(Expression<Func<T>> property)
        {
            OnPropertyChanged(((MemberExpression)property.Body).Member.Name);
        }
    }
}
