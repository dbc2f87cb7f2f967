namespace FirstFloor.XamlSpy.Services
{
    /// <summary>
    /// A named service whose public methods answer remote calls; RpcMessageHandler finds it by the
    /// request's service name and calls the method of the request's method name.
    /// </summary>
    public interface IRpcService : INamedService
    {
    }
}
