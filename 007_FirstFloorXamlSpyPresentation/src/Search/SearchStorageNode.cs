/*
 * Searches the connected app's storage by handing the client's storage service proxies to the base
 * class as file systems. The base searches them in order under one shared result limit.
 */
using System;
using System.Windows;
using System.Threading.Tasks;
using FirstFloor.XamlSpy.Services.Proxy;
using FirstFloor.XamlSpy.IO;
using FirstFloor.XamlSpy.Presentation.Apps;

namespace FirstFloor.XamlSpy.Presentation.Search {

	public class SearchStorageNode : SearchFileSystemNode {
		public SearchStorageNode(IHierarchicalViewModel owner, ConnectedAppNode applicationNode, string searchTerm) : base(owner, applicationNode, searchTerm) {
			DisplayName = S.SearchStorage;
			Icon = owner.GetIcon(S.SearchStorageIcon);
			IconExpanded = owner.GetIcon(S.SearchStorageOpen);
			IsExpanded = true;
		}

		protected override async Task<IVirtualFileSystem[]> GetFileSystemsAsync() {
			// The array is passed through unchanged, and a null result makes the base report zero
			// results.
			return await ApplicationNode.Client.GetStorageServiceProxiesAsync();
		}
	}
}
