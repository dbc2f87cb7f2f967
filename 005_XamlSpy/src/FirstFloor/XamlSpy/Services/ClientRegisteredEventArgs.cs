using System;

namespace FirstFloor.XamlSpy.Services {
    /// <summary>
    /// A client has registered with the P2P service.
    /// </summary>
    public class ClientRegisteredEventArgs : EventArgs {
        public ClientRegisteredEventArgs(ClientInfo clientInfo) {
            this.ClientInfo = clientInfo;
        }

        public ClientInfo ClientInfo { get; private set; }
    }
}
