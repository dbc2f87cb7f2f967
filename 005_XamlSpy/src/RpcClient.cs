using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using FirstFloor.XamlSpy;
using FirstFloor.XamlSpy.Networking;
using NLog;

namespace FirstFloor.XamlSpy.Services.Server;

/// <summary>
/// Sends requests to connected end points and forwards messages between paired end points.
/// </summary>
internal sealed partial class RpcClient : TcpServer
{
    /// <summary>
    /// Handlers are swapped in by compare-and-exchange, never under _lock, so raising the event
    /// reads one snapshot without locking.
    /// </summary>
    private EventHandler<MessageEventArgs> _messageRouted;
    
    /// <summary>
    /// Per-endpoint buffer kept between reads so a message split across several receives can be
    /// reassembled by the serializer.
    /// </summary>
    private readonly Dictionary<string, ReceiveState> _waveHandlers = new Dictionary<string, ReceiveState>();
    /// <summary>
    /// Callbacks keyed by request id; an entry is removed exactly once, when its response arrives
    /// or on disconnect.
    /// </summary>
    private readonly Dictionary<long, Action<_Response>> _activeRequests = new Dictionary<long, Action<_Response>>();

    /// <summary>
    /// Static, so ids are unique across every RpcClient in the process, not just this one.
    /// </summary>
    private static long _requestId;

    // paired end point names by end point.
    private readonly Dictionary<string, string> _waves = new Dictionary<string, string>();
    
    private readonly object _lock = new object();
    private readonly ArrayTypeCatalog _serializer;
    private static readonly Logger Log = LogManager.GetCurrentClassLogger();
    private readonly RpcMessageHandler _endPointProvider;
    

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="RpcClient"/> class.
    /// </summary>
    /// <param name="host">
    /// The end point.
    /// </param>
    /// <param name="port">
    /// The port.
    /// </param>
    /// <param name="flow">
    /// Flow.
    /// </param>
    public RpcClient(string host, int port, bool flow)
        : base(host, port, flow)
    {
        _serializer = new ArrayTypeCatalog();

        _endPointProvider = new RpcMessageHandler();

        SetName(typeof(RpcClient).FullName);
    }

    #endregion

    /// <summary>
    /// Registers a handler for a received message.
    /// </summary>
    /// <param name="handler">
    /// The handler.
    /// </param>
    /// <remarks>
    /// To remove the handler, call <see cref="RemoveMessageReceived" />
    /// </remarks>
    /// <see cref="RemoveMessageReceived" />
    public void AddMessageReceived(EventHandler<MessageEventArgs> handler)
    {
        EventHandler<MessageEventArgs> oldHandler;

        // Retries until no other thread replaced the delegate between the read and the exchange; a
        // lost race just loops again.
        do
        {
            oldHandler = _messageRouted;
            var newHandler = (EventHandler<MessageEventArgs>)Delegate.Combine(oldHandler, handler);
            if (ReferenceEquals(Interlocked.CompareExchange(ref _messageRouted, newHandler, oldHandler), oldHandler))
            {
                break;
            }
        }
        while (true);
    }

    /// <summary>
    /// Unregisters a handler for a received message.
    /// </summary>
    /// <param name="handler">
    /// The handler.
    /// </param>
    /// <remarks>
    /// To register the handler, call AddMessageReceived
    /// </remarks>
    /// <see cref="AddMessageReceived" />
    public void RemoveMessageReceived(EventHandler<MessageEventArgs> handler)
    {
        EventHandler<MessageEventArgs> oldHandler;

        // Same lock-free retry as AddMessageReceived; removing a handler that is not registered
        // leaves the delegate unchanged.
        do
        {
            oldHandler = _messageRouted;
            var newHandler = (EventHandler<MessageEventArgs>)Delegate.Remove(oldHandler, handler);
            if (ReferenceEquals(Interlocked.CompareExchange(ref _messageRouted, newHandler, oldHandler), oldHandler))
            {
                break;
            }
        }
        while (true);
    }

    #region Methods

