/*
 * Lists a connected app's performance counters. The service proxy is obtained synchronously, the
 * monitor list is fetched asynchronously, and each monitor becomes a PerformanceMonitorNode that
 * shares the one proxy.
 */
namespace FirstFloor.XamlSpy.Presentation.Performance
{
    using System.Linq;
    using System.Threading.Tasks;

    using FirstFloor.XamlSpy.Presentation.Apps;
    using FirstFloor.XamlSpy.Services.Client;

    public class PerformanceNode : ConnectedAppViewNode
    {
        public PerformanceNode(IHierarchicalViewModel owner, Client client)
            : base(owner, client)
        {
            this.DisplayName = "performance";
            this.Icon = owner.GetIcon("performance");
        }

        protected override async Task<Node[]> LoadNodesAsync()
        {
            var service = this.Client.GetPerformanceServiceProxy();
            var infos = await service.GetMonitorsAsync();
            return infos.Select(x => new PerformanceMonitorNode(this.Owner, service, x)).ToArray();
        }
    }
}
