using System;

namespace FirstFloor.XamlSpy.Networking {
    /// <summary>
    /// An RPC call failed: thrown by a service to refuse a call (its message is what the caller
    /// gets), and raised on the caller's side for an error answer.
    /// </summary>
    internal partial class RpcException : Exception {
        public RpcException(string message) : base(message) {
        }

        public RpcException(string message, Exception innerException) : base(message, innerException) {
        }
    }

}
