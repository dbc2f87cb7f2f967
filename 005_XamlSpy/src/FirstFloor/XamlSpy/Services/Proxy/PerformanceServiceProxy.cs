/*
 * Client-side proxy for the remote "Performance" service: it lists the available monitors and
 * fetches the next value of a named monitor.
 */
using System;
using System.Threading.Tasks;

namespace FirstFloor.XamlSpy.Services.Proxy
{
    using Client = FirstFloor.XamlSpy.Client;

    public class PerformanceServiceProxy : ServiceProxy
    {
        public PerformanceServiceProxy(Client client) : base(client, "Performance")
        {
        }

        public Task<PerformanceMonitorInfo[]> GetMonitorsAsync()
        {
            return InvokeAsync<PerformanceMonitorInfo[]>("GetMonitors");
        }

        /// <summary>
        /// A null name is rejected locally, before any remote call is made.
        /// </summary>
        public Task<double> ConsumeNextAsync(string perfMonName)
        {
            if (perfMonName == null) throw new ArgumentNullException("perfMonName");
            return InvokeAsync<double>("ConsumeNext", perfMonName);
        }
    }
}
