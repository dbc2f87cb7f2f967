using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using FirstFloor.XamlSpy.Services;

namespace FirstFloor.XamlSpy.Networking
{
	partial class RpcMessageHandler
	{
		private IRpcServiceProvider serviceProvider;

		/// <summary>
		/// Initializes a new instance of the RpcMessageHandler class.
		/// </summary>
		public RpcMessageHandler(IRpcServiceProvider serviceProvider)
		{
			if (serviceProvider == null) throw new ArgumentNullException("serviceProvider");

			this.serviceProvider = serviceProvider;
		}

		public void ProcessRequest(RpcRequest request, Func<RpcContext> context, Action<object, bool> responseHandler)
		{
			if (request == null) throw new ArgumentNullException("request");
			if (String.IsNullOrEmpty(request.ServiceName) || String.IsNullOrEmpty(request.MethodName)) throw new ArgumentException("RPC request contains empty service and/or method name");

			var service = this.serviceProvider.GetService(request.ServiceName);

			if (service == null)
			{
				var error = String.Format(CultureInfo.InvariantCulture, "Service '{0}' does not exist", request.ServiceName);
				responseHandler(error, true);
				return;
			}

			var serviceType = service.GetType().GetTypeInfo();
			// Only methods declared on the service's own type are found, not inherited ones. With
			// overloads, the first public one is taken regardless of its parameters.
			var method = serviceType.GetDeclaredMethods(request.MethodName).FirstOrDefault(m => m.IsPublic);

			if (method == null)
			{
				var error = String.Format(CultureInfo.InvariantCulture, "Service method {0}.{1} does not exist", request.ServiceName, request.MethodName);
				responseHandler(error, true);
				return;
			}

			// Inject context parameters
			var type = method.GetParameters().Select(p => p.ParameterType).FirstOrDefault();
			var args = request.Args;

			// A leading RpcContext parameter shifts the wire arguments by one: [a, b] becomes
			// [context, a, b]. The context factory is called only in this case.
			if (type == typeof(RpcContext))
			{
				// Make it eligible to inject more contextual information in the future 
				if (args == null)
					args = new object[1];
				else
					args = new object[args.Length + 1];

				if (request.Args != null)
					request.Args.CopyTo(args, 1);
				args[0] = context();
			}

			try
			{
				// Process request asynchronously according to method type
				if (method.ReturnType == typeof(Task<object>))
				{
					try
					{
						Task<object> task = method.Invoke(service, args) as Task<object>;
						task.ContinueWith(t =>
							{
								if (t.IsFaulted)
									responseHandler(CreateErrorResult(t.Exception.GetRootCause()), true);
								else
									responseHandler(t.Result, false);
							});
					}
					catch (Exception e)
					{
						responseHandler(CreateErrorResult(e), true);
					}
				}
				else
				{
					// Invoke sequentially
					object result = method.Invoke(service, args);
					responseHandler(result, false);
				}
			}
			catch (Exception exc)
			{
				responseHandler(CreateErrorResult(exc), true);
			}
		}

		private string CreateErrorResult(Exception error)
		{
			// Unwraps nested TargetInvocationExceptions from reflection so the caller gets the
			// service's own message. It stops at one without an inner exception.
			for (; error is TargetInvocationException; error = error.InnerException)
			{
				if (error.InnerException == null)
					break;
			}

			return error.Message;
		}

		internal static void ProcessResponse<TResult>(TaskCompletionSource<TResult> source, RpcResponse response)
		{
			if (source == null) throw new ArgumentNullException("source");

			// Pretty race sensitive that you may think...
			if (source.Task.IsFaulted)
			{
				// Default behavior when request fails immediately is to send request to remote end point ignoring any errors
				Debug.WriteLine("Task faulted; may happen when remote host is unavailable, reports an error or similar", false);
				// Covers a task already faulted by the timeout or a failed send. The late response
				// is dropped.
				return;
			}
			else if (response == null)
			{
				// No response; we commonly expect there to be a response
				source.SetCanceled();
				return;
			}
			else if (response.IsError)
			{
				// Report any error during invocation
				var error = (string)response.Result;
				var exc = new RpcException(error);
				source.SetException(exc);
			}
			else
			{
				// Successful response
				source.SetResult((TResult)response.Result);
			}
		}
	}
}
