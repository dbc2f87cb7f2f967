using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using FirstFloor.XamlSpy;
using FirstFloor.XamlSpy.Networking;
using NLog;

/// <summary>
/// This is a base TCP server. It accepts clients asynchronously, keys each connection by its remote
/// endpoint string and passes received data to HandleIncomingMessage. Start and Stop can be called
/// repeatedly; only a change of state has any effect.
/// </summary>
internal abstract class TcpServer {
    private EventHandler connected;

    private EventHandler disconnected;

    private string endPoint;

    private bool allowRemoteConnections;

    private TcpListener listener;

    private bool isRunning;

    private string name;

    private ConcurrentDictionary<string, SocketConnection> connections = new ConcurrentDictionary<string, SocketConnection>();

    private object syncRoot = new object();

    /// <summary>
    /// The host must not be null; the port is passed unchecked to the endpoint helper.
    /// </summary>
    public TcpServer(string host, int port, bool allowRemoteConnections) {
        if (host == null)
            throw new ArgumentNullException (nameof(host));

        endPoint = NetworkingUtility.CreateEndPoint (host, port);
        this.allowRemoteConnections = allowRemoteConnections;
    }

    private static Logger Log = LogManager.GetLogger ("TcpServer");

    public void AddConnected (EventHandler value) {
        EventHandler e = connected;

        EventHandler o;

        // This is a lock-free add: it retries until no other thread has replaced the handler list
        // between the read and the swap, so concurrent subscribers are never lost.
        do {
            o = e;

            EventHandler combined = (EventHandler) Delegate.Combine (o, value);
            e = Interlocked.CompareExchange (ref connected, combined, o);
        }
        while (e != o);
    }

    public void RemoveConnected (EventHandler value) {
        EventHandler e = connected;

        EventHandler o;

        // This works like the add loop. Delegate.Remove returns null once the last handler is
        // removed, which leaves the event empty.
        do {
            o = e;

            EventHandler removed = (EventHandler) Delegate.Remove (o, value);
            e = Interlocked.CompareExchange (ref connected, removed, o);
        }
        while (e != o);
    }

    public void AddDisconnected (EventHandler value) {
        EventHandler e = disconnected;

        EventHandler o;

        do {
            o = e;

            EventHandler combined = (EventHandler) Delegate.Combine (o, value);
            e = Interlocked.CompareExchange (ref disconnected, combined, o);
        }
        while (e != o);
    }

    public void RemoveDisconnected (EventHandler value) {
        EventHandler e = disconnected;

        EventHandler o;

        do {
            o = e;

            EventHandler removed = (EventHandler) Delegate.Remove (o, value);
            e = Interlocked.CompareExchange (ref disconnected, removed, o);
        }
        while (e != o);
    }

    public string GetName() {
        return name;
    }

    protected void SetName (string value) {
        name = value;
    }

    public string GetEndPoint() {
        return endPoint;
    }

    public bool IsRunning() {
        lock (syncRoot) {
            return isRunning;
        }
    }

    public void Start() {
        lock (syncRoot){
        if (isRunning)
            return;

        Log.Trace (CultureInfo.InvariantCulture, "Starting server {0}.", GetName());

        listener = new TcpListener (NetworkingUtility.ParseEndPoint (endPoint));
        listener.Start();
        listener.BeginAcceptSocket (new AsyncCallback (OnSocketAccepted), null);
        Log.Info (CultureInfo.InvariantCulture, "Server {0} is listening on {1}.", GetName(), endPoint);

        isRunning = true;
        }
        // The connected event is raised outside the lock so that handlers can call IsRunning, Stop
        // or Send without blocking on syncRoot.
        OnConnected();
    }

    public void Stop() {
        lock (syncRoot){
        if (isRunning == false)
            return;

        Log.Trace (CultureInfo.InvariantCulture, "Stopping server {0}.", GetName());

        if (listener != null){
            listener.Stop();
            listener = null;
        }

        // Closing each connection here leaves its entry in the dictionary; entries are removed
        // only by Disconnect.
        foreach (SocketConnection connection in connections.Values)
            connection.Close();

        Log.Info (CultureInfo.InvariantCulture, "Server {0} stopped.", GetName());

        isRunning = false;
        }
        // The disconnected event is raised outside the lock for the same reason as in Start. It is
        // raised only when the server was actually running.
        OnDisconnected();
    }