    /// <summary>
    /// Raises the message event for the specified end point.
    /// </summary>
    /// <param name="endPoint">
    /// The end point.
    /// </param>
    /// <param name="message">
    /// The message.
    /// </param>
    private void OnMessageRouted(string endPoint, string message)
    {
        // Copied to a local so a concurrent removal cannot null the field between the check and
        // the call.
        EventHandler<MessageEventArgs> handler = _messageRouted;

        if (handler != null)
        {
            handler(this, new MessageEventArgs(endPoint, message));
        }
    }

    /// <summary>
    /// Executes when a message is received from an end point.
    /// </summary>
    /// <param name="endPoint">
    /// The end Point.
    /// </param>
    /// <param name="flow">
    /// flow data.
    /// </param>
    /// <param name="data">
    /// The data.
    /// </param>
    protected override void HandleIncomingMessage(string endPoint, bool flow, byte[] data)
    {
        ReceiveState handler = null;
        string name;

        lock (_lock)
        {
            // A name found in _waves means this endpoint is reserved or paired, so no buffer is
            // created; a null name (reserved but unpaired) still falls through to deserialization.
            if (!_waves.TryGetValue(endPoint, out name) && !_waveHandlers.TryGetValue(endPoint, out handler))
            {
                handler = new ReceiveState();
                _waveHandlers.Add(endPoint, handler);
            }
        }

        if (name != null)
        {
            // paired end point - forward the message
            try
            {
                // Paired endpoints get raw bytes forwarded unparsed, so both sides must speak the
                // same framing.
                Send(name, data);
            }
            catch (Exception e)
            {
                Log.Error(CultureInfo.InvariantCulture, "Failed to forward {0} to {1}. {2}", endPoint, name, e);
                Log.Trace("Closing {0}", endPoint);
               
                // A forward failure closes the sender, which in turn closes its partner through
                // OnClientClosed.
                Disconnect(endPoint, ExceptionExtensions.GetRootCauseMessage(e));
            }
        }
        else
        {
            // deserialize and dispatch the message
            _serializer.ParseMessages(data, handler, (value, id) =>
            {
                var request = value as _Request;
                if (request != null)
                {
                    Log.Trace("Request message processed from {0}: {1}", endPoint, request);
                    PerformAction(endPoint, flow, request, id);
                }
                else
                {
                    var response = value as _Response;
                    if (response != null)
                    {
                        Log.Trace("Response message processed from {0}: {1}", endPoint, response);
                        PerformAction(endPoint, response, id);
                    }
                    else
                    {
                        // Thrown inside the deserialize callback, so it surfaces to whatever
                        // called HandleIncomingMessage.
                        throw new InvalidOperationException("Unrecognized message: " + id);
                    }
                }
            });
        }
    }

    /// <summary>
    /// Handles a closed end point and closes the end point paired with it.
    /// </summary>
    /// <param name="endPoint">
    /// The end point.
    /// </param>
    /// <param name="message">
    /// The message.
    /// </param>
    protected override void OnClientClosed(string endPoint, string message)
    {
        lock (_lock)
        {
            _waveHandlers.Remove(endPoint);
            string name;

            if (_waves.TryGetValue(endPoint, out name))
            {
                _waves.Remove(endPoint);

                // The partner is disconnected only if it still has an entry; this stops the two
                // close callbacks from bouncing endlessly.
                if (name != null && _waves.ContainsKey(name))
                {
                    Log.Debug("Closing {0}: child {1}", endPoint, name);
                    Disconnect(name, ErrorMessages.WaveClosedMessage());
                }
            }
        }

        // Raised outside the lock so handlers may call back into this client without deadlocking.
        OnMessageRouted(endPoint, message);
    }

    /// <summary>
    /// Resets the routing state when disconnected.
    /// </summary>
    protected sealed override void OnDisconnected()
    {
        // Base teardown runs first; afterwards every pending request callback is taken out and
        // run with no response, which cancels its task.
        base.OnDisconnected();

        List<Action<_Response>> callbacks;
        lock (_lock)
        {
            _waves.Clear();
            callbacks = new List<Action<_Response>>(_activeRequests.Values);
            _activeRequests.Clear();
            _waveHandlers.Clear();
        }
        foreach (var callback in callbacks)
        {
            callback(null);
        }
    }

