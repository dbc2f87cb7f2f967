/*
 * Presents a connected application's visual tree as a lazily loaded explorer node, with selection
 * synchronization. Root objects come from the UI service proxy when the node is expanded. If the
 * service returns nothing, an error node with a reload command stands in for them. SelectNodeAsync
 * walks the already loaded nodes along a path of dependency ids. It fetches only the missing
 * levels from the service, rebuilds those children and then selects the deepest node reached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using FirstFloor.ModernUI.Presentation;
using FirstFloor.XamlSpy.Presentation.Apps;
using FirstFloor.XamlSpy.Services;
using FirstFloor.XamlSpy.Services.Proxy;

namespace FirstFloor.XamlSpy.Presentation.UserInterface
{
    public class UserInterfaceNode : ConnectedAppViewNode
    {
        private readonly UIServiceProxy uiService;

        public UserInterfaceNode(IHierarchicalViewModel owner, Client client)
            : base(owner, client)
        {
            DisplayName = CommonResources.UserInterface;
            Icon = owner.GetIcon("/Img/applications16.png");
            this.uiService = Client.GetUIServiceProxy();
        }

        /// <summary>
        /// Loads child nodes.
        /// </summary>
        protected override async Task<Node[]> LoadNodesAsync()
        {
            // A null result is taken as an access failure rather than as an empty tree, so the
            // user gets a reload command instead of a blank node.
            var rootInfo = await this.uiService.GetRootObjectsAsync();
            return rootInfo != null ?
                rootInfo.Select(this.CreateRootNode).ToArray() :
                new Node[] { new TextWithCommandNode(CommonResources.UserInterface_AccessError, ((ExplorerViewModel)Owner).UserInterface.ReloadUICommand, CommonResources.UserInterface_AccessError_Hint) };
        }

        /// <summary>
        /// Synchronizes the selected element of monitored application with this UI tree.
        /// </summary>
        public Task SyncSelectedElementAsync()
        {
            return this.uiService.SyncSelectedElementAsync();
        }

        /// <summary>
        /// Selects a node.
        /// </summary>
        public async Task SelectNodeAsync(IEnumerable<Guid> selectionPath, bool autoCollapseAll, bool autoGotoSource)
        {
            // The path arrives leaf first and is reversed so that index 0 is the id just below
            // this root node.
            Guid[] pathIds = selectionPath.Reverse().ToArray();
            Guid[] dependencyIds = null;

            Node current = this;

            for (int i = 0; i < pathIds.Count(); i++)
            {
                var nodes = current.GetNodes();
                if (nodes != null)
                {
                    bool found = false;
                    // There is no break here, so if two siblings share the id, the last match
                    // becomes current.
                    foreach (var dependencyObjectNode in nodes.OfType<DependencyObjectNode>())
                    {
                        if (dependencyObjectNode.DependencyObject.Id.DependencyId == pathIds[i])
                        {
                            current = dependencyObjectNode;
                            found = true;
                        }
                    }
                    if (found)
                        continue;
                }
                // Both the id of the last matched node and all later ids are sent. For a path
                // A,B,C where only A is loaded, i is 1 and Skip(0) yields A,B,C. When i is 0,
                // Skip(-1) also yields the whole path.
                dependencyIds = pathIds.Skip(i - 1).ToArray();
                break;
            }

            Node node = current;

            // A null value means that every id was found in the loaded tree, so no service call is
            // needed.
            if (dependencyIds == null || dependencyIds.Length == 0)
            {
                SelectNode(node, autoCollapseAll, autoGotoSource);
                return;
            }

            // Root objects are requested only when not even the first id matched a loaded node.
            var newCollections = await this.uiService.GetChildrenCollectionsAsync(dependencyIds, includeRootObjects: node == this);
            if (newCollections != null)
            {
                for (int i = 0; i < newCollections.Length; i++)
                {
                    var items = newCollections[i].Items.Select(this.CreateChildNode).ToArray();
                    // Existing children are replaced, not merged, so stale nodes below this level
                    // are dropped.
                    node.ClearNodes();
                    node.AddNodes(items);

                    if (i < newCollections.Length - 1)
                    {
                        // try to find the object in the tree that corresponds to the next object in the selection path...
                        node = items.FirstOrDefault(it => it.DependencyObject.Id.DependencyId == newCollections[i + 1].OwnerDependencyId);
                    }

                    if (node == null)
                        // owner not found, stop searching...
                        break;
                }

                // The node may be null if the chain broke, and SelectNode then just clears the
                // selection.
                SelectNode(node, autoCollapseAll, autoGotoSource);

                // The deepest node that was already loaded gets its menu refreshed, because its
                // children were rebuilt.
                DependencyObjectNode dependencyObjectNode = current as DependencyObjectNode;
                if(dependencyObjectNode != null)
                    dependencyObjectNode.RefreshMenu();
            }
        }

        private void SelectNode(Node node, bool autoCollapseAll, bool autoGotoSource)
        {
            Owner.SelectedNode = node;
            // Collapsing and going to source are skipped when there is nothing selected.
            if (node != null)
            {
                var owner = (ExplorerViewModel)Owner;
                if (autoCollapseAll)
                    owner.CollapseAllButThis();

                if (autoGotoSource)
                    owner.UserInterface.GotoSource(node, true);
            }
        }

        private DependencyObjectNode CreateRootNode(ObjectInfo info)
        {
            return new DependencyObjectNode(this.Owner, this.uiService, info);
        }

        private DependencyObjectNode CreateChildNode(ObjectInfo info)
        {
            return new DependencyObjectNode(this.Owner, this.uiService, info);
        }
    }
}
