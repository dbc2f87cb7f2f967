/*
 * Looks up RPC services either by name or by a type deriving from RpcService.
 */
using System.Runtime.CompilerServices;
using FirstFloor.XamlSpy.Resources;

namespace FirstFloor.XamlSpy.Services
{
    public interface IRpcServiceProvider
    {
        RpcService GetService(string serviceName);

        T GetService<T>() where T : RpcService;
    }
}
