/*
 * Base view model for a navigable tree: it holds the root nodes, the current selection and an
 * optional scope node that narrows View to one subtree. Back, forward and home navigation move
 * between scope changes recorded in a NodeJournal. Selecting a node outside the view rescopes to
 * one of its ancestors and expands its path, and the SelectedNode notification is delayed by a 100
 * ms timer so rapid changes raise it once. Remote nodes are registered in per-app caches keyed by
 * AppId; these are scavenged every five minutes and dropped when an app or the model closes.
 */
using FirstFloor.ModernUI.Presentation;
using FirstFloor.XamlSpy.ApplicationServices;
using FirstFloor.XamlSpy.Presentation.Media;
using FirstFloor.XamlSpy.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace FirstFloor.XamlSpy.Presentation
{
    public abstract class TreeViewModel
        : NotifyPropertyChanged, 
        ITreeViewModel
    {
        private Node viewScopeNode;
        private readonly NodeCollection rootNodes = new NodeCollection();
        private Node selectedNode;
        private readonly NodeJournal journal = new NodeJournal();
        /// <summary>
        /// Delays the SelectedNode notification; it is restarted on every selection change.
        /// </summary>
        private readonly DispatcherTimer dispatcherTimer;
        private readonly DispatcherTimer memCacheScavengerTimer;
        /// <summary>
        /// One cache per app AppId. RegisterNode fills it, and OnAppClosed and OnClosed empty it.
        /// </summary>
        private readonly Dictionary<Guid, RemoteTreeObjectNodeCache> nodeCacheIndex = new Dictionary<Guid, RemoteTreeObjectNodeCache>();
        private IIconProvider iconProvider;
        private CompositionContainer container;
        private NodeFactory nodeFactory;
        private ICommand goBackCommand;
        private ICommand goForwardCommand;
        private ICommand goHomeCommand;
        private ICommand scopeToThisCommand;
        private ICommand collapseAllButThisCommand;
        private ICommand refreshNodesCommand;
        private ICommand renameCommand;

        public TreeViewModel()
        {
            this.GoBackCommand = new RelayCommand(OnGoBack, CanGoBack);
            this.GoForwardCommand = new RelayCommand(OnGoForward, CanGoForward);
            this.GoHomeCommand = new RelayCommand(OnGoHome, CanGoHome);
            this.ScopeToThisCommand = new RelayCommand(OnScopeToThis, CanScopeToThis);
            this.CollapseAllButThisCommand = new RelayCommand(OnCollapseAllButThis, CanCollapseAllButThis);
            this.RefreshNodesCommand = new RelayCommand(OnRefreshNodes, CanRefreshNodes);
            this.RenameCommand = new RelayCommand(OnRename, CanRename);

            // Created stopped; the SelectedNode setter starts it.
            this.dispatcherTimer = new DispatcherTimer 
            {
                Interval = TimeSpan.FromMilliseconds(100)
            };
            this.dispatcherTimer.Tick += OnDispatcherTimerTick;

            this.memCacheScavengerTimer = new DispatcherTimer
            {
                Interval = TimeSpan.FromMinutes(5)
            };
            this.memCacheScavengerTimer.Tick += OnMemCacheScavengerTimerTick;
            // Nothing in this class stops this timer, so it scavenges every cache every five
            // minutes for the model's lifetime.
            this.memCacheScavengerTimer.Start();

            // The first journal entry is the unscoped view (null).
            this.journal.Add(null);
        }

        /// <summary>
        /// MEF sets imported properties after construction, so GetIcon returns null until
        /// composition has run.
        /// </summary>
        [Import(typeof(IconCache))]
        private IIconProvider IconProvider
        {
            get { return this.iconProvider; }
            set { this.iconProvider = value; }
        }

        [Import]
        private CompositionContainer Container
        {
            get { return this.container; }
            set { this.container = value; }
        }

        [Import]
        public NodeFactory NodeFactory
        {
            get { return this.nodeFactory; }
            private set { this.nodeFactory = value; }
        }

        public NodeCollection RootNodes
        {
            get { return this.rootNodes; }
        }

        /// <summary>
        /// Either the single scope node or all roots. OnScopeChanged raises PropertyChanged for
        /// View so bindings read it again.
        /// </summary>
        public IEnumerable<Node> View
        {
            get
            {
                if (this.IsViewScoped)
                {
                    return new[] { this.viewScopeNode };
                }
                return this.rootNodes;
            }
        }

        public bool IsViewScoped
        {
            get { return this.viewScopeNode != null; }
        }

        public virtual Node SelectedNode
        {
            get { return this.selectedNode; }
            set
            {
                // Assigning the current value does nothing, and the notification timer is not
                // restarted.
                if (this.selectedNode != value)
                {
                    if (this.selectedNode != null)
                    {
                        this.selectedNode.IsSelected = false;
                    }
                    this.selectedNode = value;
                    if (value != null)
                    {
                        value.IsSelected = true;
                        // A node outside the scope, or 80 or more levels below it, makes the view
                        // rescope.
                        if (!this.IsNodeInView(value))
                        {
                            // The walk goes up at most 16 parents and stops early at a root. For
                            // example, with no scope, a node at depth 100 is not in view. Scoping
                            // to its ancestor at depth 84 leaves it 16 levels down, so it is in
                            // view. selectedNode is already assigned, so OnScopeChanged sees it in
                            // view and keeps it.
                            Node n = value;
                            int cnt = 0;
                            while (cnt++ < 16)
                            {
                                if (n.Parent == null)
                                {
                                    break;
                                }
                                n = n.Parent;
                            }
                            // If the walk ends at a RemoteAppNode, SetScopeTo turns that into the
                            // unscoped view.
                            this.SetScopeTo(n);
                        }
                        // Every ancestor is expanded so the selected node is reachable in the
                        // tree.
                        foreach (var n in value.Ancestors())
                        {
                            n.IsExpanded = true;
                        }
                    }

                    // Stopping and starting resets the 100 ms countdown. Selections made less than
                    // 100 ms apart raise a single SelectedNode notification, 100 ms after the last
                    // one.
                    this.dispatcherTimer.Stop();
                    this.dispatcherTimer.Interval = TimeSpan.FromMilliseconds(100);
                    this.dispatcherTimer.Start();
                }
            }
        }

        private void OnDispatcherTimerTick(object sender, EventArgs e)
        {
            // Stopped first so the notification fires once per burst rather than every 100 ms.
            this.dispatcherTimer.Stop();
            OnPropertyChanged("SelectedNode");
        }

        private void OnMemCacheScavengerTimerTick(object sender, EventArgs e)
        {
            foreach (var cache in this.nodeCacheIndex.Values)
            {
                cache.Scavenge();
            }
        }


        public ICommand GoBackCommand
        {
            get { return this.goBackCommand; }
            private set { this.goBackCommand = value; }
        }

        public ICommand GoForwardCommand
        {
            get { return this.goForwardCommand; }
            private set { this.goForwardCommand = value; }
        }

        public ICommand GoHomeCommand
        {
            get { return this.goHomeCommand; }
            private set { this.goHomeCommand = value; }
        }

        public ICommand ScopeToThisCommand
        {
            get { return this.scopeToThisCommand; }
            private set { this.scopeToThisCommand = value; }
        }

        public ICommand CollapseAllButThisCommand
        {
            get { return this.collapseAllButThisCommand; }
            private set { this.collapseAllButThisCommand = value; }
        }

        public ICommand RefreshNodesCommand
        {
            get { return this.refreshNodesCommand; }
            private set { this.refreshNodesCommand = value; }
        }

        public ICommand RenameCommand
        {
            get { return this.renameCommand; }
            private set { this.renameCommand = value; }
        }

        public bool CanGoBack()
        {
            return this.journal.CanGoBack();
        }

        public void GoBack()
        {
            Node node;
            if (this.CanGoBack() && this.journal.TryGoBack(out node))
            {
                // Journal moves are not recorded again, hence addToJournal is false.
                this.OnScopeChanged(node, false);
            }
        }

        public bool CanGoForward()
        {
            return this.journal.CanGoForward();
        }

        public void GoForward()
        {
            Node node;
            if (this.CanGoForward() && this.journal.TryGoForward(out node))
            {
                this.OnScopeChanged(node, false);
            }
        }

        public bool CanGoHome()
        {
            return this.IsViewScoped;
        }

        public void GoHome()
        {
            if (this.CanGoHome())
            {
                // Scoping to null returns to the full root list and records that in the journal.
                this.SetScopeTo(null);
            }
        }

        public bool CanCollapseAllButThis()
        {
            return this.selectedNode != null;
        }

        public void CollapseAllButThis()
        {
            if (this.CanCollapseAllButThis())
            {
                var node = this.selectedNode;
                // Collapsing starts from rootNodes, not View, so nodes outside the current scope
                // are collapsed too.
                this.CollapseAll(this.rootNodes);
                foreach (var n in node.AncestorsAndSelf())
                {
                    n.IsExpanded = true;
                }
                this.SelectedNode = node;
            }
        }

        private void CollapseAll(IEnumerable<Node> nodes)
        {
            // A null child list ends the recursion on that branch.
            if (nodes != null)
            {
                foreach (var n in nodes)
                {
                    n.IsExpanded = false;
                    this.CollapseAll(n.GetNodes());
                }
            }
        }

        public bool CanScopeToThis()
        {
            // Roots cannot become the scope, and neither can the node that already is the scope.
            return this.selectedNode != null && this.selectedNode.Parent != null && this.selectedNode != this.viewScopeNode;
        }

        public void ScopeToThis()
        {
            if (CanScopeToThis())
            {
                this.SetScopeTo(this.SelectedNode);
            }
        }

        public bool CanRefreshNodes()
        {
            // Requires children, so search hits (HasNodes false) cannot be refreshed.
            return this.selectedNode != null && this.selectedNode.HasNodes;
        }

        public void RefreshNodes()
        {
            if (this.CanRefreshNodes())
            {
                this.selectedNode.RefreshNodes();
            }
        }

        public bool CanRename()
        {
            return this.selectedNode != null && this.selectedNode.CanRename();
        }

        public void Rename()
        {
            if (!this.CanRename())
            {
                return;
            }
            // Sets the flag on the node and changes nothing else here.
            this.selectedNode.IsRenaming = true;
        }

        public void SetScopeTo(Node node)
        {
            // A RemoteAppNode counts as home: scoping to it shows the unscoped view.
            if (node is RemoteAppNode)
            {
                node = null;
            }
            this.OnScopeChanged(node, true);
            if (node != null)
            {
                var nodes = node.GetNodes();
                // The scope node is expanded when its children are unknown (null) or non-empty,
                // and collapsed when its child list is empty.
                node.IsExpanded = nodes == null || nodes.Any();
            }
        }

        private void OnScopeChanged(Node node, bool addToJournal)
        {
            // Only a real change updates the view, the selection and the journal, so scoping again
            // to the current scope records nothing.
            if (this.viewScopeNode != node)
            {
                this.viewScopeNode = node;
                OnPropertyChanged("View");
                OnPropertyChanged("CanScopeToThis");
                if (node == null)
                {
                    if (this.SelectedNode == null || !this.IsNodeInView(this.SelectedNode))
                    {
                        // View is the root list here, so this picks the first root, or null when
                        // there are none.
                        this.SelectedNode = this.View.OfType<Node>().FirstOrDefault();
                    }
                }
                else
                {
                    // The scope node is selected only when the current selection falls outside the view.
                    if (this.SelectedNode == null || !this.IsNodeInView(this.SelectedNode))
                    {
                        this.SelectedNode = node;
                    }
                }
                if (addToJournal)
                {
                    this.journal.Add(node);
                }
            }
        }

        public bool IsNodeInView(Node node)
        {
            if (node == null)
            {
                throw new ArgumentNullException("node");
            }

            // Without a scope, depth is measured from 0. For example, with a scope at depth 10, a
            // descendant at depth 89 is in view (79 < 80) and one at depth 90 is not.
            var depth = 0;
            if (this.viewScopeNode != null)
            {
                depth = this.viewScopeNode.Depth;
                // Nodes outside the scope's subtree are never in view.
                if (!node.AncestorsAndSelf().Any(n => n == this.viewScopeNode))
                {
                    return false;
                }
            }
            return (node.Depth - depth) < 80;
        }

        public ImageSource GetIcon(string name)
        {
            var iconProvider = this.IconProvider;
            if (iconProvider == null)
            {
                return null;
            }
            else
            {
                return iconProvider.GetIcon(name);
            }
        }


        public void OnBeforeRemoveNode(Node node)
        {
            // If the removed node is the scope node or contains it, the view returns home before
            // that subtree goes away.
            if (this.IsViewScoped && node.DescendantsAndSelf().Any(n => n == this.viewScopeNode))
            {
                this.SetScopeTo(null);
            }
        }

        public void RegisterNode(RemoteTreeObjectNode node)
        {
            if (node == null)
            {
                throw new ArgumentNullException("node");
            }
            RemoteTreeObjectNodeCache cache;
            // Caches are per app; the cache for this AppId is created on first use.
            var appId = node.Object.App.AppId;
            if (!this.nodeCacheIndex.TryGetValue(appId, out cache))
            {
                cache = new RemoteTreeObjectNodeCache();
                this.nodeCacheIndex[appId] = cache;
            }
            cache.Add(node);
        }

        public bool TryGetNodeCache(Guid appId, out RemoteTreeObjectNodeCache cache)
        {
            return this.nodeCacheIndex.TryGetValue(appId, out cache);
        }

        protected void OnAppClosed(Guid appId)
        {
            // Dropping the app's cache stops its nodes from being scavenged or returned by
            // TryGetNodeCache.
            this.nodeCacheIndex.Remove(appId);
        }

        protected void OnClosed()
        {
            this.nodeCacheIndex.Clear();
        }

        /// <summary>
        /// Command adaptors: each ignores its parameter and forwards to the public method of the
        /// same name.
        /// </summary>
        private void OnGoBack(object parameter)
        {
            this.GoBack();
        }

        private bool CanGoBack(object parameter)
        {
            return this.CanGoBack();
        }

        private void OnGoForward(object parameter)
        {
            this.GoForward();
        }

        private bool CanGoForward(object parameter)
        {
            return this.CanGoForward();
        }

        private void OnGoHome(object parameter)
        {
            this.GoHome();
        }

        private bool CanGoHome(object parameter)
        {
            return this.CanGoHome();
        }

        private void OnScopeToThis(object parameter)
        {
            this.ScopeToThis();
        }

        private bool CanScopeToThis(object parameter)
        {
            return this.CanScopeToThis();
        }

        private void OnCollapseAllButThis(object parameter)
        {
            this.CollapseAllButThis();
        }

        private bool CanCollapseAllButThis(object parameter)
        {
            return this.CanCollapseAllButThis();
        }

        private void OnRefreshNodes(object parameter)
        {
            this.RefreshNodes();
        }

        private bool CanRefreshNodes(object parameter)
        {
            return this.CanRefreshNodes();
        }

        private void OnRename(object parameter)
        {
            this.Rename();
        }

        private bool CanRename(object parameter)
        {
            return this.CanRename();
        }
    }
}
