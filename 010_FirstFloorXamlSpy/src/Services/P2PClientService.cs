using System;
using System.Collections.Generic;
using FirstFloor.XamlSpy.Networking;

namespace FirstFloor.XamlSpy.Services
{
    /// <summary>
    /// Client side of the relay's peer pairing. The relay calls UpdateClientInfo with the id of a
    /// new peer; a second connection to the relay is then opened and registered for that peer, and
    /// the relay joins it to the peer's. RegisterP2PComplete, sent on the main connection, ends the
    /// attempt: ConnectCompleted then hands on the peer connection, which serves this app's
    /// services to the peer.
    /// </summary>
    internal class P2PClientService : RpcService
    {
        public event EventHandler<ConnectCompletedEventArgs> ConnectCompleted;

        private RpcServiceProvider serviceProvider;
        private XamlSpyClient client;
        private Dictionary<Guid, RpcClient> pendingClients = new Dictionary<Guid, RpcClient>();
        private object syncRoot = new object();

        public P2PClientService(RpcServiceProvider serviceProvider, XamlSpyClient client)
            : base("P2P")
        {
            this.serviceProvider = serviceProvider;
            this.client = client;
        }

        /// <summary>
        /// Called by the relay when a peer registers.
        /// </summary>
        public async void UpdateClientInfo(Guid remoteClientId)
        {
            var rpcClient = new RpcClient(this.serviceProvider);
            lock (this.syncRoot)
                this.pendingClients[remoteClientId] = rpcClient;

            try
            {
                await rpcClient.Connect(this.client.RemoteEndPoint);
                rpcClient.Listen();
                // The answer comes as RegisterP2PComplete on the main connection, once the peer
                // has registered its side too.
                rpcClient.InvokeAsync(ServiceName, "RegisterP2PClient", this.client.ClientId);
            }
            catch (Exception e)
            {
                if (TryRemovePending(remoteClientId) != null)
                {
                    rpcClient.Close();
                    OnConnectCompleted(new ConnectCompletedEventArgs(e, null, rpcClient));
                }
            }
        }

        /// <summary>
        /// Called by the relay when the peer connection is joined, or failed with the given error.
        /// </summary>
        public void RegisterP2PComplete(ClientInfo remoteClientInfo, string error)
        {
            var rpcClient = TryRemovePending(remoteClientInfo.ClientId);
            if (rpcClient == null)
                return;

            Exception exception = null;
            if (error != null)
            {
                exception = new RpcException(error);
                rpcClient.Close();
            }
            OnConnectCompleted(new ConnectCompletedEventArgs(exception, remoteClientInfo, rpcClient));
        }

        private RpcClient TryRemovePending(Guid remoteClientId)
        {
            RpcClient rpcClient;
            lock (this.syncRoot)
            {
                if (this.pendingClients.TryGetValue(remoteClientId, out rpcClient))
                    this.pendingClients.Remove(remoteClientId);
            }
            return rpcClient;
        }

        private void OnConnectCompleted(ConnectCompletedEventArgs e)
        {
            var handler = this.ConnectCompleted;
            if (handler != null)
                handler(this, e);
        }
    }
}
