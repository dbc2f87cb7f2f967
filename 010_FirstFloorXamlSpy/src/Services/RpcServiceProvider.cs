using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace FirstFloor.XamlSpy.Services
{
    /// <summary>
    /// Provides methods allowing one to register and use RPC services.
    /// </summary>
    public class RpcServiceProvider : IRpcServiceProvider
    {
        // Stores services by name; "P2P" and "p2p" are one service
        private Dictionary<string, RpcService> services = new Dictionary<string, RpcService>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Registers the specified service.
        /// </summary>
        public void RegisterService(RpcService service)
        {
            // Validate arguments
            if (service == null)
            {
                throw new ArgumentNullException("service");
            }

            // Check that service isn't registered already
            if (services.ContainsKey(service.ServiceName))
            {
                throw new InvalidOperationException(
                    String.Format(CultureInfo.InvariantCulture, 
                    Resources.RpcServiceAlreadyExists, service.ServiceName));
            }

            // Register service
            services[service.ServiceName] = service;
        }

        /// <summary>
        /// Registers services that can be found in the specified assembly.
        /// </summary>
        public void RegisterServicesFromAssembly(Assembly assembly)
        {
            // Validate arguments
            if (assembly == null)
            {
                throw new ArgumentNullException("assembly");
            }

            // Find service types
            var serviceTypes = from t in assembly.GetExportedTypesSafe()
                               let tInfo = t.GetTypeInfo()
                               where tInfo.IsSubclassOf(typeof(RpcService))
                               where !tInfo.IsAbstract
                               where tInfo.DeclaredConstructors.Any(c => !c.GetParameters().Any())
                               select t;

            // Instantiate services
            foreach (var serviceType in serviceTypes)
            {
                RpcService service;
                try
                {
                    // Activator needs that constructor to be public. A non-public one throws here
                    // and is rewrapped as ArgumentException.
                    service = (RpcService)Activator.CreateInstance(serviceType);
                }
                catch (Exception e)
                {
                    // This shouldn't happen unless somebody is intentionally creating faulty services
                    throw new ArgumentException(
                        String.Format(CultureInfo.InvariantCulture, 
                        Resources.InvalidRpcServiceType, serviceType), e);
                }

                // Register
                RegisterService(service);
            }
        }

        /// <summary>
        /// Returns the service with the specified name or <c>null</c> if no service with such name exists.
        /// </summary>
        public RpcService GetService(string serviceName)
        {
            RpcService service;
            // A null serviceName makes TryGetValue throw ArgumentNullException.
            if (services.TryGetValue(serviceName, out service))
            {
                return service;
            }

            return null;
        }

        /// <summary>
        /// Retrieves a service of the specified type if one is registered,
        /// or returns <c>null</c> otherwise.
        /// </summary>
        public T GetService<T>() where T : RpcService
        {
            // When several registered services are of type T, Dictionary gives no defined order
            // for which one is returned.
            return services.Values.OfType<T>().FirstOrDefault();
        }
    }
}
