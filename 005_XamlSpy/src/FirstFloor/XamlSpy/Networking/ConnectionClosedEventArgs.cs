using System;

namespace FirstFloor.XamlSpy.Networking {
    /// <summary>
    /// Provides data for the Application-layer connection-closed events.
    /// </summary>
    public class ConnectionClosedEventArgs : EventArgs {
        /// <summary>
        /// Set only through the constructor, so the value cannot change after the event is raised.
        /// </summary>
        string endPoint;

        /// <summary>
        /// Initializes a new instance of the <see cref="ConnectionClosedEventArgs" /> class.
        /// </summary>
        /// <param name="endPoint">The endpoint of the Application-layer connection.</param>
        public ConnectionClosedEventArgs(string endPoint) {
            this.Initialize(endPoint);
        }

        /// <summary>
        /// Gets a string which represents the endpoint.
        /// </summary>
        /// <value>
        /// The endpoint.
        /// </value>
        public string EndPoint {
            get { return endPoint; }
        }

        void Initialize(string endPoint) {
            this.endPoint = endPoint;
        }
    }
}
