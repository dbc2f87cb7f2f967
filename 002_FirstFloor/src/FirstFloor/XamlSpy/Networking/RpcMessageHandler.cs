/*
 * Runs incoming RPC requests against services looked up by name, and turns responses back into
 * task results. ProcessRequest finds the IRpcService and its public instance method. It adds the
 * connection context, or its RemoteApp, as the first argument when the method's signature asks for
 * it. It then passes either the return value or a serialized root-cause exception to
 * resultHandler. ProcessResponse is the calling-side counterpart: it completes the
 * TaskCompletionSource that InvokeAsync registered.
 */
using System;
using System.Reflection;
using System.Collections.Generic;
using System.Threading.Tasks;
using FirstFloor.XamlSpy.Services;
using FirstFloor.XamlSpy.Services.Log;
using System.Linq;

namespace FirstFloor.XamlSpy.Networking {

    internal partial class RpcMessageHandler {

        public RpcMessageHandler() { }

        private object[] ConstructArguments(MethodInfo method, object[] args, RpcContext context) {
            // Only the first parameter is checked. A method with no parameters, or with any other
            // first type, gets args unchanged.
            var firstParamType = method.GetParameters().Select(p => p.ParameterType).FirstOrDefault();
            if (firstParamType == typeof(RpcContext)) {
                ResizeArgs(ref args);
                args[0] = context;
            } else if (firstParamType == typeof(RemoteApp)) {
                if (context.RemoteApp == null)
                    throw new InvalidOperationException("Remote app is not yet initialized");
                ResizeArgs(ref args);
                args[0] = context.RemoteApp;
            }
            return args;
        }

        /// <summary>
        /// Moves every argument one slot to the right to free index 0. For example, [a, b] becomes
        /// [null, a, b], and null becomes a single null slot.
        /// </summary>
        private void ResizeArgs(ref object[] args) {
            if (args == null) {
                args = new object[1];
            } else {
                var array = new object[args.Length + 1];
                args.CopyTo(array, 1);
                args = array;
            }
        }

        public void ProcessRequest(_Request request, RpcContext context, Action<object> resultHandler) {
            if (request == null)
                throw new ArgumentNullException("request");

            if (string.IsNullOrEmpty(request.ServiceName) || string.IsNullOrEmpty(request.MethodName))
                throw new ArgumentException("RPC request contains empty service and/or method name");

            try {
                var service = ServiceProvider.GetService<IRpcService>(request.ServiceName);
                var method = service.GetType().GetPublicInstanceMethod(request.MethodName, true);

                var args = this.ConstructArguments(method, request.Args, context);

                // Only methods returning Task<object> are awaited, and their continuation reports
                // the result on whatever thread completes the task. Any other return value,
                // including other Task types, is passed straight to resultHandler.
                if (method.ReturnType == typeof(Task<object>)) {
                    (method.Invoke(service, args) as Task<object>).ContinueWith(t => {
                        if (t.IsFaulted) {
                            resultHandler(t.Exception.GetRootCause().Serialize());
                        } else {
                            resultHandler(t.Result);
                        }
                    });
                } else {
                    var result = method.Invoke(service, args);
                    resultHandler(result);
                }
            } catch (Exception ex) {
                // Errors in the service lookup, argument setup or the call are not thrown; they go
                // back to the caller as a serialized result.
                resultHandler(ex.GetRootCause().Serialize());
            }
        }

        internal static void ProcessResponse<TResult>(TaskCompletionSource<TResult> source, _Response response) {
            if (source == null)
                throw new ArgumentNullException("source");

            // A faulted task here means InvokeAsync already timed out. Returning avoids
            // SetException or SetResult throwing on a task that is already completed.
            if (source.Task.IsFaulted)
                return;

            // A null response cancels the caller's task.
            if (response == null) {
                source.SetCanceled();
                return;
            }

            var responseEx = response.Result as _Exception;
            if (responseEx != null) {
                source.SetException(new RpcException(responseEx));
            } else {
                // If the result is not of type TResult, the cast throws InvalidCastException;
                // RpcClient's receive handler then logs it and closes the connection.
                source.SetResult((TResult)response.Result);
            }
        }

    }

}
