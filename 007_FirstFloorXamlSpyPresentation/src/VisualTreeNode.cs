/*
 * Keeps the root node of a remote visual tree in step with the remote side by handling two events
 * on the VisualTree: a selection change and a batch of tree changes. A selection change walks down
 * the already loaded child nodes along the selected visual's ancestor keys. It then fetches any
 * levels that are not loaded yet and selects the deepest node reached. Tree changes insert or
 * remove nodes and adjust descendant counts. Both handlers look up existing nodes either by key
 * among loaded children or through the owner's node cache for the app.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FirstFloor.XamlSpy.Services;

namespace FirstFloor.XamlSpy.Presentation {
	public class VisualTreeNode : RemoteTreeNode {
		/// <summary>
		/// Same object as the base Owner, kept with its concrete type so the Config and explorer
		/// commands can be reached.
		/// </summary>
		private readonly ExplorerViewModel explorerViewModel;
		private readonly VisualTree visualTree;

		public VisualTreeNode(ExplorerViewModel owner, VisualTree visualTree) : base(owner, visualTree) {
			explorerViewModel = owner;
			this.visualTree = visualTree;
			this.visualTree.SelectedVisualChanged += this.OnSelectedVisualChanged;
			this.visualTree.Changed += this.OnChanged;
		}

		bool IsSameSelection(VisualObject visual) {
			var node = Owner.SelectedNode as VisualObjectNode;
			return node != null && node.Object.Id.Equals(visual.Id);
		}

		/// <summary>
		/// Returns early for a null visual, or when the owner's selected node already has that
		/// visual's Id, so re-announcing the current selection does nothing.
		/// </summary>
		async void OnSelectedVisualChanged(object sender, VisualObjectEventArgs e) {
			if (e.Visual == null || this.IsSameSelection(e.Visual)) {
				return;
			}

			try {
				var currentNode = (Node) this;
				await GetNodesAsync();
				// The ancestor keys are reversed and the visual's own key is appended last, so the
				// array is matched level by level going down from this node.
				var ancestorAndSelfKeys = new string[e.AncestorKeys.Count + 1];
				e.AncestorKeys.AsEnumerable().Reverse().ToArray().CopyTo(ancestorAndSelfKeys, 0);
				ancestorAndSelfKeys[ancestorAndSelfKeys.Length - 1] = e.Visual.Id.Key;

				//Find most displayed descendants node
				string[] unloadedKeys = null; //null if all are displayed
				var iteratorIndex = 0;
				while (iteratorIndex < ancestorAndSelfKeys.Count()) {
					var nodes0 = currentNode.GetNodes();
					if (nodes0 != null) {
						var nextNode0 = nodes0.OfType<VisualObjectNode>().FirstOrDefault(n => n.Object.Id.Key == ancestorAndSelfKeys[iteratorIndex]);
						if (nextNode0 != null) {
							currentNode = nextNode0;
							iteratorIndex++;
							continue;
						}
					}
					// Skip keeps the last matched key. For keys [A,B,C] where A and B match,
					// iteratorIndex is 2 and the result is [B,C], starting at currentNode. With no
					// match at all, Skip(-1) keeps the whole array.
					unloadedKeys = ancestorAndSelfKeys.Skip(iteratorIndex - 1).ToArray();
					break;
				}

				//Connect unloaded nodes if exists
				var nearestLoadedNode = currentNode;
				// Every key matched, so the deepest matched node is already the selected visual.
				if (unloadedKeys == null || unloadedKeys.Length == 0) {
					this.OnSelectedNodeChanged(nearestLoadedNode);
				} else {
					// Each returned array holds one level's children. Tracing [B,C]: B's children
					// are loaded, the walk moves to C, then C's children are loaded, and C ends up
					// selected.
					var visualObjects = await this.visualTree.GetMultipleChildrenAsync(unloadedKeys, 0, 100);
					if (visualObjects != null) {
						var nodeFactory = ((ITreeViewModel)Owner).NodeFactory;
						for (var i = 0; i < visualObjects.Length; i++) {
							var newNodes = visualObjects[i].Select(tvo => nodeFactory.CreateNode(tvo)).ToArray();
							nearestLoadedNode.ClearNodes();
							nearestLoadedNode.AddNodes(newNodes);
							if (i < visualObjects.Length - 1) {
								var nextKey = unloadedKeys[i + 1];
								// The next level is reached through the child whose key is the
								// next unloaded key. If no child matches, the walk stops at
								// line 74 and null is selected.
								nearestLoadedNode = newNodes.OfType<VisualObjectNode>().FirstOrDefault(tvo => tvo.Object.Id.Key == nextKey);
							}
							if (nearestLoadedNode == null) {
								break;
							}
						}
						this.OnSelectedNodeChanged(nearestLoadedNode);
						// currentNode is still the deepest node that was loaded before the fetch.
						var vonode = currentNode as VisualObjectNode;
						if (vonode != null) {
							//Refresh descendant count for root
							vonode.RefreshDescendantCount(0);
						}
					}
				}
			} catch (Exception) { }
		}

		/// <summary>
		/// A null node clears the selection and skips the auto-collapse and go-to-source settings.
		/// </summary>
		private void OnSelectedNodeChanged(Node node) {
			Owner.SelectedNode = node;
			if (node != null) {
				var explorerElement = explorerViewModel.Config.Explorer;
				if (explorerElement.AutoCollapseAll) {
					explorerViewModel.CollapseAllButThis();
				}
				if (explorerElement.AutoGotoSource) {
					explorerViewModel.GotoSource(node);
				}
			}
		}

		/// <summary>
		/// Changes are applied only when the root's children are loaded and a node cache exists for
		/// this app.
		/// </summary>
		private async void OnChanged(object sender, RemoteTreeChangedEventArgs e) {
			RemoteTreeObjectNodeCache nodeCache;
			if (this.GetNodes() != null && ((ITreeViewModel)Owner).TryGetNodeCache(((AppService) visualTree).App.AppId, out nodeCache)) {
				var treeName = ((NamedService) visualTree).Name;
				foreach (var change in e.Changes) {
					RemoteTreeObjectNode changedNode;
					if (change.Type == TreeChangeType.Add) {
						// The first ancestor key is used as the direct parent; a null key means
						// the new node goes directly under this root.
						var ancestorKey = change.AncestorKeys.FirstOrDefault();
						if (ancestorKey == null) {
							await this.OnChangedSingle(change, this);
							continue;
						}
						if (nodeCache.TryGetNode(treeName, ancestorKey, out changedNode) && changedNode.GetNodes() != null) {
							await this.OnChangedSingle(change, changedNode);
							changedNode.RefreshDescendantCount(change.AffectedCount);
							continue;
						}
					} else if (change.Type == TreeChangeType.Remove && nodeCache.TryGetNode(treeName, change.Key, out changedNode) && changedNode.Parent != null) {
						changedNode.Parent.RemoveNodes(new Node[] {
							changedNode
						});
						var parent = changedNode.Parent as RemoteTreeObjectNode;
						if (parent != null) {
							parent.RefreshDescendantCount(-change.AffectedCount);
						}
						continue;
					}

					// Reached when an add's parent is not loaded, or a removed node is not cached.
					// The first cached ancestor gets its count adjusted, negated for removals.
					foreach (var id in change.AncestorKeys) {
						if (nodeCache.TryGetNode(treeName, id, out changedNode)) {
							var affectedCount = change.AffectedCount;
							if (change.Type == TreeChangeType.Remove) {
								affectedCount = -affectedCount;
							}
							changedNode.RefreshDescendantCount(affectedCount);
							break;
						}
					}
				}
			}
		}

		private async Task OnChangedSingle(RemoteTreeChange change, Node parent) {
			var nodes = parent.GetNodes();
			if (nodes != null) {
				// Children that are not RemoteTreeObjectNode are removed before the fetched object
				// is inserted at NewIndex.
				Node[] newNodes = nodes.Where(n => !(n is RemoteTreeObjectNode)).ToArray();
				parent.RemoveNodes(newNodes);
			}

			var remoteObject = await change.GetObjectAsync<VisualObject>(this.visualTree);
			VisualObject vo = remoteObject;
			parent.InsertNode(new VisualObjectNode((ITreeViewModel)this.Owner, vo), change.NewIndex);
		}
	}
}
