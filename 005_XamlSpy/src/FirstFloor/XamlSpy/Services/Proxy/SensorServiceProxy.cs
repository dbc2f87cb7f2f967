/*
 * Client-side proxy for the remote "Sensor" service: it reads current sensor readings and
 * registers or unregisters a client id as a listener.
 */
using System;
using System.Threading.Tasks;

namespace FirstFloor.XamlSpy.Services.Proxy
{
    using Client = FirstFloor.XamlSpy.Client;

    public class SensorServiceProxy : ServiceProxy
    {
        public SensorServiceProxy(Client client) : base(client, "Sensor")
        {
        }

        public Task<SensorReadingInfo[]> GetCurrentReadingsAsync()
        {
            return InvokeAsync<SensorReadingInfo[]>("GetCurrentReadings");
        }

        /// <summary>
        /// The remote result is discarded; the returned Task completes when the remote call does.
        /// </summary>
        public Task RegisterListenerAsync(Guid clientId)
        {
            return InvokeAsync<object>("RegisterListener", clientId);
        }

        public Task UnregisterListenerAsync(Guid clientId)
        {
            return InvokeAsync<object>("UnregisterListener", clientId);
        }
    }
}
