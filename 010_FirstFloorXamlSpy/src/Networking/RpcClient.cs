using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using FirstFloor.XamlSpy.Services;

namespace FirstFloor.XamlSpy.Networking
{
	class RpcClient : TcpClient
	{
		public event EventHandler Closed;

		private ReceiveState receiveState = new ReceiveState();
		private RpcSerializer serializer;
		private RpcMessageHandler messageHandler;
		private Dictionary<long, Action<RpcResponse>> responseHandlers = new Dictionary<long, Action<RpcResponse>>();
		private object syncRoot = new object();

		/// <summary>
		/// One counter is shared by all clients, so request ids are unique within the process and
		/// start at 0.
		/// </summary>
		static long RequestIdBase = 0;
		static object RequestIdSyncRoot = new object();

		public RpcClient(IRpcServiceProvider serviceProvider)
		{
			this.serializer = new RpcSerializer();
			this.messageHandler = new RpcMessageHandler(serviceProvider);
		}

		protected override void OnConnected()
		{ }

		protected override void OnClosed(Exception error)
		{
			// This allows us to reuse this RPC client to Connect again later
			this.receiveState.Clear();

			OnClosed();
		}

		protected override void OnDataReceived(byte[] data)
		{
			this.serializer.ParseMessages(data, this.receiveState, message =>
				{
						// Requests are run on the UI thread, while responses are handled on the
						// receiving thread.
						var request = message as RpcRequest;

					if (request != null)
					{
						// Process this request on UI thread because request for usage were planned that way; prob not strictly necessary
						ThreadHelper.BeginUIInvoke(() =>
						{
							try
							{
								// Guaranteed arrival order and its singularity is necessary for merged design/debug result
								// Do not care about completion order as sequential methods have no result so no need to send result back in order
								messageHandler.ProcessRequest(request, () => 
										new RpcContext(RemoteEndPoint, false)
									, (result, isError) =>
										{
											try
											{
												var response = new RpcResponse { RequestId = request.RequestId, Result = result, IsError = isError };
												// Any failure while sending the reply closes the
												// connection.
												SendData(serializer.SerializeWithLengthPrefix(response));
											}
											catch (Exception)
											{
												Close();
											}
										});
							}
							catch (Exception)
							{
								Close();
							}
						});
					}
					else
					{
						try
						{
							var response = message as RpcResponse;

							// A message that is neither a request nor a response closes the
							// connection.
							if (response != null)
								ProcessResponse(response);
							else
								Close();
						}
						catch (Exception)
						{
							Close();
						}
					}
				});
		}

		/// <summary>
		/// Invokes service method, ignoring and discarding result, exceptions etc.
		/// </summary>
		/// <remarks>
		/// May be called from any thread, but will always be processed on UI(!) thread as was requested by used.
		/// </remarks>
		public void InvokeAsync(string serviceName, string methodName, params object[] args)
		{
			var request = CreateRequest(serviceName, methodName, args);

			try
			{
				SendData(this.serializer.SerializeWithLengthPrefix(request));
			}
			catch (Exception)
			{ }
		}

		/// <summary>
		/// Invokes service method.
		/// </summary>
		/// <remarks>
		/// May be called from any thread, but will always be processed on UI(!) thread as was requested by used.
		/// </remarks>
		public Task<TResult> InvokeAsync<TResult>(string serviceName, string methodName, params object[] args)
		{
			var request = CreateRequest(serviceName, methodName, args);
			var task = new TaskCompletionSource<TResult>();

			try
			{
				// Invoke handler before request is sent; so that we are ready to process errors that may be reported before Send returns (a race condition)

				lock (syncRoot)
					responseHandlers.Add(request.RequestId, response => RpcMessageHandler.ProcessResponse<TResult>(task, response));

				// Post request
				SendData(this.serializer.SerializeWithLengthPrefix(request));

				// Wait for results asynchronously
				// Observe any exception of the waiting task so it will not crash application if user code does not handle it in some other way
				Task.Factory.StartNew(() =>
				{
					try
					{
						// With no response within 10 seconds, the task faults with a
						// TimeoutException carrying the service and method names. The handler
						// stays registered, so a late response is dropped by
						// RpcMessageHandler.ProcessResponse seeing the faulted task.
						if (!task.Task.Wait(TimeSpan.FromSeconds(10)))
						{
							var error = new TimeoutException("RPC method call timed out");
							error.Data.Add("Service", serviceName);
							error.Data.Add("Method", methodName);

							task.TrySetException(error);
						}
					}
					catch (AggregateException)
					{ }
				}).ContinueWith(t => { var _ = t.Exception; }, TaskContinuationOptions.OnlyOnFaulted);
			}
			catch (Exception e)
			{
				task.TrySetException(e);
			}

			// Only a failure thrown synchronously above is seen here. After a timeout the handler
			// is removed only when its response arrives.
			if (task.Task.IsFaulted)
			{
				// Remove response handler if faulted
				lock (syncRoot)
					responseHandlers.Remove(request.RequestId);
			}

			return task.Task;
		}

		private static RpcRequest CreateRequest(string serviceName, string methodName, params object[] args)
		{
			// Post-increment under the lock means the first id is 0 and no two requests get the
			// same id.
			long requestId;

			// Just allocate request id really fast
			lock (RequestIdSyncRoot)
				requestId = RequestIdBase++;

			return new RpcRequest { RequestId = requestId, ServiceName = serviceName, MethodName = methodName, Args = args };
		}

		private void ProcessResponse(RpcResponse response)
		{
			Action<RpcResponse> handler;

			lock (syncRoot)
			{
				if (this.responseHandlers.TryGetValue(response.RequestId, out handler))
				{
					// Some user code may rely on synchronous behavior of awaiting user code
					this.responseHandlers.Remove(response.RequestId);
					// Removal before the call means a repeated response id finds no handler. A
					// response with an unknown id is ignored.
					handler(response);
				}
			}
		}

		private void OnClosed()
		{
			if (this.Closed != null) this.Closed(this, EventArgs.Empty);
		}
	}
}
