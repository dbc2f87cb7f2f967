namespace FirstFloor.XamlSpy.Networking {
    /// <summary>
    /// Tells an RPC service method who called it: handed in as the method's first argument when
    /// that parameter is of this type. The relay server's (P2P generation) form of 002's RpcContext,
    /// which adds the RemoteApp of the object generation (README).
    /// </summary>
    internal class RpcContext {

        public RpcContext(string remoteEndPoint, bool isRemoteDevice) {
            this.RemoteEndPoint = remoteEndPoint;
            this.IsRemoteDevice = isRemoteDevice;
        }

        public string RemoteEndPoint { get; private set; }
        public bool IsRemoteDevice { get; private set; }

    }

}