    public Task<TResult> CallAsync<TResult>(string endPoint, string contract, string method, object[] args)
    {
        var taskCompletionSource = new TaskCompletionSource<TResult>();

        _Request packet = CreatePacket(false, contract, method, args);
        
        lock (_lock)
        {
            // Registered before sending so a fast response cannot arrive ahead of its callback.
            _activeRequests.Add(packet.RequestId, value => RpcMessageHandler.ProcessResponse(taskCompletionSource, value));
        }

        SendRequest(endPoint, packet);

        return taskCompletionSource.Task;
    }

    /// <summary>
    /// One-way call: no callback is recorded and no result is awaited.
    /// </summary>
    public void CallAsync(string endPoint, string contract, string method, object[] args)
    {
        _Request packet = CreatePacket(true, contract, method, args);
        SendRequest(endPoint, packet);
    }

    private _Request CreatePacket(bool isOneWay, string contract, string method, object[] args)
    {
        return new _Request
        {
            RequestId = Interlocked.Increment(ref _requestId),
            IsOneWay = isOneWay,
            ServiceName = contract,
            MethodName = method,
            Args = args
        };
    }

    private void SendRequest(string endPoint, _Request request)
    {
        var data = _serializer.SerializeWithLengthPrefix(request);
        Log.Debug("Sending request to {0}: {1}, {2}, {3}, size={4}", endPoint, request.RequestId, request.ServiceName, request.MethodName, data.Length);

        Send(endPoint, data);
    }

    public void ReserveName(string endPoint)
    {
        // Reads and writes _waves under _lock, as the other members that touch it.
        lock (_lock)
        {
            if (!_waves.ContainsKey(endPoint))
            {
                _waves[endPoint] = null;
            }
            else
            {
                throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, ErrorMessages.WaveAlreadyRegisteredExceptionMessage(), endPoint));
            }
        }
    }

    /// <summary>
    /// Both names must already be reserved and unpaired; the two checks run before either write, so
    /// a failure leaves both entries untouched.
    /// </summary>
    public void PairNames(string endPoint1, string endPoint2)
    {
        Log.Trace("Mapping waves {0} to {1}", endPoint1, endPoint2);
        lock (_lock)
        {
            CheckWave(endPoint1);
            CheckWave(endPoint2);

            // remote1 -> remote2
            _waves[endPoint1] = endPoint2;

            // remote2 -> remote1
            _waves[endPoint2] = endPoint1;
        }
    }

    /// <summary>
    /// Throws for null, for a name never reserved, and for one already mapped to a partner.
    /// </summary>
    private void CheckWave(string endPoint)
    {
        if (endPoint == null)
        {
            throw new ArgumentNullException("endPoint");
        }
        string name;
        if (!_waves.TryGetValue(endPoint, out name))
        {
            throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, ErrorMessages.WaveNotFoundExceptionMessage(), endPoint));
        }

        if (name != null)
        {
            throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, ErrorMessages.WaveAlreadyMappedExceptionMessage(), endPoint, name));
        }
    }

    private void PerformAction(string endPoint, bool oneWay, _Request request, long timestamp)
    {
        Log.Debug("Performing action on {0}: {1}, {2}, {3}, {4}", endPoint, request.RequestId, request.ServiceName, request.MethodName, timestamp);

        _endPointProvider.ProcessRequest(request, new RpcContext(endPoint, oneWay), result => OnRequestProcessed(endPoint, request, result));
    }

    /// <summary>
    /// The callback is taken out under the lock but run outside it, so its continuation can issue
    /// new calls.
    /// </summary>
    private void PerformAction(string endPoint, _Response response, long timestamp)
    {
        Log.Trace("Response invoked {0}: {1}, {2}", endPoint, response.RequestId, timestamp);
        Action<_Response> callback = null;
        lock (_lock)
        {
            if (_activeRequests.TryGetValue(response.RequestId, out callback))
            {
                _activeRequests.Remove(response.RequestId);
            }
        }
        if (callback != null)
        {
            callback(response);
        }
        else
        {
            Log.Warn("No request to assign response from {0}: {1}", endPoint, response.RequestId);
        }
    }
    #endregion
}
