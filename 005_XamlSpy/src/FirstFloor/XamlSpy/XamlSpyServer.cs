/*
 * Hosts the server side: an RPC server, a peer-to-peer service built on it, an optional policy
 * server, and a monitor over the P2P service, all configured from one ServiceElement. The P2P
 * service is registered with the provider handed to the RPC server. Start brings up the policy
 * server, then the RPC server, then the monitor; Stop shuts them down and drops all clients.
 */
using System.Globalization;
using System.Net.Sockets;
using FirstFloor.XamlSpy.Configuration;
using FirstFloor.XamlSpy.Services;
using NLog;

namespace FirstFloor.XamlSpy {
    public class XamlSpyServer {
        private RpcServiceProvider m_ServiceProvider;
        private RpcServer m_RpcServer;
        private P2PServerService m_P2PService;
        private PolicyServer m_PolicyServer;
        private P2PServerMonitor m_Monitor;
        private bool m_EnablePolicyServer;

        public XamlSpyServer(ServiceElement config) {
            m_ServiceProvider = new RpcServiceProvider();
            m_RpcServer = new RpcServer(config.Address, config.Port, config.AllowRemoteConnections, m_ServiceProvider);
            // The policy server listens on the configured address at fixed port 943, independent
            // of config.Port.
            m_PolicyServer = new PolicyServer(config.Address, 943, config.AllowRemoteConnections);
            m_P2PService = new P2PServerService(m_RpcServer, config.Password);
            m_P2PService.ClientRegistered += OnClientRegistered;
            m_Monitor = new P2PServerMonitor(m_P2PService);
            m_ServiceProvider.RegisterService(m_P2PService);
            m_EnablePolicyServer = config.EnablePolicyServer;
        }

        private static Logger s_Logger = LogManager.GetLogger("XamlSpyServer");

        private void OnClientRegistered(object sender, ClientRegisteredEventArgs e) {
        }

        public void Start() {
            if (m_EnablePolicyServer) {
                try {
                    m_PolicyServer.Start();
                    s_Logger.Info(CultureInfo.InvariantCulture, "Policy server listening on {0}", m_PolicyServer.EndPoint);
                }
                catch (SocketException e) {
                    if (e.SocketErrorCode == SocketError.AddressAlreadyInUse) {
                        s_Logger.Warn(CultureInfo.InvariantCulture, Resources.PolicyServerAddressInUse, m_PolicyServer.EndPoint);
                    }
                    else {
                        throw;
                    }
                }
            }
            else {
                s_Logger.Info("Policy server is disabled");
            }
            m_RpcServer.Start();
            m_Monitor.Start();
        }

        /// <summary>
        /// Calls Stop on the policy server regardless of m_EnablePolicyServer, then stops the RPC
        /// server and the monitor, and finally removes every registered client.
        /// </summary>
        public void Stop() {
            m_PolicyServer.Stop();
            m_RpcServer.Stop();
            m_Monitor.Stop();
            m_P2PService.RemoveAllClients();
        }
    }
}
