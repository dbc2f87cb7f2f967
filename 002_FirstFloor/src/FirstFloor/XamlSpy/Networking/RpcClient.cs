/*
 * Carries request/response RPC over one TCP connection in both directions. Incoming bytes are cut
 * into messages by the serializer, which keeps partial data in receiveState between reads.
 * Requests are run through RpcMessageHandler on the UI thread, and two-way requests are answered
 * with a response that carries the same RequestId. Responses are matched to pending InvokeAsync
 * calls through responseHandlers. The connection context exists only between OnConnected and
 * OnClosed.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using FirstFloor.XamlSpy.Services;
using FirstFloor.XamlSpy.Services.Log;

namespace FirstFloor.XamlSpy.Networking {

    internal class RpcClient : TcpClient {

        private ArrayTypeCatalog serializer = new ArrayTypeCatalog();
        private RpcMessageHandler messageHandler = new RpcMessageHandler();
        /// <summary>
        /// Holds the bytes of a message that is split across reads, so the next OnDataReceived call
        /// can finish it; OnClosed clears it so a later connection does not start from leftover
        /// bytes.
        /// </summary>
        private ReceiveState receiveState = new ReceiveState();
        /// <summary>
        /// Pending two-way calls keyed by RequestId. Handlers are added by callers of InvokeAsync
        /// and removed on the receive path, so every access takes syncRoot.
        /// </summary>
        private Dictionary<long, Action<_Response>> responseHandlers = new Dictionary<long, Action<_Response>>();
        private object syncRoot = new object();

        private RpcContext context;
        public event EventHandler<ClosedEventArgs> Closed;

        private static Logger logger = LogManager.GetLogger("RpcClient");
        /// <summary>
        /// Static, so request ids keep increasing across every RpcClient in the process.
        /// RequestIdSyncRoot guards the increment, which is not atomic for a long.
        /// </summary>
        private static long RequestIdBase = 0;
        private static object RequestIdSyncRoot = new object();

        public RpcClient() { }

        internal RpcContext Context { get { return this.context; } }

        protected override void OnConnected() {
            logger.Debug("[{0}] Rpc connection established", RemoteEndPoint);
            // A new context per connection, always created with IsRemoteDevice false; request
            // handlers see it through ProcessRequest.
            this.context = new RpcContext(RemoteEndPoint, false);
        }

        protected override void OnClosing(string reason) {
            logger.Debug("[{0}] Connection closing (reason: {1})", RemoteEndPoint, reason);
        }

        protected override void OnClosed(string reason) {
            this.receiveState.Clear();
            this.context = null;

            if (this.Closed != null)
                this.Closed(this, new ClosedEventArgs(reason));
        }

        protected override void OnDataReceived(byte[] data) {
            // The callback runs once for each complete message, with its size in bytes. A message
            // that is neither a request nor a response throws NotSupportedException; like any
            // failure in a handler, it is logged and closes the connection.
            this.serializer.ParseMessages(data, this.receiveState, (message, messageSize) => {
                try {
                    var request = message as _Request;
                    if (request != null) {
                        this.ProcessRequest(request, messageSize);
                    } else {
                        var response = message as _Response;
                        if (response != null) {
                            this.ProcessResponse(response, messageSize);
                        } else throw new NotSupportedException();
                    }
                } catch (Exception ex) {
                    logger.Error(ex, "[{0}] Unhandled error in OnDataReceived", RemoteEndPoint);
                    this.Close();
                }
            });
        }

        /// <summary>
        /// The returned task completes with the matching response's result, faults with
        /// RpcException if the result is a serialized _Exception, or faults with TimeoutException
        /// after 10 seconds.
        /// </summary>
        public Task<TResult> InvokeAsync<TResult>(string serviceName, string methodName, params object[] args) {
            var request = this.CreateRequest(false, serviceName, methodName, args);
            var tcs = new TaskCompletionSource<TResult>();
            try {
                lock (this.syncRoot) {
                    this.responseHandlers.Add(request.RequestId, r => RpcMessageHandler.ProcessResponse(tcs, r));
                }

                // send the request after registering response callback (to avoid problems if response comes too quickly)
                this.SendRequest(request);

                // Blocks a thread-pool thread for up to 10 seconds. TrySetException does nothing
                // if a response already completed the task. Once the task has timed out and
                // faulted, RpcMessageHandler.ProcessResponse returns early, so a late response is
                // dropped.
                Task.Factory.StartNew(() => {
                    // use timeout to cancel operation
                    if (!tcs.Task.Wait(TimeSpan.FromSeconds(10))) {
                        var ex = new TimeoutException("RPC method call timed out");
                        ex.Data.Add("Service", serviceName);
                        ex.Data.Add("Method", methodName);
                        tcs.TrySetException(ex);

                        logger.Warn("[{0}] RPC request #{1} {2}.{3} timed out", RemoteEndPoint, request.RequestId, serviceName, methodName);
                    }
                }, CancellationToken.None, TaskCreationOptions.None, TaskScheduler.Default);
            } catch (Exception ex) {
                logger.Error(ex, "[{0}] InvokeAsync failed\r\n{1}", RemoteEndPoint);
                // Failures while registering or sending come back as a faulted task and are not
                // thrown to the caller.
                tcs.TrySetException(ex);
            }
            return tcs.Task;
        }

        /// <summary>
        /// Registers no handler, because the receiving side sends no reply when IsOneWay is set.
        /// </summary>
        public void InvokeOneWay(string serviceName, string methodName, params object[] args) {
            var request = this.CreateRequest(true, serviceName, methodName, args);
            this.SendRequest(request);
        }

        private _Request CreateRequest(bool oneWay, string serviceName, string methodName, params object[] args) {
            long requestId;
            lock (RequestIdSyncRoot) {
                // Post-increment: the first request in the process gets id 0, the next gets 1.
                requestId = RequestIdBase++;
            }

            return new _Request() {
                RequestId = requestId,
                IsOneWay = oneWay,
                ServiceName = serviceName,
                MethodName = methodName,
                Args = args
            };
        }

        private void SendRequest(_Request request) {
            // The length prefix lets the peer's ParseMessages find where each message ends in the
            // byte stream.
            byte[] packet = this.serializer.SerializeWithLengthPrefix(request);
            logger.Debug("[{0}] Sending RPC request #{1} {2}.{3} ({4} bytes)", RemoteEndPoint, request.RequestId, request.ServiceName, request.MethodName, packet.Length);
            this.SendData(packet);
        }

        private void ProcessRequest(_Request request, long messageSize) {
            logger.Debug("[{0}] Processing RPC request #{1} {2}.{3} ({4} bytes)", RemoteEndPoint, request.RequestId, request.ServiceName, request.MethodName, messageSize);

            // make sure we're running on UI thread
            ThreadHelper.BeginUIInvoke(() => {
                // process the request on the UI thread
                this.messageHandler.ProcessRequest(request, this.context, result => {
                    // A failure inside the handler arrives here as a serialized _Exception result.
                    // It is logged and then still sent back as the result, so the caller's task
                    // faults with an RpcException.
                    try {
                        var error = result as _Exception;
                        if (error != null) {
                            logger.Warn("[{0}] RPC request {1}.{2} resulted in error {3} ({4})\r\n{5}", RemoteEndPoint, request.ServiceName, request.MethodName, error.Message, error.FullTypeName, error.StackTrace);
                        }

                        if (!request.IsOneWay) {
                            var response = new _Response() {
                                RequestId = request.RequestId,
                                Result = result
                            };

                            byte[] responsePacket = this.serializer.SerializeWithLengthPrefix(response);
                            logger.Trace("[{0}] Sending RPC response #{1} {2}.{3} ({4} bytes)", RemoteEndPoint, request.RequestId, request.ServiceName, request.MethodName, responsePacket.Length);

                            this.SendData(responsePacket);
                        }
                    } catch (Exception ex) {
                        logger.Error(ex, "[{0}] Failed to send response for request {1}.{2}", RemoteEndPoint, request.ServiceName, request.MethodName);
                        // If the response cannot be serialized or sent, the connection is closed.
                        this.Close();
                    }
                });
            });
        }

        private void ProcessResponse(_Response response, long messageSize) {
            logger.Trace("[{0}] Processing RPC response #{1} ({2} bytes)", RemoteEndPoint, response.RequestId, messageSize);

            Action<_Response> responseHandler = null;
            lock (this.syncRoot) {
                // The handler is removed on the first match, so a second response with the same id
                // is dropped with a warning.
                if (this.responseHandlers.TryGetValue(response.RequestId, out responseHandler)) {
                    this.responseHandlers.Remove(response.RequestId);
                } else {
                    logger.Warn("[{0}] Dropping RPC response #{1}, original RPC request not found", RemoteEndPoint, response.RequestId);
                }
            }

            // Called outside the lock, so completing the caller's task never runs while syncRoot
            // is held.
            if (responseHandler != null)
                responseHandler(response);
        }

    }

}
