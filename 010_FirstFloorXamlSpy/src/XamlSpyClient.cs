/*
 * Runs one app's side of a remote connection: a single RpcClient links it to a host, where it
 * registers itself with a ClientInfo and password, while peers arriving through the P2P service
 * are tracked as RemoteClient entries. Initialize checks the UI thread and wires the RPC client,
 * the P2P service and the services found by assembly scan into one RpcServiceProvider. The peer
 * list is guarded by syncRoot, and all three public events are raised through the UI dispatcher.
 * Connect opens a session and Close ends it, together with its peers.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Windows.ApplicationModel;
using FirstFloor.XamlSpy.Networking;
using FirstFloor.XamlSpy.Services;
using FirstFloor.XamlSpy.UI;

namespace FirstFloor.XamlSpy
{
    public class XamlSpyClient
    {
        public event EventHandler Closed;
        public event EventHandler<RemoteClientEventArgs> RemoteClientConnected;
        public event EventHandler<RemoteClientEventArgs> RemoteClientClosed;

        /// <summary>
        /// Every access locks syncRoot, and code that works on peers outside the lock uses a
        /// ToArray copy.
        /// </summary>
        private List<RemoteClient> remoteClients = new List<RemoteClient>();
        private object syncRoot = new object();
        private RpcServiceProvider serviceProvider;
        private P2PClientService p2pClientService;
        private RpcClient rpcClient;
        /// <summary>
        /// Identity sent with RegisterClient2 on each Connect; its ClientId is a new Guid per
        /// instance.
        /// </summary>
        private ClientInfo me;
        private GridLayoutFileManager gridLayoutFileManager;

        internal XamlSpyClient()
        {
            // The internal constructor always registers the client as an Application.
            this.Initialize(ClientType.Application);
        }

        private void Initialize(ClientType clientType)
        {
            ThreadHelper.CheckUIThread();

            // The provider comes first because the RPC client, the P2P service and the assembly
            // scan all use it.
            var serviceProvider = new RpcServiceProvider();
            this.serviceProvider = serviceProvider;

            this.rpcClient = new RpcClient(this.serviceProvider);
            this.rpcClient.Closed += this.OnRpcClientClosed;

            this.p2pClientService = new P2PClientService(this.serviceProvider, this);
            this.p2pClientService.ConnectCompleted += this.OnP2PClientServiceConnectCompleted;
            serviceProvider.RegisterService(this.p2pClientService);

            var clientAssembly = this.GetType().GetTypeInfo().Assembly;
            // GetType returns the runtime type, so for a subclass the scan covers the subclass's
            // assembly.
            serviceProvider.RegisterServicesFromAssembly(clientAssembly);

            var storageService = serviceProvider.GetService<StorageService>();
            // Without a StorageService the grid layout manager stays null.
            if (storageService != null)
                this.gridLayoutFileManager = new GridLayoutFileManager(storageService);

            this.me = CreateClientInfo(clientType);
        }

        private ClientInfo CreateClientInfo(ClientType clientType)
        {
            var appxPackage = Package.Current;

            var clientInfo = new ClientInfo
            {
                AutomationId = VisualCues.WindowAutomationId,
                ClientId = Guid.NewGuid(),
                ClientType = clientType,
                Name = Windows.ApplicationModel.Core.CoreApplication.Id,
                Platform = Platform.WinRt,
                Tag = string.Format(CultureInfo.InvariantCulture, "{0}!{1}", appxPackage.Id.FamilyName, Windows.ApplicationModel.Core.CoreApplication.Id),
                XamlSpyVersion = typeof(XamlSpyClient).GetTypeInfo().Assembly.GetName().Version.ToString(),
            };

            // Not awaited: Name holds the application id until the manifest loads, and then
            // DisplayName replaces it on the same object.
            this.LoadClientNameAsync(clientInfo);

            return clientInfo;
        }

        private async void LoadClientNameAsync(ClientInfo clientInfo)
        {
            // get app name
            var manifest = await AppxManifest.LoadManifest();
            clientInfo.Name = manifest.DisplayName;
        }

        private void OnP2PClientServiceConnectCompleted(object sender, ConnectCompletedEventArgs e)
        {
            // A failed peer connection is dropped with no event raised.
            if (e.Error != null)
                return;

            var remoteClient = new RemoteClient(e.ClientInfo, e.RpcClient);
            // Listens on the peer's own RPC client so the entry can later be found by reference
            // and removed.
            e.RpcClient.Closed += this.OnRemoteRpcClientClosed;

            lock (this.syncRoot)
                this.remoteClients.Add(remoteClient);

            this.OnRemoteClientConnected(remoteClient);
        }

        /// <summary>
        /// Closing the main RPC client drops all peers without raising RemoteClientClosed for each,
        /// then raises Closed.
        /// </summary>
        private void OnRpcClientClosed(object sender, EventArgs e)
        {
            lock (this.syncRoot)
                this.remoteClients.Clear();

            this.OnClosed();
        }

        private void OnRemoteRpcClientClosed(object sender, EventArgs e)
        {
            RemoteClient remoteClient = null;

            lock (this.syncRoot)
            {
                // Matching is by reference to the RpcClient that raised Closed; a second close for
                // the same client finds nothing and raises no event.
                remoteClient = this.remoteClients.FirstOrDefault(c => object.ReferenceEquals(c.RpcClient, sender));
                if (remoteClient != null)
                    this.remoteClients.Remove(remoteClient);
            }

            // The event is raised after the lock is released.
            if (remoteClient != null)
                this.OnRemoteClientClosed(remoteClient);
        }

        private void OnClosed()
        {
            // The null check runs inside the queued lambda, so it sees the handlers attached when
            // it runs on the UI thread, not when queued.
            ThreadHelper.BeginUIInvoke(() =>
            {
                if (this.Closed != null)
                    this.Closed(this, EventArgs.Empty);
            });
        }

        private void OnRemoteClientConnected(RemoteClient remoteClient)
        {
            ThreadHelper.BeginUIInvoke(() =>
            {
                if (this.RemoteClientConnected != null)
                    this.RemoteClientConnected(this, new RemoteClientEventArgs(remoteClient));
            });
        }

        private void OnRemoteClientClosed(RemoteClient remoteClient)
        {
            ThreadHelper.BeginUIInvoke(() =>
            {
                if (this.RemoteClientClosed != null)
                    this.RemoteClientClosed(this, new RemoteClientEventArgs(remoteClient));
            });
        }

        public string RemoteEndPoint
        {
            get { return this.rpcClient.RemoteEndPoint; }
        }

        public bool Connected
        {
            get { return this.rpcClient.Connected; }
        }

        public Guid ClientId
        {
            get { return this.me.ClientId; }
        }

        public RpcServiceProvider ServiceProvider
        {
            get { return this.serviceProvider; }
        }

        /// <summary>
        /// Chains three steps into one task: open the endpoint, start listening, then register with
        /// the "p2p" service via RegisterClient2; the task completes only after the registration
        /// reply. Each failure faults the task with the root cause; failures after the connect
        /// step, or a synchronous throw, also close the RPC client.
        /// </summary>
        public Task Connect(string remoteAddress, int remotePort, string password)
        {
            var tcs = new TaskCompletionSource<object>();

            try
            {
                var endPoint = NetworkingUtility.CreateEndPoint(remoteAddress, remotePort);
                var task = this.rpcClient.Connect(endPoint);
                task.ContinueWith(t =>
                {
                    if (t.IsFaulted)
                    {
                        tcs.SetException(t.Exception.GetRootCause());
                        return;
                    }
 
                    try
                    {
                        this.rpcClient.Listen();

                        // The peer list is reset before registering, so peers from an earlier
                        // session do not carry over.
                        lock (this.syncRoot)
                            this.remoteClients.Clear();
 
                        var resultTask = this.rpcClient.InvokeAsync<object>("p2p", "RegisterClient2", this.me, password);
                        resultTask.ContinueWith(t2 =>
                        {
                            if (t2.IsFaulted)
                            {
                                tcs.SetException(t2.Exception.GetRootCause());

                                // make sure rpc client is closed
                                this.rpcClient.Close();
                                return;
                            }

                            // Success carries no value; only completion matters.
                            tcs.SetResult(null);
                        });
                    }
                    catch (Exception ex)
                    {
                        tcs.TrySetException(ex);

                        // make sure rpc client is closed
                        this.rpcClient.Close();
                    }
                });
            }
            catch (Exception ex)
            {
                tcs.SetException(ex);

                // make sure rpc client is closed
                this.rpcClient.Close();
            }

            return tcs.Task;
        }

        /// <summary>
        /// Walks a ToArray copy so the list may change while peers close; the main client is closed
        /// after them.
        /// </summary>
        public void Close()
        {
            lock (this.syncRoot)
                foreach (var remoteClient in this.remoteClients.ToArray())
                    remoteClient.RpcClient.Close();

            this.rpcClient.Close();
        }

        /// <summary>
        /// Returns a snapshot array, so callers can enumerate it while peers come and go.
        /// </summary>
        public IEnumerable<RemoteClient> RemoteClients
        {
            get
            {
                lock (this.syncRoot)
                    return this.remoteClients.ToArray();
            }
        }

        /// <summary>
        /// Calls on the filtered copy run outside the lock, and no InvokeAsync result is awaited.
        /// </summary>
        internal void BroadcastAsync(ClientType clientType, string serviceName, string methodName, params object[] args)
        {
            RemoteClient[] remoteClients;
            lock (this.syncRoot)
                remoteClients = this.remoteClients.Where(client => client.ClientType == clientType).ToArray();

            foreach (var client in remoteClients)
                client.InvokeAsync(serviceName, methodName, args);
        }

        internal Guid[] BroadcastAsync(IEnumerable<Guid> clientIds, string serviceName, string methodName, params object[] args)
        {
            // A null or empty id sequence returns null rather than an empty array.
            if (clientIds == null || clientIds.Count() == 0)
                return null;

            RemoteClient[] remoteClients;
            // Pairs every peer with every requested id and keeps the matches, e.g. peers A, B with
            // ids [B, C] give [B]; unknown ids are skipped, and a duplicated id makes that peer
            // appear, and be invoked, twice.
            lock (this.syncRoot)
                remoteClients = this.remoteClients // all remote clients.
                    .SelectMany(client => clientIds, (client, id) => new { client, id }) // selected ids.
                    .Where(a => a.client.ClientId == a.id) // selected clients.
                    .Select(a => a.client) // selected clients.
                    .ToArray();

            foreach (var client in remoteClients)
                client.InvokeAsync(serviceName, methodName, args);

            // Returns the ids actually reached, so the caller can tell which requested ids had no
            // connected peer.
            return remoteClients.Select(client => client.ClientId).ToArray();
        }
    }
}
