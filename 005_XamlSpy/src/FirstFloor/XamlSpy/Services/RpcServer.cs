using System;
using FirstFloor.XamlSpy.Networking;
using NLog;

namespace FirstFloor.XamlSpy.Services {
    /// <summary>
    /// The relay server's RPC end: hands each request to the method of the service that the
    /// provider holds under the request's service name, and sends back its result or error.
    /// </summary>
    internal class RpcServer : RpcConnection {
        private static readonly Logger Log = LogManager.GetLogger("RpcServer");

        private readonly RpcMessageHandler messageHandler;

        public RpcServer(string address, int port, bool allowRemoteConnections, RpcServiceProvider serviceProvider)
            : base(address, port, allowRemoteConnections) {
            this.messageHandler = new RpcMessageHandler(serviceProvider);
            SetName("RpcServer");
        }

        protected override void ProcessRequest(string endPoint, bool isRemote, RpcRequest request) {
            messageHandler.ProcessRequest(request, () => new RpcContext(endPoint, isRemote), (result, isError) => {
                try {
                    var response = new RpcResponse { RequestId = request.RequestId, Result = result, IsError = isError };
                    Send(endPoint, Serializer.SerializeWithLengthPrefix(response));
                }
                catch (Exception e) {
                    Log.Warn(e, "Failed to answer {0}", endPoint);
                    Disconnect(endPoint, e.GetRootCauseMessage());
                }
            });
        }
    }
}
