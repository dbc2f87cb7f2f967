/*
 * Base for services bound to one RemoteApp: App must be set exactly once before use, and reading
 * it earlier or setting it a second time throws.
 */
namespace FirstFloor.XamlSpy.Services
{
	using System;
	using System.Windows;
	using FirstFloor.XamlSpy.Services.Client;


	public abstract class AppService : NamedService, IAppService {
		RemoteApp app;

		protected AppService() {
		}

		public RemoteApp App {
			get {
				if (app == null) {
					throw new InvalidOperationException("App service is not initialized.");
				}
				return app;
			}
			set {
				if (value == null) {
					throw new ArgumentNullException("value");
				}
				if (app != null) {
					throw new InvalidOperationException();
				}
				app = value;
			}
		}
	}
}
