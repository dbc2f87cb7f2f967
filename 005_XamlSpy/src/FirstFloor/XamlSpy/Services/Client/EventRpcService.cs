namespace FirstFloor.XamlSpy.Services.Client
{
    /// <summary>
    /// Receives the events that a connected app's services send to the inspectors listening to
    /// them (the app's RpcEventService calls "event-rpc".OnEvent), and raises them on the app's
    /// tree.
    /// </summary>
    internal class EventRpcService : NamedService, IRpcService
    {
        public void OnEvent(RemoteApp app, string serviceName, string eventName, object[] args)
        {
            if (serviceName == ServiceNames.VisualRpc)
                app.GetVisualTree().OnEvent(eventName, args);
        }
    }
}
