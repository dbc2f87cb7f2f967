namespace FirstFloor.XamlSpy.Networking
{
    /// <summary>
    /// The caller of an RPC call, handed to a service method whose first parameter takes it. The
    /// file 005 builds (002's) adds the object generation's RemoteApp, which this assembly doesn't
    /// hold.
    /// </summary>
    internal class RpcContext
    {
        public RpcContext(string remoteEndPoint, bool isRemoteDevice)
        {
            this.RemoteEndPoint = remoteEndPoint;
            this.IsRemoteDevice = isRemoteDevice;
        }

        public string RemoteEndPoint { get; private set; }
        public bool IsRemoteDevice { get; private set; }
    }
}
