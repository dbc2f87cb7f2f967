/*
 * Searches the connected app's visual tree for a term through the UI service proxy. It wraps each
 * matching object in a numbered SearchDependencyObjectNode. Unlike the resource search, the proxy
 * is obtained synchronously and the search itself is awaited.
 */
namespace FirstFloor.XamlSpy.Presentation.Search {
	using System;
	using System.Linq;
	using System.Threading.Tasks;
	using System.Windows;
	using FirstFloor.XamlSpy.Services.Proxy;
	using FirstFloor.XamlSpy.Presentation.Apps;

	public class SearchUserInterfaceNode : SearchViewNode {
		ConnectedAppNode appNode;
		string searchTerm;

		public SearchUserInterfaceNode(IHierarchicalViewModel owner, ConnectedAppNode appNode, string searchTerm) : base(owner) {
			this.appNode = appNode;
			this.searchTerm = searchTerm;
			DisplayName = S.SearchUserInterface;
			Icon = owner.GetIcon(S.SearchUserInterfaceIcon);
			IsExpanded = true;
		}

		protected override async Task<Node[]> LoadNodesAsync() {
			ResultCount = null;
			UIServiceProxy uiServiceProxy = appNode.Client.GetUIServiceProxy();
			// Requesting one more than the cap is how truncation is detected.
			SearchQuery searchQuery = new SearchQuery() { SearchTerm = searchTerm, MaxResults = MaxResultCount + 1 };
			ObjectInfo[] electedNodes = await uiServiceProxy.SearchAsync(searchQuery);
			// This counts the extra probe hit, so a value of MaxResultCount + 1 means more results
			// exist than are shown.
			ResultCount = electedNodes.Length;
			IHierarchicalViewModel owner = appNode.Owner;
			// Nodes are capped at MaxResultCount and numbered from 1 in the order the proxy
			// returned them.
			return electedNodes.Take(MaxResultCount).Select((e, i) => new SearchDependencyObjectNode(owner, uiServiceProxy, e, i + 1)).ToArray();
		}
	}
}
