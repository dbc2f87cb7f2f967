using System;
using System.Collections.Generic;

namespace FirstFloor.XamlSpy.Services {

    /// <summary>
    /// The build tasks' services: one instance of each type, made on first use. (002's
    /// ServiceProvider is the in-app one: it registers the agent's WPF services.)
    /// </summary>
    internal static class ServiceProvider {
        static Dictionary<Type, object> services = new Dictionary<Type, object>();

        public static T GetService<T>()
            where T : class, new() {
            lock (services) {
                object service;
                if (!services.TryGetValue(typeof(T), out service)) {
                    service = new T();
                    services.Add(typeof(T), service);
                }
                return (T)service;
            }
        }
    }
}
