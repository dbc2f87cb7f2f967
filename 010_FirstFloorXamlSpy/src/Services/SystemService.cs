/*
 * Under the "sys" service name, IsServiceAvailable reports whether the current connection's client
 * service provider returns a service for a given name.
 */
using System;

namespace FirstFloor.XamlSpy.Services {
	public class SystemService : RpcService {

		public SystemService() : base("sys") {}

		public bool IsServiceAvailable(string serviceName) {
			return XamlSpyConnection.Current.Client.ServiceProvider.GetService(serviceName) != null;
		}

		public XamlApplicationInfo GetApplicationInfo() {
			throw new NotSupportedException();
		}
	}
}
