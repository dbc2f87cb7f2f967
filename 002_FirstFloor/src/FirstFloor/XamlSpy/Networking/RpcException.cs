/*
 * Rebuilds a remote error on the calling side from a serialized _Exception, keeping the remote
 * message and the remote stack trace.
 */
using System;

namespace FirstFloor.XamlSpy.Networking {
    internal partial class RpcException : Exception {
        public RpcException(_Exception error) : base(error != null ? error.Message : null) {
            if (error == null)
                throw new ArgumentNullException("error");

            this.stackTrace = error.StackTrace;
        }

        private string stackTrace;
        /// <summary>
        /// Falls back to the local trace when the remote error had no stack trace.
        /// </summary>
        public override string StackTrace { get { return this.stackTrace ?? base.StackTrace; } }

        /// <summary>
        /// Follows the usual exception text layout, type then ": message", then the inner
        /// exception, then the stack trace, but prints the remote trace. For example:
        /// "RpcException: Boom" followed by the remote stack lines.
        /// </summary>
        public override string ToString() {
            if (this.stackTrace == null)
                return base.ToString();

            string st = this.GetType().Name;
            string message = this.Message;
            if (message != null && message.Length > 0) {
                st = st + ": " + message;
            }
            Exception innerException = this.InnerException;
            if (innerException != null) {
                st = st + " ---> " + innerException.ToString() + Environment.NewLine + "   --- End of inner exception stack trace ---" + Environment.NewLine;
            }
            string stackTrace = this.StackTrace;
            if (stackTrace != null) {
                st = st + Environment.NewLine + stackTrace;
            }
            return st;
        }
    }

}
