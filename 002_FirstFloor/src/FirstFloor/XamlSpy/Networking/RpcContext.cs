/*
 * Per-connection data passed to RPC service methods: the peer's endpoint, a remote-device flag,
 * and a RemoteApp that stays null until something assigns it.
 */
using FirstFloor.XamlSpy.Services.Log;

namespace FirstFloor.XamlSpy.Networking {
    internal class RpcContext {

        public RpcContext(string remoteEndPoint, bool isRemoteDevice) {
            this.RemoteEndPoint = remoteEndPoint;
            this.IsRemoteDevice = isRemoteDevice;
        }

        public string RemoteEndPoint { get; private set; }
        public bool IsRemoteDevice { get; private set; }
        public RemoteApp RemoteApp { get; internal set; }

    }

}
