/*
 * Keeps a registry of connected clients and pairs each newly registered Application with every
 * registered Explorer, or the reverse, so that the two sides of each pair can be joined directly.
 * RegisterClient2 checks the password and version, records the client under the lock, creates a
 * pending pair for each counterpart and sends UpdateClientInfo to both sides. Each side of a pair
 * then calls RegisterP2PClient. Once both endpoints of a pair are known, the connection is asked
 * to link them, both sides are told the result and the pair is dropped. One lock guards the client
 * table and the pair list.
 */
using FirstFloor.XamlSpy.Configuration;
using FirstFloor.XamlSpy.Networking;
using NLog;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace FirstFloor.XamlSpy.Services
{
    /// <summary>
    /// RPC service exposed under the name "P2P"; its public methods receive an RpcContext that
    /// identifies the calling endpoint.
    /// </summary>
    internal class P2PServerService : RpcService
    {
        #region Private Fields

        private static readonly Logger _logger = LogManager.GetLogger("P2PServerService");

        /// <summary>
        /// Registered clients keyed by ClientId; an entry is removed when its connection closes or
        /// when RemoveAllClients is called.
        /// </summary>
        private Dictionary<Guid, ClientInfo> _clients = new Dictionary<Guid, ClientInfo>();
        /// <summary>
        /// Pairs waiting until both sides have called RegisterP2PClient; a pair is removed once
        /// both endpoints are known.
        /// </summary>
        private List<P2PClientPair> _clientPairs = new List<P2PClientPair>();
        /// <summary>
        /// Guards _clients and _clientPairs; callers snapshot under it and send notifications
        /// outside it, except in RegisterP2PClient.
        /// </summary>
        private object _syncLock = new Object();
        private EventHandler<ClientRegisteredEventArgs> _clientRegistered;
        private RpcConnection _connection;
        private string _password;
        
        #endregion

        #region Constructor

        /// <summary>
        /// Subscribes to ConnectionClosed so a client is unregistered when its endpoint
        /// disconnects. An empty password is stored as null, so "" and null both mean no password.
        /// </summary>
        internal P2PServerService(RpcConnection connection, string password) : base("P2P")
        {
            if (connection == null) throw new ArgumentNullException("connection");
            _connection = connection;
            _connection.ConnectionClosed += Connection_ConnectionClosed;
            if (String.IsNullOrEmpty(password))
                password = null;
            _password = password;
        }

        #endregion

        #region Public Properties

        public event EventHandler<ClientRegisteredEventArgs> ClientRegistered
        {
            add { _clientRegistered += value; }
            remove { _clientRegistered -= value; }
        }

        #endregion

        #region Client Methods

        /// <summary>
        /// Passes a null password, so this succeeds only when the service was created without a
        /// password.
        /// </summary>
        public void RegisterClient(RpcContext context, ClientInfo client)
        {
            RegisterClient2(context, client, null);
        }

        /// <summary>
        /// Throws RpcException on a wrong password or an unsupported version, and ArgumentException
        /// from Dictionary.Add if the ClientId is already registered. On success it returns the
        /// current highlight settings loaded from configuration.
        /// </summary>
        public ClientRegistrationInfo RegisterClient2(RpcContext context, ClientInfo client, string password)
        {
            if (context == null) throw new ArgumentNullException("context");
            if (client == null) throw new ArgumentNullException("client");
            if (String.IsNullOrEmpty(password))
                password = null;

            // Both sides are normalized to null, so a client sending "" matches a server with no
            // password.
            if (password != _password)
                throw new RpcException("Incorrect password", null);

            // A null version is rejected; "1.9" gives Major 1 and is rejected, while "2.0" is
            // accepted. A malformed string makes the Version constructor throw.
            bool supported = false;
            if (client.XamlSpyVersion != null)
            {
                Version actualVersion = new Version(client.XamlSpyVersion);
                supported = actualVersion.Major >= 2;
            }
            if (!supported)
                throw new RpcException("Version not supported", null);

            // The endpoint comes from the call context, not from the client, so later
            // notifications go back to the caller.
            client.RemoteEndPoint = context.RemoteEndPoint;
            client.IsRemoteDevice = context.IsRemoteDevice;

            ClientInfo[] remoteClients;
            lock (_syncLock)
            {
                _clients.Add(client.ClientId, client);

                // An Application is matched with every registered Explorer; any other client type
                // is matched with every registered Application. The snapshot lets notification
                // happen outside the lock.
                remoteClients =
                    client.ClientType == ClientType.Application ?
                    _clients.Values.Where(c => c.ClientType == ClientType.Explorer).ToArray() :
                    _clients.Values.Where(c => c.ClientType == ClientType.Application).ToArray();
            }

            _logger.Debug(CultureInfo.InvariantCulture, "Process {0} {1} endpoint is {2}.", client.Name, client.ClientType, client.RemoteEndPoint);

            // Each counterpart gets its own pending pair with the new client as Client1.
            foreach (ClientInfo remoteClient in remoteClients)
            {
                NotifyClientRegistered(client, remoteClient);
            }

            // Raises ClientRegistered after all pairs have been queued.
            NotifyClientRegistered(client);

            // Configuration is loaded on every registration, so changes to the highlight settings
            // reach clients that register afterwards.
            Configuration.Config config = Configuration.Config.Load();
            HighlightElement highlight = config.Highlight;
            return new ClientRegistrationInfo
            {
                SelectionSettings = new SelectionSettings
                {
                    Animate = highlight.Animate,
                    BorderThickness = highlight.BorderThickness,
                    Color = highlight.Color.ToArgb(),
                    Fill = highlight.Fill,
                    SelectTemplatedParent = config.Explorer.AutoSelectTemplatedParent,
                    ShowTooltip = highlight.Tooltip
                }
            };
        }

        /// <summary>
        /// Sends to every registered client that matches test. The list is copied under the lock,
        /// and an exception for one client is discarded so the remaining clients still get the
        /// notification.
        /// </summary>
        internal void BroadcastServiceNotification(Func<ClientInfo, bool> test, string serviceName, string methodName, object[] args)
        {
            ClientInfo[] targetClients;
            lock (_syncLock)
            {
                targetClients = _clients.Values.Where(test).ToArray();
            }

            foreach (ClientInfo tc in targetClients)
            {
                try
                {
                    _connection.SendServiceNotification(tc.RemoteEndPoint, serviceName, methodName, args);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Forgets all clients and pending pairs, but does not close any connection.
        /// </summary>
        internal void RemoveAllClients()
        {
            lock (_syncLock)
            {
                _clients.Clear();
                _clientPairs.Clear();
            }
        }

        /// <summary>
        /// Called by each side of a pending pair. The caller's endpoint is stored as Client1 or
        /// Client2, and the call is acknowledged.
        /// </summary>
        public void RegisterP2PClient(RpcContext context, Guid clientId)
        {
            lock (_syncLock)
            {
                // find the pending pair the request belongs to and store its endpoint
                P2PClientPair pair = _clientPairs.Where(c => c.Client1Id == clientId).FirstOrDefault();
                // The Client1 side is matched first; only if none matches is the Client2 side
                // searched, and an unknown id throws.
                if (pair != null)
                {
                    pair.SetClient1(context.RemoteEndPoint);
                }
                else
                {
                    pair = _clientPairs.Where(c => c.Client2Id == clientId).FirstOrDefault();
                    if (pair == null)
                        throw new InvalidOperationException(String.Format(CultureInfo.InvariantCulture, Strings.Main_ByteEndPoint, context.RemoteEndPoint));
                    pair.SetClient2(context.RemoteEndPoint);
                }

                // Acknowledges the caller at the endpoint it called from.
                _connection.SendServiceNotification(context.RemoteEndPoint);

                // if both client are ready then notify client that P2P is now available and remove the pending client
                if (pair.Client1EndPoint != null && pair.Client2EndPoint != null)
                {
                    // Reached only when both sides have registered. A failure while linking them
                    // is not thrown; its message is sent to both sides as the error argument
                    // instead.
                    string error = null;
                    try
                    {
                        _connection.SendP2PNotification(pair.Client1EndPoint, pair.Client2EndPoint);
                    }
                    catch (Exception ex)
                    {
                        error = ex.Message;
                    }
                    _logger.Debug(CultureInfo.InvariantCulture, Strings.Main_OpeningP2PConnection2, pair.Client1EndPoint, pair.Client2EndPoint);

                    // Each side receives the other side's ClientInfo, together with the error,
                    // which is null on success.
                    _connection.SendServiceNotification(pair.Client1Info.RemoteEndPoint, ServiceName, "RegisterP2PComplete", pair.Client2Info, error);
                    _connection.SendServiceNotification(pair.Client2Info.RemoteEndPoint, ServiceName, "RegisterP2PComplete", pair.Client1Info, error);
                    _clientPairs.Remove(pair);
                }
            }
        }

        /// <summary>
        /// Queues a pending pair with newClient as Client1 and tells each side the other's
        /// ClientId, so both can call RegisterP2PClient.
        /// </summary>
        private void NotifyClientRegistered(ClientInfo newClient, ClientInfo existingClient)
        {
            lock (_syncLock)
            {
                _clientPairs.Add(new P2PClientPair { Client1Info = newClient, Client2Info = existingClient });
            }

            if (newClient.ClientType == existingClient.ClientType)
                throw new InvalidOperationException(Strings.Main_InternalErrorUNSPECIFIED);

            _connection.SendServiceNotification(newClient.RemoteEndPoint, ServiceName, "UpdateClientInfo", existingClient.ClientId);
            _connection.SendServiceNotification(existingClient.RemoteEndPoint, ServiceName, "UpdateClientInfo", newClient.ClientId);
        }

        /// <summary>
        /// Raises ClientRegistered on the calling thread when it has subscribers.
        /// </summary>
        private void NotifyClientRegistered(ClientInfo client)
        {
            if (_clientRegistered != null)
                _clientRegistered(this, new ClientRegisteredEventArgs(client));
        }

        /// <summary>
        /// Finds the client whose stored endpoint equals the closed one and removes it; a closed
        /// endpoint with no match is ignored.
        /// </summary>
        private void Connection_ConnectionClosed(object sender, ConnectionClosedEventArgs e)
        {
            lock (_syncLock)
            {
                ClientInfo clientInfo = _clients.Values.FirstOrDefault(c => c.RemoteEndPoint == e.EndPoint);
                if (clientInfo != null)
                {
                    _clients.Remove(clientInfo.ClientId);
                    _logger.Debug(CultureInfo.InvariantCulture, Strings.Main_ByteEndPoint2, clientInfo.Name, clientInfo.ClientType, clientInfo.RemoteEndPoint);
                }
            }
        }

        #endregion
    }
}
