using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using NLog;

namespace FirstFloor.XamlSpy.Networking {
    /// <summary>
    /// The relay server's side of its client connections (P2P generation wire): parses the requests
    /// that arrive on each, sends one-way notifications to any of them, and joins two of them into
    /// one peer connection, after which the bytes of each are forwarded to the other unread. The
    /// router RpcClient does the same for the object generation.
    /// </summary>
    internal abstract class RpcConnection : TcpServer {
        private static readonly Logger Log = LogManager.GetLogger("RpcConnection");
        private static long requestId;

        private readonly RpcSerializer serializer = new RpcSerializer();
        private readonly Dictionary<string, ReceiveState> receiveStates = new Dictionary<string, ReceiveState>();

        /// <summary>
        /// Connections reserved for a peer connection, by end point: null until paired, then the end
        /// point of the other one.
        /// </summary>
        private readonly Dictionary<string, string> peers = new Dictionary<string, string>();
        private readonly object syncRoot = new object();

        public event EventHandler<ConnectionClosedEventArgs> ConnectionClosed;

        protected RpcConnection(string address, int port, bool allowRemoteConnections)
            : base(address, port, allowRemoteConnections) {
        }

        protected RpcSerializer Serializer {
            get { return serializer; }
        }

        /// <summary>
        /// Calls a service method of the client at the end point without waiting for its answer.
        /// </summary>
        public void SendServiceNotification(string endPoint, string serviceName, string methodName, params object[] args) {
            var request = new RpcRequest {
                RequestId = Interlocked.Increment(ref requestId),
                ServiceName = serviceName,
                MethodName = methodName,
                Args = args
            };
            Log.Debug(CultureInfo.InvariantCulture, "Notifying {0}: {1}.{2}", endPoint, serviceName, methodName);
            Send(endPoint, serializer.SerializeWithLengthPrefix(request));
        }

        /// <summary>
        /// Reserves the connection at the end point for a peer connection (see SendP2PNotification).
        /// </summary>
        public void SendServiceNotification(string endPoint) {
            lock (syncRoot) {
                if (peers.ContainsKey(endPoint))
                    throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "End point {0} is already reserved", endPoint));
                peers[endPoint] = null;
            }
        }

        /// <summary>
        /// Joins two reserved connections: from now on what arrives on one is sent on the other.
        /// </summary>
        public void SendP2PNotification(string endPoint1, string endPoint2) {
            Log.Trace("Pairing {0} with {1}", endPoint1, endPoint2);
            lock (syncRoot) {
                CheckReserved(endPoint1);
                CheckReserved(endPoint2);
                peers[endPoint1] = endPoint2;
                peers[endPoint2] = endPoint1;
            }
        }

        private void CheckReserved(string endPoint) {
            if (endPoint == null)
                throw new ArgumentNullException("endPoint");
            string peer;
            if (!peers.TryGetValue(endPoint, out peer))
                throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "End point {0} is not reserved", endPoint));
            if (peer != null)
                throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "End point {0} is already paired with {1}", endPoint, peer));
        }

        protected override void HandleIncomingMessage(string endPoint, bool isRemote, byte[] data) {
            string peer;
            ReceiveState state;
            lock (syncRoot) {
                peers.TryGetValue(endPoint, out peer);
                if (!receiveStates.TryGetValue(endPoint, out state)) {
                    state = new ReceiveState();
                    receiveStates.Add(endPoint, state);
                }
            }

            if (peer != null) {
                // a peer connection: the two clients speak to each other
                Send(peer, data);
                return;
            }

            serializer.ParseMessages(data, state, message => {
                var request = message as RpcRequest;
                if (request != null) {
                    Log.Trace("Request from {0}: {1}.{2}", endPoint, request.ServiceName, request.MethodName);
                    ProcessRequest(endPoint, isRemote, request);
                } else if (message is RpcResponse) {
                    // the answer to a notification: nobody waits for it
                    Log.Trace("Response from {0}: {1}", endPoint, ((RpcResponse)message).RequestId);
                } else {
                    throw new InvalidOperationException("Unrecognized message from " + endPoint);
                }
            });
        }

        protected abstract void ProcessRequest(string endPoint, bool isRemote, RpcRequest request);

        /// <summary>
        /// A closed connection closes its peer too.
        /// </summary>
        protected override void OnClientClosed(string endPoint, string reason) {
            string peer = null;
            lock (syncRoot) {
                receiveStates.Remove(endPoint);
                if (peers.TryGetValue(endPoint, out peer))
                    peers.Remove(endPoint);
                // the peer's own close finds this end point gone and stops there
                if (peer != null && !peers.ContainsKey(peer))
                    peer = null;
            }
            if (peer != null)
                Disconnect(peer, reason);

            var handler = ConnectionClosed;
            if (handler != null)
                handler(this, new ConnectionClosedEventArgs(endPoint));
        }

        protected override void OnDisconnected() {
            base.OnDisconnected();
            lock (syncRoot) {
                receiveStates.Clear();
                peers.Clear();
            }
        }
    }
}
