/*
 * Searches the connected app's package contents. It does this only when the app exposes a package
 * node, and the package service proxy is used as the single virtual file system. The base class
 * runs the actual search and numbers the hits.
 */
using System;
using System.Threading.Tasks;
using FirstFloor.XamlSpy.Presentation.Apps;
using FirstFloor.XamlSpy.Presentation.Package;
using FirstFloor.XamlSpy.Services.Proxy;
using FirstFloor.XamlSpy.IO;

namespace FirstFloor.XamlSpy.Presentation.Search {
	public class SearchPackageNode : SearchFileSystemNode {
		public SearchPackageNode(IHierarchicalViewModel owner, ConnectedAppNode applicationNode, string searchTerm) : base(owner, applicationNode, searchTerm) {
			DisplayName = S.SearchPackage;
			Icon = owner.GetIcon(S.SearchPackage);
			IsExpanded = true;
		}

		protected override async Task<IVirtualFileSystem[]> GetFileSystemsAsync() {
			PackageNode packageNode = await ApplicationNode.GetNodeAsync<PackageNode>();
			if (packageNode != null) {
				PackageServiceProxy packageServiceProxy = await ApplicationNode.Client.GetPackageServiceProxyAsync();
				IVirtualFileSystem fileSystem = packageServiceProxy;
				return new IVirtualFileSystem[] { fileSystem };
			}
			// Without a package node this returns null, which the base turns into zero results.
			return null;
		}
	}
}
