/*
 * Maps one node of a remote forms tree to its visual by sending the node's Id.Key to the app's
 * FormsTreeService, either one-way to select it or awaiting a _TreeObject reply. The VisualTree
 * factory turns that reply into a VisualObject, which rendering then uses.
 */
using System.Threading.Tasks;
using FirstFloor.XamlSpy.Services;
using System.Windows.Media.Imaging;

namespace FirstFloor.XamlSpy {
	public class FormsObject : RemoteTreeObject<FormsObject, FormsTree>, IVisualizable {
		internal FormsObject(FormsTree owner, _TreeObject precreated) : base(owner, precreated) { }

		public void SelectVisual() {
			Tree.GetAppService<FormsTreeService>().InvokeOneWay(ResourceStrings.aci(-775515495), Id.Key);
		}

		public async Task<VisualObject> GetVisualAsync() {
			_TreeObject obj = await Tree.GetAppService<FormsTreeService>().InvokeAsync<_TreeObject>(ResourceStrings.aci(-775515415), Id.Key);
			// A null reply means the node has no visual; that null also passes straight out of
			// RenderToBitmapAsync.
			return obj == null ? null : await Tree.GetAppService<VisualTree>().Factory.CreateObjectAsync(obj);
		}

		public async Task<BitmapSource> RenderToBitmapAsync(double maxWidth, double maxHeight) {
			var visual = await this.GetVisualAsync();
			return visual == null ? null : await visual.RenderToBitmapAsync(maxWidth, maxHeight);
		}
	}
}
