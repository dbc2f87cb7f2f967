/*
 * Keeps a registry of connected client apps keyed by AppId and brokers peer-to-peer links between
 * them. Register checks the password and the client version, then records the caller's end point.
 * For every app already present, it queues an AppPair and asks both apps to RequestConnect. Each
 * side then calls RegisterP2P from a new connection. Once both end point names of a pair are
 * known, the server pairs them and tells both apps whether the link was made. _apps and
 * _p2pRequests are shared state guarded by _activeSync, and a server disconnect empties both.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using FirstFloor.XamlSpy;
using FirstFloor.XamlSpy.Networking;
using FirstFloor.XamlSpy.Services;
using FirstFloor.XamlSpy.Services.Config;
using FirstFloor.XamlSpy.Services.Server;
using NLog;

/// <summary>
/// Implements application registration service.
/// </summary>
internal sealed class AppRegistrationService : NamedService, IRpcService
{
    /// <summary>
    /// Defines applications by their identifier.
    /// </summary>
    private readonly Dictionary<Guid, _App> _apps = new Dictionary<Guid, _App>();
    /// <summary>
    /// Defines P2P requests.
    /// </summary>
    private readonly List<AppPair> _p2pRequests = new List<AppPair>();
    /// <summary>
    /// Only one registering/unregistering process at a time.
    /// </summary>
    private readonly object _activeSync = new object();

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="AppRegistrationService"/> class.
    /// </summary>
    public AppRegistrationService()
    {
        // On a disconnect, every registered app and every pending pair is discarded under
        // _activeSync, so later registrations start from an empty registry.
        var server = ServiceProvider.GetService<ServerService>().CreateEndPoint();
        server.AddDisconnected((sender, args) =>
        {
            lock (_activeSync)
            {
                _apps.Clear();
                _p2pRequests.Clear();
            }
        });

        server.AddMessageReceived(OnAppMessageRouted);
    }

    #endregion

    private static Logger Log = LogManager.GetCurrentClassLogger();

    #region Methods

    /// <summary>
    /// Handles the message received.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="MessageEventArgs"/> instance containing the event data.</param>
    private void OnAppMessageRouted(object sender, MessageEventArgs e)
    {
        // look for a client which endpoint is disconnected...
        lock (_activeSync)
        {
            // Apps are matched by end point, not AppId, and only the first app found at that end
            // point is removed. Removing it frees its AppId, so the same app can call Register
            // again without Dictionary.Add throwing on a duplicate key.
            var app = _apps.Values.FirstOrDefault(x => x.EndPoint == e.EndPoint);
            if (app != null)
            {
                _apps.Remove(app.AppId);

                Log.Debug(CultureInfo.InvariantCulture, "Reconnect request detected, unregistering {0}.", app);
            }
        }
    }

    /// <summary>
    /// Validates the app.
    /// </summary>
    /// <param name="app">The application.</param>
    private void ValidateApp(_App app)
    {
        // A missing version is rejected like an old one. new Version needs at least major.minor,
        // so "3" or malformed text throws from the constructor instead of with the mismatch
        // message. "3.1" passes and "2.9" reaches the throw below.
        if (app.XamlSpyVersion != null)
        {
            var version = new Version(app.XamlSpyVersion);
            if (version.Major >= 3)
            {
                return;
            }
        }

        throw new Exception(TextFormatter.Format(ErrorMessages.XamlSpyVersionMismatchMessage(), app.XamlSpyVersion));
    }

    /// <summary>
    /// Requests a P2P connection.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="target">The target.</param>
    private void RequestP2POperation(_App sender, _App target)
    {
        Log.Debug(CultureInfo.InvariantCulture, "Starting P2P operation {0}:{1} with {2}:{3}", sender.EndPoint, sender.Name, target.EndPoint, target.Name);

        // The pair is recorded before either app is asked to connect, so a quick RegisterP2P from
        // either side finds it. The sender is always FirstApp.
        lock (_activeSync)
        {
            var request = new AppPair();
            request.FirstApp(sender);
            request.SecondApp(target);
            _p2pRequests.Add(request);
        }

        var server = ServiceProvider.GetService<ServerService>();
        // These are one-way calls made outside the lock. Each app receives the other's AppId, and
        // RegisterP2P later matches incoming calls by these AppIds.
        server.CreateEndPoint().CallAsync(sender.EndPoint, ServiceNames.ClientRpc, "RequestConnect", new object[] { target.AppId });
        server.CreateEndPoint().CallAsync(target.EndPoint, ServiceNames.ClientRpc, "RequestConnect", new object[] { sender.AppId });
    }
    #endregion

    #region AppRegistrationService Members

    /// <summary>
    /// Registers the specified application.
    /// </summary>
    /// <param name="endPoint">The end point.</param>
    /// <param name="app">The app.</param>
    /// <param name="password">The password.</param>
    /// <returns>
    /// Non null result if successfully registered.
    /// </returns>
    public _AppRegistration Register(RpcContext endPoint, _App app, string password)
    {
        if (endPoint == null)
        {
            throw new ArgumentNullException("endPoint");
        }
        if (app == null)
        {
            throw new ArgumentNullException("app");
        }

        ConfigService config = ServiceProvider.GetService<ConfigService>();
        // Plain string equality against the configured password. A mismatch rejects the call
        // before the app is validated or stored.
        if (password != config.Service.Password)
        {
            throw new Exception(ErrorMessages.AccessIsDeniedToDebugService());
        }

        // check for valid xamlspy user agent version
        ValidateApp(app);

        // The recorded end point is the connection this call arrived on. Later remote calls and
        // OnAppMessageRouted match against it.
        app.EndPoint = endPoint.RemoteEndPoint;
        app.IsRemoteDevice = endPoint.IsRemoteDevice;

        Log.Debug(CultureInfo.InvariantCulture, "Registering new app {0}", app);
        _App[] apps;
        lock (_activeSync)
        {
            // Add throws for an AppId already registered, leaving the registry unchanged. The
            // snapshot of other apps is taken in the same lock, so the new app pairs only with
            // those present then. With two apps registered, a third creates two pairs, each with
            // the new app first.
            _apps.Add(app.AppId, app);
            apps = _apps.Values.Where(x => x != app).ToArray();
        }

        foreach (_App remoteApp in apps)
        {
            RequestP2POperation(app, remoteApp);
        }

        // Config is reloaded before its selection options and color are copied into the reply.
        config.Load();

        return new _AppRegistration
        {
            EndPoint = endPoint.RemoteEndPoint,
            IsRemoteDevice = endPoint.IsRemoteDevice,
            SelectionSettings = new _SelectionSettings
            {
                Options = config.Selection.Options,
                Color = config.Selection.Color
            }
        };
    }

    /// <summary>
    /// Registers a P2P connection.
    /// </summary>
    /// <param name="endPoint">The end point.</param>
    /// <param name="appId">The app identifier.</param>
    /// <exception cref="System.InvalidOperationException"></exception>
    public void RegisterP2P(RpcContext endPoint, Guid appId)
    {
        // Each side of a pending pair calls this from its new connection. If the caller's AppId is
        // the first app of a pending pair, its end point becomes FirstName. Otherwise it becomes
        // SecondName of the earliest pair where it is the second app. With neither, the call
        // throws.
        Log.Trace("Received P2P reconnect request from {0} {1}", endPoint.RemoteEndPoint, appId);
        lock (_activeSync)
        {
            // Only the earliest matching pair in list order is considered.
            AppPair request = _p2pRequests.Where(x => x.FirstApp().AppId == appId).FirstOrDefault();

            // initiator wins!
            if (request != null)
            {
                request.FirstName(endPoint.RemoteEndPoint);
            }
            else
            {
                request = _p2pRequests.Where(x => x.SecondApp().AppId == appId).FirstOrDefault();

                if (request == null)
                {
                    throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, ErrorMessages.ReconnectFailureMessage(), endPoint.RemoteEndPoint));
                }

                // override the target
                request.SecondName(endPoint.RemoteEndPoint);
            }

            var server = ServiceProvider.GetService<ServerService>();

            // The caller's name is reserved whether or not the other side has arrived yet.
            server.CreateEndPoint().ReserveName(endPoint.RemoteEndPoint);

            // Until both sides have called, the pair stays pending in _p2pRequests, and the second
            // call does the routing.
            if (request.FirstName() != null && request.SecondName() != null)
            {
                Exception exception = null;

                try
                {
                    // this is a p2p connection, 
                    // route first <-> second
                    server.CreateEndPoint().PairNames(request.FirstName(), request.SecondName());
                }
                catch (Exception e)
                {
                    // Only the root cause is kept, so its message is what both apps receive
                    // through OnError.
                    exception = e.GetRootCause();
                }

                if (exception == null)
                {

                    Log.Debug(CultureInfo.InvariantCulture, "P2P Routed Successfully {0}->{1}", request.FirstName(), request.SecondName());

                    // notify clients on new connection status
                    Task<object[]> task = Task.WhenAll<object>(
                                server.CreateEndPoint().CallAsync<object>(request.FirstApp().EndPoint, ServiceNames.ClientRpc, "OnAppConnecting", new object[] { request.SecondApp() }),
                                server.CreateEndPoint().CallAsync<object>(request.SecondApp().EndPoint, ServiceNames.ClientRpc, "OnAppConnecting", new object[] { request.FirstApp() })
                        );

                    // If the combined OnAppConnecting task has faulted, both apps get
                    // OnAppConnectFailed instead of OnAppConnected.
                    if (task.IsFaulted)
                    {
                        OnError(server, request, task.Exception.GetRootCause());
                    }
                    else
                    {
                        server.CreateEndPoint().CallAsync(request.FirstApp().EndPoint, ServiceNames.ClientRpc, "OnAppConnected", new object[] { request.SecondApp().AppId });
                        server.CreateEndPoint().CallAsync(request.SecondApp().EndPoint, ServiceNames.ClientRpc, "OnAppConnected", new object[] { request.FirstApp().AppId });
                    }
                }
                else
                {
                    OnError(server, request, exception);
                }

                // Once both sides have arrived, the pair is dropped whether routing succeeded or
                // failed, so another attempt needs a new pair from Register.
                _p2pRequests.Remove(request);
            }
        }
    }

    private void OnError(ServerService server, AppPair request, Exception exception)
    {
        // Both sides are notified, each with the other's AppId and the same message.
        string msg = exception.Message;

        Log.Warn(CultureInfo.InvariantCulture, "Failed to route P2P message {0}->{1} => {2}", request.FirstName(), request.SecondName(), msg);

        server.CreateEndPoint().CallAsync(request.FirstApp().EndPoint, ServiceNames.ClientRpc, "OnAppConnectFailed", new object[] { request.SecondApp().AppId, msg });
        server.CreateEndPoint().CallAsync(request.SecondApp().EndPoint, ServiceNames.ClientRpc, "OnAppConnectFailed", new object[] { request.FirstApp().AppId, msg });
    }

    /// <summary>
    /// The predicate runs under _activeSync, and the sends happen after the lock is released. A
    /// send that throws is logged and the loop continues with the next app, so one failing end
    /// point does not stop the broadcast.
    /// </summary>
    internal void BroadcastToApps(Func<_App, bool> predicate, string contract, string method, object[] args)
    {
        _App[] apps;
        lock (_activeSync)
        {
            apps = _apps.Values.Where(predicate).ToArray();
        }

        var server = ServiceProvider.GetService<ServerService>();
        foreach (_App app in apps)
        {
            try
            {
                server.CreateEndPoint().CallAsync(app.EndPoint, contract, method, args);
            }
            catch (Exception ex)
            {
                Log.Warn(CultureInfo.InvariantCulture, "Failed to send {0}.{1} to {2}: {3}", contract, method, app, ex);
            }
        }
    }
    #endregion
}
