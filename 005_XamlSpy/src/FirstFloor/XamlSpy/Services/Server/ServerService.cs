using FirstFloor.XamlSpy.Services.Config;

namespace FirstFloor.XamlSpy.Services.Server
{
    /// <summary>
    /// The object generation's registration server: apps (the agents and the inspectors) register
    /// with its "server-rpc" service (AppRegistrationService), which pairs them; the end point
    /// then joins the two connections of each pair. It listens where the settings say
    /// (ConfigService.Service).
    /// </summary>
    public class ServerService : IService
    {
        private RpcClient endPoint;
        private object syncRoot = new object();

        /// <summary>
        /// Returns the server's end point, made on first use.
        /// </summary>
        internal RpcClient CreateEndPoint()
        {
            lock (this.syncRoot)
            {
                if (this.endPoint == null)
                {
                    var settings = ServiceProvider.GetService<ConfigService>().Service;
                    this.endPoint = new RpcClient(settings.Address, settings.Port, settings.AllowRemoteConnections);
                }
                return this.endPoint;
            }
        }

        public void Start()
        {
            this.CreateEndPoint().Start();
        }

        /// <summary>
        /// Stops the server and forgets its end point and registrations, so that the next start
        /// listens where the settings say then.
        /// </summary>
        public void Stop()
        {
            this.CreateEndPoint().Stop();
            lock (this.syncRoot)
            {
                this.endPoint = null;
            }
            // the registration service joins the end point that it is made with
            ServiceProvider.RegisterService<AppRegistrationService>("server-rpc");
        }
    }
}
