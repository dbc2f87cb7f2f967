using System.Globalization;
using NLog;

namespace FirstFloor.XamlSpy.Services {
    /// <summary>
    /// Watches the P2P service while the relay server runs and logs each client that registers.
    /// </summary>
    internal class P2PServerMonitor {
        private static readonly Logger Log = LogManager.GetLogger("P2PServerMonitor");
        private readonly P2PServerService service;

        public P2PServerMonitor(P2PServerService service) {
            this.service = service;
        }

        public void Start() {
            service.ClientRegistered += OnClientRegistered;
        }

        public void Stop() {
            service.ClientRegistered -= OnClientRegistered;
        }

        private void OnClientRegistered(object sender, ClientRegisteredEventArgs e) {
            Log.Info(CultureInfo.InvariantCulture, "Client registered: {0} ({1}, {2}) at {3}", e.ClientInfo.Name, e.ClientInfo.ClientType, e.ClientInfo.Platform, e.ClientInfo.RemoteEndPoint);
        }
    }
}
