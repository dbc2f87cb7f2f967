/*
 * Links Xamarin.Forms tree keys to the visual tree over RPC. A key is resolved through
 * XamarinFormsTreeService, then the visual whose Element property holds that object is looked up.
 * That visual is either passed to VisualRpcService for selection or serialized, and GetVisual
 * returns null when nothing matches.
 */
using System.Windows;
using FirstFloor.XamlSpy.IO;

namespace FirstFloor.XamlSpy.Services.Tree {
    class XamarinFormsRpcService : NamedService, IRpcService {
		[System.Reflection.Obfuscation(Feature = "renaming")]
		public void SelectVisual(string key) {
			var o = ServiceProvider.GetService<XamarinFormsTreeService>().GetRequiredObject<object>(key);
			var visual = ServiceProvider.GetService<VisualTreeService>().GetVisualFromFormsObject<DependencyObject>(o);
			ServiceProvider.GetService<VisualRpcService>().SelectVisual(visual);
		}

		[System.Reflection.Obfuscation(Feature = "renaming")]
		public _TreeObject GetVisual(string key) {
			var o = ServiceProvider.GetService<XamarinFormsTreeService>().GetRequiredObject<object>(key);
			var service = ServiceProvider.GetService<VisualTreeService>();
			var visual = service.GetVisualFromFormsObject<DependencyObject>(o);
			if (visual != null)
				return service.Serialize(visual);
			return null;
		}
	}
}
