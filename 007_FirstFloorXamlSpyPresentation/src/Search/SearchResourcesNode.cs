/*
 * Searches the connected app's XAML resources for a term and wraps each hit in a numbered
 * SearchResourceNode. The search itself is a synchronous call on the resource service, which is
 * fetched asynchronously first.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using FirstFloor.XamlSpy.Text;
using FirstFloor.XamlSpy.Presentation.Apps;

namespace FirstFloor.XamlSpy.Presentation.Search {
	public class SearchResourcesNode : SearchViewNode {
		ConnectedAppNode appNode;
		string searchTerm;

		public SearchResourcesNode(IHierarchicalViewModel owner, ConnectedAppNode appNode, string searchTerm) : base(owner) {
			this.appNode = appNode;
			this.searchTerm = searchTerm;
			DisplayName = S.SearchResources;
			Icon = owner.GetIcon(S.SearchResources);
			IsExpanded = true;
		}

		protected override async Task<Node[]> LoadNodesAsync() {
			ResultCount = null;
			var xamlResourceService = await this.appNode.Client.GetXamlResourceServiceAsync();
			// Asking for one more than the cap lets ResultCount exceed MaxResultCount and show
			// that the list was cut off.
			SearchQuery searchQuery = new SearchQuery { SearchTerm = searchTerm, MaxResults = MaxResultCount + 1 };
			var resources = xamlResourceService.Search(searchQuery);
			ResultCount = resources.Length;
			IHierarchicalViewModel owner = appNode.Owner;

			// Only the first MaxResultCount hits become nodes, and their indexes start at 1: the
			// first resource gets index 1.
			return resources.Take(MaxResultCount).Select((r,i) => new SearchResourceNode(owner, xamlResourceService, r, i + 1)).ToArray();
		}
	}
}
