using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using FirstFloor.XamlSpy.Networking;
using FirstFloor.XamlSpy.Services;

namespace FirstFloor.XamlSpy
{
    /// <summary>
    /// The inspector's link to the relay server (XamlSpyServer): it registers as an explorer, and
    /// each app the server pairs it with gets a peer connection of its own, handed on as a Client.
    /// The calls the apps make back (UI, Sensor) and the events raised here run in the
    /// synchronization context the instance was made in (the UI thread), or where they arrive when
    /// there is none.
    /// </summary>
    public class ExplorerClient
    {
        public event EventHandler<ClientEventArgs> ClientConnected;
        public event EventHandler<ClientEventArgs> ClientDisconnected;

        private readonly RpcServiceProvider serviceProvider = new RpcServiceProvider();
        private readonly SynchronizationContext context = SynchronizationContext.Current;
        private readonly RpcChannel channel;
        private readonly ClientInfo me;
        private readonly Dictionary<Guid, RpcChannel> pendingPeers = new Dictionary<Guid, RpcChannel>();
        private readonly List<Client> clients = new List<Client>();
        private readonly object syncRoot = new object();
        private string remoteAddress;
        private int remotePort;

        public ExplorerClient()
        {
            this.serviceProvider.RegisterService(new P2PService(this));
            this.serviceProvider.RegisterService(new UICallbackService());
            this.serviceProvider.RegisterService(new SensorCallbackService());
            this.serviceProvider.RegisterService(new SystemService());

            this.channel = new RpcChannel(this.serviceProvider, this.Dispatch);
            this.channel.Closed += (sender, e) => this.CloseClients();

            this.me = new ClientInfo
            {
                ClientId = Guid.NewGuid(),
                ClientType = ClientType.Explorer,
                Platform = Platform.Wpf,
                Name = Process.GetCurrentProcess().ProcessName,
                XamlSpyVersion = typeof(ExplorerClient).Assembly.GetFileVersion()
            };
        }

        /// <summary>
        /// The id the apps know this inspector by (sensor listeners, selection callbacks).
        /// </summary>
        public Guid ClientId
        {
            get { return this.me.ClientId; }
        }

        public bool IsConnected
        {
            get { return this.channel.Connected; }
        }

        public Client[] Clients
        {
            get
            {
                lock (this.syncRoot)
                {
                    return this.clients.ToArray();
                }
            }
        }

        /// <summary>
        /// One of the services the apps call back, such as UICallbackService.
        /// </summary>
        public T GetService<T>() where T : RpcService
        {
            return this.serviceProvider.GetService<T>();
        }

        /// <summary>
        /// Connects to the relay server and registers; the task fails when either step does (a
        /// wrong password, for one).
        /// </summary>
        public async Task ConnectAsync(string address, int port, string password)
        {
            this.remoteAddress = address;
            this.remotePort = port;
            await this.channel.Connect(address, port);
            this.channel.Listen();
            try
            {
                await this.channel.InvokeAsync<ClientRegistrationInfo>("P2P", "RegisterClient2", this.me, password);
            }
            catch (Exception)
            {
                this.channel.Close();
                throw;
            }
        }

        /// <summary>
        /// Closes the connections to the apps, then the one to the server.
        /// </summary>
        public void Close()
        {
            this.CloseClients();
            this.channel.Close();
        }

        private void CloseClients()
        {
            RpcChannel[] open;
            lock (this.syncRoot)
            {
                open = this.clients.Select(c => c.Channel).Concat(this.pendingPeers.Values).ToArray();
            }
            foreach (RpcChannel peer in open)
            {
                peer.Close();
            }
        }

        private void Dispatch(Action action)
        {
            if (this.context != null)
            {
                this.context.Post(state => action(), null);
            }
            else
            {
                action();
            }
        }

        /// <summary>
        /// The server paired this inspector with an app: a second connection registers for the pair.
        /// </summary>
        private async void ConnectPeer(Guid remoteClientId)
        {
            var peer = new RpcChannel(this.serviceProvider, this.Dispatch);
            lock (this.syncRoot)
            {
                this.pendingPeers[remoteClientId] = peer;
            }
            try
            {
                await peer.Connect(this.remoteAddress, this.remotePort);
                peer.Listen();
                await peer.InvokeAsync<object>("P2P", "RegisterP2PClient", this.me.ClientId);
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
        /// The server joined the peer connection with the app's, or failed to.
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
            }
            if (error != null)
            {
                peer.Close();
                return;
            }

            var client = new Client(remoteClient, peer);
            lock (this.syncRoot)
            {
                this.clients.Add(client);
            }
            peer.Closed += (sender, e) =>
            {
                bool removed;
                lock (this.syncRoot)
                {
                    removed = this.clients.Remove(client);
                }
                if (removed)
                {
                    this.Dispatch(() => this.OnClientDisconnected(client));
                }
            };
            this.OnClientConnected(client);
        }

        private void OnClientConnected(Client client)
        {
            var handler = this.ClientConnected;
            if (handler != null)
            {
                handler(this, new ClientEventArgs(client));
            }
        }

        private void OnClientDisconnected(Client client)
        {
            var handler = this.ClientDisconnected;
            if (handler != null)
            {
                handler(this, new ClientEventArgs(client));
            }
        }

        /// <summary>
        /// Receives the server's pairing notices on the connection to the server.
        /// </summary>
        private sealed class P2PService : RpcService
        {
            private readonly ExplorerClient client;

            public P2PService(ExplorerClient client)
                : base("P2P")
            {
                this.client = client;
            }

            public void UpdateClientInfo(Guid clientId)
            {
                this.client.ConnectPeer(clientId);
            }

            public void RegisterP2PComplete(ClientInfo clientInfo, string error)
            {
                this.client.CompletePeer(clientInfo, error);
            }
        }
    }
}
