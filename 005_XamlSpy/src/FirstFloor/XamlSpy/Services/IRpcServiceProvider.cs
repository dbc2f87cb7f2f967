/*
 * Looks up RPC services either by name or by service type.
 */
namespace FirstFloor.XamlSpy.Services {
    public interface IRpcServiceProvider {
        RpcService GetService(string serviceName);
        T GetService<T>() where T : RpcService;
    }
}
