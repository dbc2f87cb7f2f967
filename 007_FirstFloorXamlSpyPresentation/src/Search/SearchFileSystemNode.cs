/*
 * Searches one or more virtual file systems for a term and turns the hits into numbered result
 * nodes. Subclasses supply the file systems through GetFileSystemsAsync, and LoadNodesAsync
 * queries them in order while sharing a single result budget. The budget is one more than
 * MaxResultCount, so ResultCount can exceed the cap and show that results were cut off.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Drawing.Design;
using FirstFloor.XamlSpy.IO;
using FirstFloor.XamlSpy.Presentation.Apps;

namespace FirstFloor.XamlSpy.Presentation.Search {
	public abstract class SearchFileSystemNode : SearchViewNode {
		ConnectedAppNode applicationNode;
		string searchTerm;

		public SearchFileSystemNode(IHierarchicalViewModel owner, ConnectedAppNode applicationNode, string searchTerm) : base(owner) {
			this.applicationNode = applicationNode;
			this.searchTerm = searchTerm;
			IsExpanded = true;
		}

		protected ConnectedAppNode ApplicationNode {
			get { return applicationNode; }
		}

		protected abstract Task<IVirtualFileSystem[]> GetFileSystemsAsync();

		protected override async Task<Node[]> LoadNodesAsync() {
			ResultCount = null;
			IVirtualFileSystem[] fileSystems = await GetFileSystemsAsync();
			// A null array means there is nothing to search, so the node reports zero results
			// rather than staying in the loading state.
			if (fileSystems == null) {
				ResultCount = 0;
				return new Node[0];
			}
			var query = new SearchQuery {
				SearchTerm = searchTerm,
				MaxResults = MaxResultCount + 1
			};
			var nodes = new System.Collections.Generic.List<Node>();
			foreach (IVirtualFileSystem fileSystem in fileSystems) {
				// Each query asks only for what remains of the budget: with a cap of 100, if the
				// first system returns 60, the second query asks for 41.
				query.MaxResults = MaxResultCount + 1 - nodes.Count;
				if (query.MaxResults <= 0)
					break;
				FileSystemEntry[] filteredEntries = await fileSystem.SearchAsync(query);
				foreach (FileSystemEntry fileSystemEntry in filteredEntries)
					nodes.Add(new SearchFileSystemEntryNode(Owner, applicationNode.Client, fileSystem, fileSystemEntry, nodes.Count + 1));
			}
			ResultCount = nodes.Count;
			// This drops the extra probe entry, while ResultCount still counts it.
			return nodes.Take(MaxResultCount).ToArray();
		}
	}
}
