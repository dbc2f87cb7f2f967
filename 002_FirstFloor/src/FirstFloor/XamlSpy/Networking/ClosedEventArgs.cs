using System;

namespace FirstFloor.XamlSpy.Networking
{
    /// <summary>
    /// Arguments for <see cref="INetworkStateObject.Closed"/> event.
    /// </summary>
    internal class ClosedEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ClosedEventArgs"/> class.
        /// </summary>
        /// <param name="reason"></param>
        public ClosedEventArgs(string reason)
        {
            // The reason text may be null, because nothing here validates it.
            this.Reason = reason;
        }

        /// <summary>
        /// Gets the reason why connection was closed.
        /// </summary>
        public string Reason { get; private set; }
    }
}
