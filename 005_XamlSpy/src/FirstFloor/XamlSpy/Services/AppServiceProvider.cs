/*
 * Creates the app's services on demand and finds them by type or by name. The constructor
 * registers a fixed set, each as a Lazy factory, so no service exists until it is first requested.
 * CreateProxy then gives the service its name and this provider's app, and later lookups return
 * the same instance.
 */
namespace FirstFloor.XamlSpy.Services
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.Windows;
	using FirstFloor.XamlSpy.Services;
	using FirstFloor.XamlSpy.Services.Client;

using NLog;

	
	public class AppServiceProvider {
		static readonly Logger Logger = LogManager.GetLogger("Internal");

		RemoteApp app;
		/// <summary>
		/// Keyed by exact type. A name reaches its service through namesToTypes, so the two maps
		/// must change together.
		/// </summary>
		Dictionary<Type, Lazy<IAppService>> instances = new Dictionary<Type, Lazy<IAppService>>();
		Dictionary<string, Type> namesToTypes = new Dictionary<string, Type>();

		internal AppServiceProvider(RemoteApp app) {
			this.app = app;

			// each under the name of the app's service it calls, the trees under their schemes
			RegisterAppService<RemoteAppService>(ServiceNames.AutomationRpc);
			RegisterAppService<DiagnosticsInformationService>("$diagnosticsInformation");
			RegisterAppService<ObjectServiceProxy>(ServiceNames.ObjectRpc);
			RegisterAppService<ServiceClient>("$resourceProcessor");
			RegisterAppService<VisualTreeService>(ServiceNames.VisualRpc);
			RegisterAppService<FormsTreeService>(ServiceNames.FormsRpc);
			RegisterAppService<StorageFileService>(ServiceNames.StorageRpc);
			RegisterAppService<AutomationTree>(ServiceNames.Automation);
			RegisterAppService<FormsTree>(ServiceNames.Forms);
			RegisterAppService<StorageTree>(ServiceNames.Storage);
			RegisterAppService<VisualTree>(ServiceNames.Visual);
		}

		public T GetAppService<T>() where T : IAppService {
			Lazy<IAppService> appService;
			// Only the exact registered type matches, so asking for a base class or interface
			// throws.
			if (instances.TryGetValue(typeof(T), out appService)) {
				return (T)appService.Value;
			}
			
			throw new Exception("App Service " + typeof(T) +" cannot be found.");
		}

		public IAppService GetAppService(string serviceName) {
			IAppService returnValue;

			if (!TryGetAppService<IAppService>(serviceName, out returnValue)) {
				throw new Exception("App Service " + serviceName + " cannot be found.");
			}

			return returnValue;
		}

		/// <summary>
		/// Returns false when the name is unknown or the service is not a T; in the second case,
		/// reading Value has still created the service.
		/// </summary>
		public bool TryGetAppService<T>(string serviceName, out T appService) where T : class, IAppService {
			Type type;
			Lazy<IAppService> service;

			if (namesToTypes.TryGetValue(serviceName, out type) && instances.TryGetValue(type, out service)) {
				appService = service.Value as T;
				return appService != null;
			}

			appService = null;
			return false;
		}

		public void RegisterAppService<T>(string name) where T : IAppService, new() {
			if (name == null) {
				throw new ArgumentNullException("name");
			}

			// Registering a type again replaces its Lazy, so any earlier name for that type then
			// reaches the new instance, which carries the new name.
			instances[typeof(T)] = new Lazy<IAppService>(() => CreateProxy<T>(name));
			namesToTypes[name] = typeof(T);
		}

		IAppService CreateProxy<T>(string name) where T : IAppService, new() {
			Logger.Debug("{0} :: {1}", name, typeof(T));
			// App throws if the provider was built with a null app, and Lazy rethrows that same
			// exception on later reads.
			var instance = new T {
				Name = name,
				App = app
			};
			return instance;
		}
	}
}
