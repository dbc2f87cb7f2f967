/*
 * Keeps a process-wide registry of services keyed by type; each service is created lazily on first
 * request and then shared. Named services also go into a name-to-type table, so a lookup by name
 * finds the type and then the same lazy instance a type lookup returns. The static constructor
 * registers the built-in set. OnInitialized creates and initializes those registered under an
 * IBootstrapService key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FirstFloor.XamlSpy.Services.Client;
using FirstFloor.XamlSpy.Services.Config;
using FirstFloor.XamlSpy.Services.Server;
using FirstFloor.XamlSpy.Services.Log;

namespace FirstFloor.XamlSpy.Services
{
    /// <summary>
    /// Provides access to services.
    /// </summary>
    public static class ServiceProvider
    {
        /// <summary>
        /// Lazy&lt;T&gt; built from a factory is thread-safe by default, so concurrent first
        /// requests still create one instance per entry.
        /// </summary>
        static Dictionary<Type, Lazy<IService>> services;
        static Dictionary<string, Type> namedServices;
        static Logger logger;

        static ServiceProvider()
        {
            services = new Dictionary<Type, Lazy<IService>>();
            namedServices = new Dictionary<string, Type>();

            // the services of the client, which the desktop and the agent share (the agent
            // registers its own with AgentServices), the settings, and the registration server
            RegisterService<ConfigService>();
            RegisterService<LogService>();
            RegisterService<ClientService>();
            RegisterService<ClientRpcService>("client-rpc");
            RegisterService<EventRpcService>("event-rpc");
            RegisterService<ServerService>();
            RegisterService<AppRegistrationService>("server-rpc");

            logger = LogManager.GetLogger("ServiceProvider");
        }

        /// <summary>
        /// Forces creation of each service whose key type is assignable to IBootstrapService, and
        /// then calls its Initialize.
        /// </summary>
        internal static void OnInitialized()
        {
            foreach (var service in services.Where(pair => typeof(IBootstrapService).IsAssignableFromEx(pair.Key)).Select(pair => (IBootstrapService)pair.Value.Value))
            {
                service.Initialize();
            }
        }

        public static T GetService<T>()
            where T : IService
        {
            Lazy<IService> lazyService;

            if (services.TryGetValue(typeof(T), out lazyService))
            {
                return (T)lazyService.Value;
            }

            throw new Exception("Service not found");
        }

        public static IService GetService(string serviceName)
        {
            Type serviceType;
            Lazy<IService> lazyService;

            if (namedServices.TryGetValue(serviceName, out serviceType) && services.TryGetValue(serviceType, out lazyService))
            {
                return lazyService.Value;
            }

            throw new Exception("Service not found");
        }

        public static T GetService<T>(string serviceName)
            where T : class, INamedService
        {
            var service = GetService(serviceName) as T;
            if (service == null)
                throw new Exception(TextFormatter.Format("Named service {0} is not of type {1}", serviceName, typeof(T)));

            return service;
        }

        public static IEnumerable<string> GetServiceNames<T>()
            where T : INamedService
        {
            return namedServices.Where(pair => typeof(T).IsAssignableFromEx(pair.Value)).Select(pair => pair.Key);
        }

        /// <summary>
        /// serviceType stores the instance under another key, such as an interface. Registering a
        /// key again replaces its entry, including an instance that was already created.
        /// </summary>
        public static void RegisterService<T>(Type serviceType = null)
            where T : IService, new()
        {
            Type resolvedServiceType = serviceType ?? typeof(T);
            services[resolvedServiceType] = new Lazy<IService>(() => CreateService<T>());
        }

        /// <summary>
        /// The entry is keyed by typeof(T), so registering one type under two names leaves both
        /// names pointing at a single instance whose Name is the later name.
        /// </summary>
        public static void RegisterService<T>(string name)
            where T : INamedService, new()
        {
            if (name == null)
                throw new ArgumentNullException("name");

            services[typeof(T)] = new Lazy<IService>(() => CreateNamedService<T>(name));
            namedServices[name] = typeof(T);
        }

        /// <summary>
        /// logger is assigned only at the end of the static constructor, so a service created
        /// before then finds it null and is created without logging.
        /// </summary>
        static IService CreateService<T>()
            where T : IService, new()
        {
            if (logger != null)
                logger.Debug("Creating service of type {0}", typeof(T));

            return new T();
        }

        static IService CreateNamedService<T>(string name)
            where T : INamedService, new()
        {
            logger.Debug("Creating named service '{0}' of type {1}", name, typeof(T));
            return new T { Name = name };
        }
    }
}
