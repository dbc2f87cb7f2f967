using System;
using FirstFloor.XamlSpy.Networking;

namespace FirstFloor.XamlSpy.Services
{
    /// <summary>
    /// The end of one peer connection attempt: the peer's client info and the connection to it, or
    /// the error that ended the attempt.
    /// </summary>
    internal class ConnectCompletedEventArgs : EventArgs
    {
        public ConnectCompletedEventArgs(Exception error, ClientInfo clientInfo, RpcClient rpcClient)
        {
            this.Error = error;
            this.ClientInfo = clientInfo;
            this.RpcClient = rpcClient;
        }

        public Exception Error { get; private set; }
        public ClientInfo ClientInfo { get; private set; }
        public RpcClient RpcClient { get; private set; }
    }
}
