/*
 * Base for typed proxies that forward calls to one named service on a Client. Each instance binds
 * a client and a service name at construction. It also decides once whether the connected XamlSpy
 * version can use it.
 */
using System;
using System.Threading.Tasks;

namespace FirstFloor.XamlSpy.Services.Proxy
{
    using Client = FirstFloor.XamlSpy.Client;

    public abstract class ServiceProxy
    {
        private readonly Client client;
        private readonly string serviceName;
        private bool isSupported;

        protected ServiceProxy(Client client, string serviceName)
        {
            if (client == null)
                throw new ArgumentNullException("client");

            if (serviceName == null)
                throw new ArgumentNullException("serviceName");

            this.client = client;
            this.serviceName = serviceName;
            this.IsSupported = true;
            // The attribute is read from the runtime type, so a derived proxy declares its own
            // minimum version; without the attribute the proxy stays supported.
            RequiredVersionAttribute attr = (RequiredVersionAttribute)Attribute.GetCustomAttribute(this.GetType(), typeof(FirstFloor.XamlSpy.Services.Proxy.RequiredVersionAttribute));
            if (attr != null)
                IsSupported = client.XamlSpyVersion >= attr.Version;
        }

        public bool IsSupported
        {
            get
            {
                return this.isSupported;
            }
            private set
            {
                this.isSupported = value;
            }
        }
        

        public Client Client
        {
            get
            {
                return this.client;
            }
        }

        /// <summary>
        /// Every derived proxy call goes through here, with the service name given at construction
        /// placed before the method name.
        /// </summary>
        public Task<T> InvokeAsync<T>(string methodName, params object[] args)
        {
            return this.client.InvokeAsync<T>(this.serviceName, methodName, args);
        }
    }
}
