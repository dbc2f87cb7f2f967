/*
 * Reads the package's appxmanifest.xml from the installed location and wraps the parsed document
 * in an AppxManifest.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Xml.Linq;
using Windows.ApplicationModel;
using Windows.ApplicationModel.Contacts;
using Windows.ApplicationModel.Resources;
using Windows.UI.Popups;
using Windows.UI.StartScreen;

namespace FirstFloor.XamlSpy {
	public partial class AppxManifest {
		internal static async Task<AppxManifest> LoadManifest() {
			using (var stream = await Package.Current.InstalledLocation.OpenStreamForReadAsync("appxmanifest.xml")) {
				XDocument d = null;
				// A parse error is swallowed, so the constructor gets null instead of an
				// exception; failures opening the file are not caught here.
				try {
					d = XDocument.Load(stream);
				}
				catch (Exception) { }
				return new AppxManifest(d);
			}
		}
	}
}
