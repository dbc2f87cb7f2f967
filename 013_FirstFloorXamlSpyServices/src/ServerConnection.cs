/*
 * Event argument types keyed by a client Guid, where ClientEventEventArgs adds details of one
 * event from a remote client and sets every value once in its constructor.
 */
using System;

namespace FirstFloor.XamlSpy.Services {

    public class ClientEventEventArgs : ClientIdEventArgs {

        public ClientEventEventArgs(Guid remoteClientId, Guid sourceId, string sourceType, string sourceName, string eventName, bool handled, string details)
            : base(remoteClientId) {
            SourceId = sourceId;
            SourceType = sourceType;
            SourceName = sourceName;
            EventName = eventName;
            Handled = handled;
            Details = details;
        }

        public Guid SourceId { get; private set; }

        public string SourceType { get; private set; }

        public string SourceName { get; private set; }

        public string EventName { get; private set; }

        /// <summary>
        /// Reports the handled flag as passed in; nothing here derives it.
        /// </summary>
        public bool Handled { get; private set; }

        public string Details { get; private set; }
    }

    public class ClientIdEventArgs : EventArgs {
        public ClientIdEventArgs(Guid clientId) {
            ClientId = clientId;
        }

        public Guid ClientId { get; private set; }

    }

}
