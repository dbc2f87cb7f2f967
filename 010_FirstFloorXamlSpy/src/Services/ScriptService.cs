/*
 * Runs JavaScript with the Jint engine, exposed as the "script" service, and reaches Jint only
 * through reflection. ResolveType lazily loads the Jint.Portable assembly and caches it together
 * with the assemblies defining Windows.UI.Color and Windows.UI.Xaml.Application.
 * CreateJintInstance uses ResolveType to build the settings object. Execute then enables CLR
 * access, installs ResolveType as the script's type resolver and passes a VisualTreeObject as
 * "visualTree" before calling the static engine method. Script failures come back as an error
 * result, not as exceptions.
 */
using System;
using System.IO;
using System.Reflection;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Automation.Peers;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Automation;
using Windows.UI.Xaml.Controls;
using FirstFloor.XamlSpy.Services;


namespace FirstFloor.XamlSpy.Services {
	public class FileEventArgs : EventArgs {

		public FileEventArgs(int storeType, string path) {
			this.StoreType = storeType;
			this.Path = path;
		}

		public int StoreType { get; private set; }
		public string Path { get; private set; }
	}

	public class ScriptService : RpcService {

		public ScriptService() : base("script") { }

		public ScriptExecutionResultInfo Execute(string source) {
			DateTime start = DateTime.Now;
			bool resultIsError = false;
			string result;
			var settings = CreateJintInstance("Jint", "JintSettings");
			// Null means Jint.Portable could not be loaded; this is the only failure that is
			// thrown rather than returned.
			if (settings == null) {
				throw new InvalidOperationException("Missing Jint.Portable reference, cannot execute script");
			}
			Type engineType = ResolveType("Jint.JintEngine");
			Type settingsType = settings.GetType();
			try {
				settingsType.GetRuntimeProperty("AllowClr").SetValue(settings, true);
				settingsType.GetRuntimeProperty("TypeResolver").SetValue(settings, new Func<string, Type>(ResolveType));

				MethodInfo addParameterMethod = settingsType.GetRuntimeMethod("AddParameter", new Type[] { typeof(string), typeof(object) });
				addParameterMethod.Invoke(settings, new object[] {
					"visualTree",
					new XamlSpy.Script.VisualTreeObject()
				});

				MethodInfo executeMethod = engineType.GetRuntimeMethod("Execute", new Type[] {typeof(string), settingsType});
				result = (string)executeMethod.Invoke(null, new object[]{
					source,
					settings
				});
			} catch (TargetInvocationException ex) {
				resultIsError = true;
				result = ex.Message;
				if (ex.InnerException != null) {
					result = ex.InnerException.Message;
				}
			} catch (Exception ex) {
				resultIsError = true;
				result = ex.Message;
			}
			return new ScriptExecutionResultInfo {
				Elapsed = DateTime.Now - start,
				Result = result,
				ResultIsError = resultIsError
			};
		}

		private Assembly[] assemblies;

		private Type ResolveType(string fullname) {
			// If the load fails, assemblies stays null and null is returned, so the next call
			// tries the load again.
			if (assemblies == null) {
				Assembly jintPortable;
				try
				{
					jintPortable = Assembly.Load(new AssemblyName("Jint.Portable, Version=0.9.2.0, Culture=neutral, PublicKeyToken=2d21ec3cd074c59a"));
				}
				catch (FileNotFoundException)
				{
					return null;
				}
				assemblies = new[] {
					jintPortable,
					typeof(Windows.UI.Color).GetTypeInfo().Assembly,
					typeof(Windows.UI.Xaml.Application).GetTypeInfo().Assembly,
				};
			}
			Type type = null;
			// The first assembly in this order that contains the name wins; the result is null
			// when none does.
			foreach (var assembly in assemblies) {
				type = assembly.GetType(fullname);
				if (type != null) {
					break;
				}
			}
			return type;
		}

        private object CreateJintInstance(string ns, string typeName)
        {
            Type type = ResolveType(string.Format("{0}.{1}", ns, typeName));
            if (type != null)
            {
                return Activator.CreateInstance(type);
            }
            return null;
        }

	}
}
