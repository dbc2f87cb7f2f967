/*
 * Sets up peer-to-peer RPC links between this app and other apps, using the one connection that
 * ClientService keeps with the XAML Spy service. ClientService connects and registers this app,
 * holds the list of connected remote apps and raises Closed, AppConnected and AppDisconnected on
 * the UI thread. ClientRpcService keeps each P2P RpcClient in a table keyed by app id. The entry
 * is added by RequestConnect. OnAppConnecting then attaches a RemoteApp to it. OnAppConnected
 * moves it to ClientService, or OnAppConnectFailed drops it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using FirstFloor.XamlSpy.Networking;
using FirstFloor.XamlSpy.Services.Log;

namespace FirstFloor.XamlSpy.Services.Client
{
    class ClientRpcService : NamedService, IRpcService
    {
        Log.Logger logger = Log.LogManager.GetLogger("ClientRpcService");
        /// <summary>
        /// One entry per remote app id, and a second RequestConnect for the same id replaces the
        /// earlier entry. Every access goes through syncRoot because OnAppConnectFailed runs on
        /// whatever thread completes a connect task.
        /// </summary>
        Dictionary<Guid, RpcClient> pendingConnections = new Dictionary<Guid, RpcClient>();
        object syncRoot = new object();

        [Obfuscation(Feature = "renaming")]
        public void RequestConnect(Guid appId)
        {
            ClientService clientService = ServiceProvider.GetService<ClientService>();

            // A P2P link reuses the endpoint of the main service connection, so it can only be
            // requested while that connection reports Connected.
            if (!clientService.IsConnected)
                throw new InvalidOperationException("Not connected");

            logger.Debug("Received P2P connection request for remote app {0}", appId);

            RpcClient pendingRpcClient = new RpcClient();
            // The client is stored before connecting, so that OnAppConnecting and OnAppConnected
            // can find it as soon as RegisterP2P triggers them.
            lock (syncRoot)
            {
                pendingConnections[appId] = pendingRpcClient;
            }

            // Any outcome other than RanToCompletion, faulted or canceled, takes the failure path
            // in the else branch.
            pendingRpcClient.ConnectAsync(clientService.RemoteEndPoint).ContinueWith(t =>
            {
                if (t.Status == TaskStatus.RanToCompletion)
                {
                    // established connection successfully
                    
                    // now register with the client, which will cause the client to receive an OnAppConnecting()
                    // message that contains the _App instance of this app
                    pendingRpcClient.InvokeAsync<object>("server-rpc", "RegisterP2P", clientService.App.AppId).ContinueWith(t2 =>
                    {
                        // Only a faulted RegisterP2P is reported here. On success the rest of the
                        // handshake arrives as separate OnAppConnecting and OnAppConnected calls.
                        OnAppConnectFailed(appId, t2.Exception.GetRootCauseMessage());
                    }, TaskContinuationOptions.OnlyOnFaulted);
                }
                else
                {
                    OnAppConnectFailed(appId, t.Exception.GetRootCauseMessage());
                }
            });
        }

        /// <summary>
        /// Looks up without removing, for the middle handshake step. An unknown id throws instead
        /// of returning null.
        /// </summary>
        RpcClient GetPendingRpcClient(Guid appId)
        {
            RpcClient rpcClient;

            lock (syncRoot)
            {
                if (!pendingConnections.TryGetValue(appId, out rpcClient))
                    throw new Exception(TextFormatter.Format("App does not exist (id: {0})", appId));
            }

            return rpcClient;
        }

        /// <summary>
        /// Lookup and removal share one lock, so two completions for the same id cannot both get
        /// the client; the second one throws as an unknown app.
        /// </summary>
        RpcClient RemovePendingRpcClient(Guid appId)
        {
            RpcClient rpcClient;

            lock (syncRoot)
            {
                if (!pendingConnections.TryGetValue(appId, out rpcClient))
                    throw new Exception(TextFormatter.Format("App does not exist (id: {0})", appId));

                pendingConnections.Remove(appId);
            }

            return rpcClient;
        }

        /// <summary>
        /// Wraps the received app description in a RemoteApp bound to the pending client and parks
        /// it on that client's Context until OnAppConnected picks it up.
        /// </summary>
        [Obfuscation(Feature = "renaming")]
        public void OnAppConnecting(_App app)
        {
            if (app == null)
                throw new ArgumentNullException("app");

            RpcClient pendingRpcClient = GetPendingRpcClient(app.AppId);
            pendingRpcClient.Context.RemoteApp = new RemoteApp(app, pendingRpcClient);
        }

        /// <summary>
        /// Removes the entry and hands the RemoteApp that OnAppConnecting stored to ClientService,
        /// which adds it to Apps and raises AppConnected. If OnAppConnecting has not run first,
        /// this class has set no RemoteApp.
        /// </summary>
        [Obfuscation(Feature = "renaming")]
        public void OnAppConnected(Guid appId)
        {
            RpcClient pendingRpcClient = RemovePendingRpcClient(appId);
            ServiceProvider.GetService<ClientService>().OnAppConnectCompleted(pendingRpcClient.Context.RemoteApp);
        }

        /// <summary>
        /// Throws if the id is no longer pending. The reason is only logged and no event is raised.
        /// </summary>
        [Obfuscation(Feature = "renaming")]
        public void OnAppConnectFailed(Guid appId, string reason)
        {
            RemovePendingRpcClient(appId);

            logger.Error("Failed to establish P2P connection with remote app {0} (reason: {1})", appId, reason);
        }
    }


    /// <summary>
    /// Provides client services that handle interaction with the server.
    /// </summary>
    public class ClientService : IService
    {
        /// <summary>
        /// The single service connection, created once in the constructor and reused by later
        /// ConnectAsync calls, so its Closed handler is attached only once.
        /// </summary>
        RpcClient rpcClient;
        /// <summary>
        /// Connected remote apps. This list is changed only under syncRoot, by
        /// OnAppConnectCompleted, OnAppRpcClientClosed and Close.
        /// </summary>
        List<RemoteApp> apps = new List<RemoteApp>();
        _App app;
        RemoteAppCollection appsReadOnly;
        Log.Logger logger = LogManager.GetLogger("ClientService");
        object syncRoot = new object();

        public event EventHandler<ClosedEventArgs> Closed;
        public event EventHandler<AppEventArgs> AppConnected;
        public event EventHandler<AppDisconnectedEventArgs> AppDisconnected;

        public ClientService()
        {
            appsReadOnly = new RemoteAppCollection(apps);

            rpcClient = new RpcClient();
            rpcClient.Closed += OnRpcClientClosed;
        }

        /// <summary>
        /// Handlers run on the UI thread even when the trigger comes from a network continuation.
        /// Copying the delegate first keeps an unsubscribe between the check and the call from
        /// causing a null call.
        /// </summary>
        void OnClosed(string reason)
        {
            ThreadHelper.BeginUIInvoke(() =>
            {
                var closed = Closed;
                if (closed != null)
                {
                    closed(this, new ClosedEventArgs(reason));
                }
            });
        }

        void OnAppConnected(RemoteApp app)
        {
            ThreadHelper.BeginUIInvoke(() =>
            {
                var appConnected = AppConnected;
                if (appConnected != null)
                {
                    appConnected(this, new AppEventArgs(app));
                }
            });
        }

        void OnAppDisconnected(RemoteApp app, string reason)
        {
            ThreadHelper.BeginUIInvoke(() =>
            {
                var appDisconnected = AppDisconnected;
                if (appDisconnected != null)
                {
                    appDisconnected(this, new AppDisconnectedEventArgs(app, reason));
                }
            });
        }

        /// <summary>
        /// Only Connected counts. A client that is still connecting reports false, so
        /// RequestConnect rejects P2P requests during that time.
        /// </summary>
        public bool IsConnected
        {
            get { return rpcClient.Status == ConnectionStatus.Connected; }
        }

        public RemoteAppCollection Apps
        {
            get { return appsReadOnly; }
        }

        internal _App App
        {
            get
            {
                if (app == null)
                    app = DeploymentHelper.DefineMe();

                return app;
            }
        }

        /// <summary>
        /// Gets the LAN IP and port that this app exposes XamlSpy on (e.g. 192.168.1.23:55556).
        /// </summary>
        public string LocalEndPoint
        {
            get
            {
                return App.EndPoint;
            }
        }

        /// <summary>
        /// Gets the LAN IP and port of the connected XAML Spy service.
        /// </summary>
        public string RemoteEndPoint
        {
            get { return rpcClient.RemoteEndPoint; }
        }

        /// <summary>
        /// The returned task completes only after both the connection and the Register call
        /// succeed, and yields the selection settings. A failure at either stage faults it with the
        /// base exception and closes the connection. Must be called on the UI thread while
        /// Disconnected.
        /// </summary>
        internal System.Threading.Tasks.Task<_SelectionSettings> ConnectAsync(string remoteAddress, int remotePort, string password)
        {
			logger.Info("Connecting to XAML Spy service at {0}:{1}", remoteAddress, remotePort);

			ThreadHelper.RequireUIThread();

			if (rpcClient.Status != ConnectionStatus.Disconnected)
				throw new InvalidOperationException("Already connected or busy connecting");

			// just in case
			Close();

            _App app = this.App;

            TaskCompletionSource<_SelectionSettings> taskSource = new TaskCompletionSource<_SelectionSettings>();
            try
            {
                // Exceptions thrown synchronously in this block, such as from CreateEndPoint, go
                // to the catch below and come back through the returned task rather than being
                // thrown to the caller.
                var endpoint = NetworkingUtility.CreateEndPoint(remoteAddress, remotePort);

                rpcClient.ConnectAsync(endpoint).ContinueWith(t =>
                {
                    if (t.IsFaulted)
                    {
                        logger.Error((Exception)t.Exception, "Failed to connect to XAML Spy service");
                        taskSource.SetException(t.Exception.GetBaseException());
                        Close();
                    }
                    else
                    {
                        rpcClient.InvokeAsync<_AppRegistration>("server-rpc", "Register", app, password).ContinueWith(t2 =>
                        {
                            if (t2.IsFaulted)
                            {
                                logger.Error((Exception)t2.Exception, "Failed to register app");
                                taskSource.SetException(t2.Exception.GetBaseException());
                                Close();
                            }
                            else
                            {
                                // The registration reply gives the endpoint this app is exposed
                                // on, which LocalEndPoint returns, and whether it is a remote
                                // device.
                                this.App.EndPoint = t2.Result.EndPoint;
                                this.App.IsRemoteDevice = t2.Result.IsRemoteDevice;
                                taskSource.SetResult(t2.Result.SelectionSettings);
                            }
                        });
                    }
                });
            }
            catch (Exception e)
            {
                logger.Error(e, "Failed to connect to XAML Spy service");
                taskSource.SetException(e);
                Close();
            }

            return taskSource.Task;
        }

        /// <summary>
        /// Returns at once when already Disconnected. The app list is copied and cleared under the
        /// lock, then each P2P client is closed outside the lock and its handler detached. Because
        /// apps is already empty, a Closed those clients raise before the handler is detached finds
        /// no match and only logs a warning. No event is raised here.
        /// </summary>
        public void Close()
        {
            if (rpcClient.Status == ConnectionStatus.Disconnected)
                return;

            logger.Info("Closing connection with XAML Spy service");

            RemoteApp[] remoteApps;
            lock (syncRoot)
            {
                remoteApps = apps.ToArray();
                apps.Clear();
            }

            app.EndPoint = null;
            app.IsRemoteDevice = false;
            rpcClient.Close();

            foreach (RemoteApp remoteApp in remoteApps)
            {
                remoteApp.RpcClient.Close();
                remoteApp.RpcClient.Closed -= OnAppRpcClientClosed;
            }
        }

        /// <summary>
        /// When the main connection drops, Close tears down all P2P links and then Closed is raised
        /// with the connection's reason.
        /// </summary>
        void OnRpcClientClosed(object sender, ClosedEventArgs e)
        {
            logger.Info("Lost connection with XAML Spy service (reason: {0})", e.Reason);

            Close();
            OnClosed(e.Reason);
        }

        /// <summary>
        /// Matches the sender by reference. An app that is no longer listed, for instance after
        /// Close, is logged as unknown and raises no AppDisconnected.
        /// </summary>
        void OnAppRpcClientClosed(object sender, ClosedEventArgs e)
        {
            RemoteApp remoteApp = null;
            lock (syncRoot)
            {
                remoteApp = apps.FirstOrDefault(p => p.RpcClient == (RpcClient)sender);
                if (remoteApp != null)
                    apps.Remove(remoteApp);
            }

            if (remoteApp != null)
            {
                logger.Info("Lost connection with app {0} (reason: {1})", remoteApp.Name, e.Reason);
                remoteApp.RpcClient.Closed -= OnAppRpcClientClosed;
                OnAppDisconnected(remoteApp, e.Reason);
            }
            else
            {
                logger.Warn("Lost connection with unknown app (reason: {0})", e.Reason);
            }
        }

        /// <summary>
        /// Called from ClientRpcService.OnAppConnected. The disconnect handler is attached before
        /// the app enters the list, so a later drop of a listed app is reported.
        /// </summary>
        internal void OnAppConnectCompleted(RemoteApp app)
        {
            logger.Info("P2P connection with remote app established ({0})", app);
            app.RpcClient.Closed += OnAppRpcClientClosed;

            lock (syncRoot)
            {
                apps.Add(app);
            }

            OnAppConnected(app);
        }
    }


    /// <summary>
    /// Carries the remote app for AppConnected. AppDisconnectedEventArgs adds the reason taken from
    /// the closed client.
    /// </summary>
    public class AppEventArgs : EventArgs
    {
        public AppEventArgs(RemoteApp app)
        {
            App = app;
        }

        public RemoteApp App
        {
            get;
            private set;
        }
    }

    public class AppDisconnectedEventArgs : AppEventArgs
    {
        public AppDisconnectedEventArgs(RemoteApp app, string reason)
            : base(app)
        {
            Reason = reason;
        }

        public string Reason
        {
            get;
            private set;
        }
    }
}
