using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading.Tasks;
using FirstFloor.XamlSpy.Services;

namespace FirstFloor.XamlSpy.Networking
{
    /// <summary>
    /// One TCP connection of the P2P wire, used both ways: it sends requests and waits for their
    /// responses, and answers the requests that arrive through the given services, each run by the
    /// given dispatch (the agent's UI thread; the inspector's synchronization context).
    /// </summary>
    internal sealed class RpcChannel
    {
        private const int BufferSize = 1024 * 8;

        private static long requestIdBase;

        private readonly RpcSerializer serializer = new RpcSerializer();
        private readonly ReceiveState receiveState = new ReceiveState();
        private readonly RpcMessageHandler messageHandler;
        private readonly Action<Action> dispatch;
        private readonly Dictionary<long, Action<RpcResponse>> responseHandlers = new Dictionary<long, Action<RpcResponse>>();
        private readonly object syncRoot = new object();
        private System.Net.Sockets.TcpClient client;
        private NetworkStream stream;
        private string remoteEndPoint;

        public event EventHandler Closed;

        public RpcChannel(IRpcServiceProvider serviceProvider, Action<Action> dispatch)
        {
            messageHandler = new RpcMessageHandler(serviceProvider);
            this.dispatch = dispatch;
        }

        public bool Connected
        {
            get { return remoteEndPoint != null; }
        }

        public string RemoteEndPoint
        {
            get { return remoteEndPoint; }
        }

        public async Task Connect(string address, int port)
        {
            var tcpClient = new System.Net.Sockets.TcpClient();
            await tcpClient.ConnectAsync(address, port);
            lock (syncRoot)
            {
                client = tcpClient;
                stream = tcpClient.GetStream();
                remoteEndPoint = tcpClient.Client.RemoteEndPoint.ToString();
            }
        }

        /// <summary>
        /// Reads until the connection closes; each complete message is handled as it arrives.
        /// </summary>
        public async void Listen()
        {
            var buffer = new byte[BufferSize];
            NetworkStream input = stream;
            try
            {
                while (Connected)
                {
                    int count = await input.ReadAsync(buffer, 0, buffer.Length);
                    if (count == 0)
                    {
                        break;
                    }
                    var data = new byte[count];
                    Array.Copy(buffer, data, count);
                    serializer.ParseMessages(data, receiveState, OnMessage);
                }
            }
            catch (Exception)
            {
            }
            Close();
        }

        private void OnMessage(object message)
        {
            var request = message as RpcRequest;
            if (request != null)
            {
                dispatch(() => messageHandler.ProcessRequest(request, () => new RpcContext(RemoteEndPoint, false), (result, isError) =>
                {
                    try
                    {
                        SendData(serializer.SerializeWithLengthPrefix(new RpcResponse { RequestId = request.RequestId, Result = result, IsError = isError }));
                    }
                    catch (Exception)
                    {
                        Close();
                    }
                }));
                return;
            }
            var response = message as RpcResponse;
            if (response == null)
            {
                Close();
                return;
            }
            Action<RpcResponse> handler;
            lock (syncRoot)
            {
                if (responseHandlers.TryGetValue(response.RequestId, out handler))
                {
                    responseHandlers.Remove(response.RequestId);
                }
            }
            if (handler != null)
            {
                handler(response);
            }
        }

        /// <summary>
        /// Sends a request without waiting for its answer.
        /// </summary>
        public void Send(string serviceName, string methodName, params object[] args)
        {
            try
            {
                SendData(serializer.SerializeWithLengthPrefix(CreateRequest(serviceName, methodName, args)));
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Fails with a TimeoutException when no answer comes within ten seconds.
        /// </summary>
        public Task<TResult> InvokeAsync<TResult>(string serviceName, string methodName, params object[] args)
        {
            var request = CreateRequest(serviceName, methodName, args);
            var task = new TaskCompletionSource<TResult>();
            lock (syncRoot)
            {
                responseHandlers.Add(request.RequestId, response => RpcMessageHandler.ProcessResponse(task, response));
            }
            try
            {
                SendData(serializer.SerializeWithLengthPrefix(request));
                Task.Delay(TimeSpan.FromSeconds(10)).ContinueWith(t =>
                {
                    lock (syncRoot)
                    {
                        responseHandlers.Remove(request.RequestId);
                    }
                    task.TrySetException(new TimeoutException(string.Format("RPC method call {0}.{1} timed out", serviceName, methodName)));
                });
            }
            catch (Exception e)
            {
                lock (syncRoot)
                {
                    responseHandlers.Remove(request.RequestId);
                }
                task.TrySetException(e);
            }
            return task.Task;
        }

        public void Close()
        {
            System.Net.Sockets.TcpClient closing;
            lock (syncRoot)
            {
                closing = client;
                client = null;
                stream = null;
                remoteEndPoint = null;
                responseHandlers.Clear();
            }
            if (closing == null)
            {
                return;
            }
            closing.Close();
            receiveState.Clear();
            var handler = Closed;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        private static RpcRequest CreateRequest(string serviceName, string methodName, object[] args)
        {
            long requestId = System.Threading.Interlocked.Increment(ref requestIdBase);
            return new RpcRequest { RequestId = requestId, ServiceName = serviceName, MethodName = methodName, Args = args };
        }

        private void SendData(byte[] data)
        {
            NetworkStream output = stream;
            if (output == null)
            {
                throw new InvalidOperationException("Cannot send data; not connected");
            }
            lock (output)
            {
                output.Write(data, 0, data.Length);
            }
        }
    }
}
