using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FirstFloor.XamlSpy.Services;

namespace FirstFloor.XamlSpy.Networking
{
    /// <summary>
    /// A client of the relay server (XamlSpyServer) on the P2P wire, as the inspector
    /// (ExplorerClient) and the WPF agent (014's RegistrationClient) both are: it registers on its
    /// connection to the server, and each peer the server pairs it with gets a connection of its
    /// own, registered for the pair, which the server joins to the peer's. Both kinds of
    /// connection serve the given services, each call run by the given dispatch.
    /// </summary>
    internal sealed class P2PRegistration
    {
        private readonly RpcServiceProvider services;
        private readonly Action<Action> dispatch;
        private readonly Action<ClientInfo, RpcChannel> peerConnected;
        private readonly Dictionary<Guid, RpcChannel> pendingPeers = new Dictionary<Guid, RpcChannel>();
        private readonly Dictionary<Guid, RpcChannel> peers = new Dictionary<Guid, RpcChannel>();
        private readonly object syncRoot = new object();
        private string remoteAddress;
        private int remotePort;

        /// <param name="peerConnected">Runs, in the dispatch, for each peer connection the server joined.</param>
        public P2PRegistration(ClientInfo info, RpcServiceProvider services, Action<Action> dispatch, Action<ClientInfo, RpcChannel> peerConnected)
        {
            this.Info = info;
            this.services = services;
            this.dispatch = dispatch;
            this.peerConnected = peerConnected;
            services.RegisterService(new P2PService(this));
            this.Channel = new RpcChannel(services, dispatch);
            this.Channel.Closed += (sender, e) => this.ClosePeers();
        }

        public ClientInfo Info { get; private set; }

        /// <summary>
        /// The connection to the server.
        /// </summary>
        public RpcChannel Channel { get; private set; }

        /// <summary>
        /// Connects to the server and registers; the task fails when either step does (a wrong
        /// password, for one).
        /// </summary>
        public async Task<ClientRegistrationInfo> RegisterAsync(string address, int port, string password)
        {
            this.remoteAddress = address;
            this.remotePort = port;
            await this.Channel.Connect(address, port);
            this.Channel.Listen();
            try
            {
                return await this.Channel.InvokeAsync<ClientRegistrationInfo>("P2P", "RegisterClient2", this.Info, password);
            }
            catch (Exception)
            {
                this.Channel.Close();
                throw;
            }
        }

        /// <summary>
        /// The joined peer connections by the id of the peer.
        /// </summary>
        public KeyValuePair<Guid, RpcChannel>[] Peers
        {
            get
            {
                lock (this.syncRoot)
                {
                    return this.peers.ToArray();
                }
            }
        }

        /// <summary>
        /// Closes the peer connections, then the one to the server.
        /// </summary>
        public void Close()
        {
            this.ClosePeers();
            this.Channel.Close();
        }

        private void ClosePeers()
        {
            RpcChannel[] open;
            lock (this.syncRoot)
            {
                open = this.peers.Values.Concat(this.pendingPeers.Values).ToArray();
            }
            foreach (RpcChannel peer in open)
            {
                peer.Close();
            }
        }

        /// <summary>
        /// The server paired this client with a peer: a second connection registers for the pair.
        /// </summary>
        private async void ConnectPeer(Guid remoteClientId)
        {
            var peer = new RpcChannel(this.services, this.dispatch);
            lock (this.syncRoot)
            {
                this.pendingPeers[remoteClientId] = peer;
            }
            try
            {
                await peer.Connect(this.remoteAddress, this.remotePort);
                peer.Listen();
                await peer.InvokeAsync<object>("P2P", "RegisterP2PClient", this.Info.ClientId);
            }
            catch (Exception)
            {
                lock (this.syncRoot)
                {
                    this.pendingPeers.Remove(remoteClientId);
                }
                peer.Close();
            }
        }

        /// <summary>
        /// The server joined the peer connection with the peer's, or failed to.
        /// </summary>
        private void CompletePeer(ClientInfo remoteClient, string error)
        {
            RpcChannel peer;
            lock (this.syncRoot)
            {
                if (!this.pendingPeers.TryGetValue(remoteClient.ClientId, out peer))
                {
                    return;
                }
                this.pendingPeers.Remove(remoteClient.ClientId);
                if (error == null)
                {
                    this.peers[remoteClient.ClientId] = peer;
                }
            }
            if (error != null)
            {
                peer.Close();
                return;
            }
            peer.Closed += (sender, e) =>
            {
                lock (this.syncRoot)
                {
                    this.peers.Remove(remoteClient.ClientId);
                }
            };
            this.peerConnected(remoteClient, peer);
        }

        /// <summary>
        /// Receives the server's pairing notices on the connection to the server. Not exported, so
        /// a scan of an assembly's services leaves it out.
        /// </summary>
        private sealed class P2PService : RpcService
        {
            private readonly P2PRegistration registration;

            public P2PService(P2PRegistration registration)
                : base("P2P")
            {
                this.registration = registration;
            }

            public void UpdateClientInfo(Guid clientId)
            {
                this.registration.ConnectPeer(clientId);
            }

            public void RegisterP2PComplete(ClientInfo clientInfo, string error)
            {
                this.registration.CompletePeer(clientInfo, error);
            }
        }
    }
}
