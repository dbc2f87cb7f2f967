/*
 * Shows one matching XAML resource as a reference node and records its 1-based position in the
 * search results. It passes an empty markup extension to the base.
 */
using FirstFloor.XamlSpy.Presentation.Resource;
using FirstFloor.XamlSpy.Xaml;

namespace FirstFloor.XamlSpy.Presentation.Search {
	public class SearchResourceNode : ResourceReferenceNode {
		int index;

		public SearchResourceNode(IHierarchicalViewModel owner, XamlResourceService service, XamlResource resource, int index) : base(owner, service, resource, XamlMarkupExtension.Empty) {
			Index = index;
		}

		public int Index {
			get { return index; }
			private set { index = value; }
		}
	}
}
