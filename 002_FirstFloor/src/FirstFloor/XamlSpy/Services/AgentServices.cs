using FirstFloor.XamlSpy.Services.Members;
using FirstFloor.XamlSpy.Services.Tree;
using FirstFloor.XamlSpy.Services.UI;

namespace FirstFloor.XamlSpy.Services
{
    /// <summary>
    /// Registers the agent's own services with the ServiceProvider, which the agent shares with the
    /// desktop (005 builds it, with the client's services); done once, before the agent first asks
    /// for one of them.
    /// </summary>
    internal static class AgentServices
    {
        static bool registered;
        static object syncRoot = new object();

        public static void Register()
        {
            lock (syncRoot)
            {
                if (registered)
                    return;
                registered = true;

                ServiceProvider.RegisterService<ConverterService>();
                ServiceProvider.RegisterService<XamlSpyService>();

                ServiceProvider.RegisterService<DecoratorService>();
                ServiceProvider.RegisterService<DialogService>();

                // services that participate in member services

                ServiceProvider.RegisterService<MemberServiceProvider>();
                ServiceProvider.RegisterService<CollectionMemberService>();
                ServiceProvider.RegisterService<DictionaryMemberService>();
                ServiceProvider.RegisterService<ObjectMemberService>();
                ServiceProvider.RegisterService<ReadOnlyCollectionMemberService>();
                ServiceProvider.RegisterService<AutomationPeerMemberService>();
                ServiceProvider.RegisterService<StyleMemberService>();

                // tree services
                ServiceProvider.RegisterService<AutomationTreeService>("automation");
                ServiceProvider.RegisterService<AutomationRpcService>("automation-rpc");
                ServiceProvider.RegisterService<StorageTreeService>("storage");
                ServiceProvider.RegisterService<StorageRpcService>("storage-rpc");
                ServiceProvider.RegisterService<Tree.VisualTreeService>("visual");
                ServiceProvider.RegisterService<VisualRpcService>("visual-rpc");
                ServiceProvider.RegisterService<LogicalTreeService>("logical");
                ServiceProvider.RegisterService<XamarinFormsTreeService>("forms");
                ServiceProvider.RegisterService<XamarinFormsRpcService>("forms-rpc");

                // main service (implements both RPC server and RPC client for now)
                ServiceProvider.RegisterService<ObjectRpcService>("obj-rpc");

                if (ThreadHelper.HasUIThread)
                    ServiceProvider.OnInitialized();
            }
        }
    }
}