    protected virtual void OnConnected() {
        // The handler is copied to a local first, so a concurrent unsubscribe cannot null the
        // field between the check and the call.
        EventHandler e = connected;

        if (e != null)
            e (this, EventArgs.Empty);
    }

    protected virtual void OnDisconnected() {
        EventHandler e = disconnected;

        if (e != null)
            e (this, EventArgs.Empty);
    }

    protected virtual void OnClientAccepted (string address) {}
    protected virtual void OnClientClosed (string address, string reason) {}
    protected virtual void HandleIncomingMessage (string address, bool isRemote, byte[] data) {}

    internal void OnDataReceived (SocketConnection connection, byte[] data) {
        HandleIncomingMessage (connection.RemoteAddress(), connection.IsRemote(), data);
    }

    protected void Send (string address, byte[] data) {
        if (address == null)
            throw new ArgumentNullException (nameof(address));

        if (data == null)
            throw new ArgumentNullException (nameof(data));

        // An empty payload returns quietly, even when the server is stopped or the address is
        // unknown.
        if (data.Length == 0)
            return;

        // The running check is made under the lock, but the send itself happens afterwards, so
        // Stop can still run between the check and the send.
        lock (syncRoot){
        if (isRunning == false){
            Log.Error ("Cannot send data, the server is not running.");
            throw new Exception (ErrorMessages.of());
        }
        }

        SocketConnection connection;

        if (connections.TryGetValue (address, out connection)){
            Log.Trace (CultureInfo.InvariantCulture, "Sending data to {0} ({1} bytes).", address, data.Length);
            connection.Send (data);
            return;
        }

        Log.Error (CultureInfo.InvariantCulture, "Client session has not been found: {0}", address);

        throw new Exception (string.Format (CultureInfo.InvariantCulture, ErrorMessages.oe(), new object[] {address}));
    }

    protected internal void Disconnect (string address, string reason) {
        SocketConnection connection;

        // TryRemove makes disconnecting happen only once per address; a second call only logs a
        // warning and does not raise OnClientClosed again.
        if (connections.TryRemove (address, out connection)){
            connection.Close();

            Log.Info (CultureInfo.InvariantCulture, "Client disconnected: {0} ({1})", address, reason);

            OnClientClosed (address, reason);
            return;
        }

        Log.Warn (CultureInfo.InvariantCulture, "Client session has not been found: {0}", address);
    }

    private bool IsConnectionAllowed (Socket socket) {
        IPEndPoint local = (IPEndPoint) socket.LocalEndPoint;
        IPEndPoint remote = (IPEndPoint) socket.RemoteEndPoint;

        if (local.Address.Equals (remote.Address) == false && allowRemoteConnections == false)
            return false;

        return true;
    }

    private void OnSocketAccepted (IAsyncResult result) {
        // After Stop the listener is null and a pending accept still completes; returning here
        // keeps that last callback from touching the stopped listener.
        if (IsRunning() == false)
            return;

        Log.Trace ("Wait for new connection.");

        // The next accept is queued before this one is finished, so a slow or failing client never
        // stops the listener from taking further connections.
        listener.BeginAcceptSocket (new AsyncCallback (OnSocketAccepted), null);

        string address = null;

        try
        {
            Socket socket = listener.EndAcceptSocket (result);

            if (socket.Connected){
                address = NetworkingUtility.ToString (socket.RemoteEndPoint);

                if (IsConnectionAllowed (socket)){
                    SocketConnection connection = new SocketConnection (this, socket);
                    // TryAdd keeps the first connection stored under an address; a second
                    // connection arriving with the same address string is not tracked.
                    connections.TryAdd (address, connection);

                    Log.Info (CultureInfo.InvariantCulture, "Client connected: {0}", address);

                    OnClientAccepted (address);
                    // Receiving starts only now, so the answer to a first request finds the connection.
                    connection.StartReceive();
                }
                else{
                    Log.Warn (CultureInfo.InvariantCulture, "Remote connection refused: {0}", address);
                    socket.Close();
                }
            }
            else{
                Log.Error (CultureInfo.InvariantCulture, "Accepted socket is not connected.", new object[0]);
                socket.Close();
            }

        }catch (Exception exception){
            Log.Error (exception, "Failed to accept a client connection.", new object[0]);

            // The address is set only once the socket is accepted and connected, so a failure
            // before that point has no session to remove.
            if (address != null){
                Log.Trace ("Disconnecting client: {0}", address);
                Disconnect (address, ExceptionExtensions.GetRootCauseMessage (exception));
            }
        }
    }
}
