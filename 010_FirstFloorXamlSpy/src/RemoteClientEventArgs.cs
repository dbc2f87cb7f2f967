using System;

namespace FirstFloor.XamlSpy
{
    /// <summary>
    /// Represents event parameters containing a remote XAML Spy client.
    /// </summary>
    public class RemoteClientEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the RemoteClientEventArgs class.
        /// </summary>
        public RemoteClientEventArgs(RemoteClient remoteClient)
        {
            // Stored as given; a null client is not rejected.
            this.RemoteClient = remoteClient;
        }

        /// <summary>
        /// Gets the remote client.
        /// </summary>
        public RemoteClient RemoteClient { get; private set; }
    }
}
