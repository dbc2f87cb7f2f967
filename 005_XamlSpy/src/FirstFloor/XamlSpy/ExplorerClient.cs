using System;
using System.Collections.Generic;
using System.Diagnostics;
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
        private readonly P2PRegistration registration;
        private readonly List<Client> clients = new List<Client>();
        private readonly object syncRoot = new object();

        public ExplorerClient()
        {
            this.serviceProvider.RegisterService(new UICallbackService());
            this.serviceProvider.RegisterService(new SensorCallbackService());
            this.serviceProvider.RegisterService(new SystemService());

            var me = new ClientInfo
            {
                ClientId = Guid.NewGuid(),
                ClientType = ClientType.Explorer,
                Platform = Platform.Wpf,
                Name = Process.GetCurrentProcess().ProcessName,
                XamlSpyVersion = typeof(ExplorerClient).Assembly.GetFileVersion()
            };
            this.registration = new P2PRegistration(me, this.serviceProvider, this.Dispatch, this.AddClient);
        }

        /// <summary>
        /// The id the apps know this inspector by (sensor listeners, selection callbacks).
        /// </summary>
        public Guid ClientId
        {
            get { return this.registration.Info.ClientId; }
        }

        public bool IsConnected
        {
            get { return this.registration.Channel.Connected; }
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
        public Task ConnectAsync(string address, int port, string password)
        {
            return this.registration.RegisterAsync(address, port, password);
        }

        /// <summary>
        /// Closes the connections to the apps, then the one to the server.
        /// </summary>
        public void Close()
        {
            this.registration.Close();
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
        /// The server joined a peer connection with an app's: the app is a Client until it closes.
        /// </summary>
        private void AddClient(ClientInfo remoteClient, RpcChannel peer)
        {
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
    }
}
