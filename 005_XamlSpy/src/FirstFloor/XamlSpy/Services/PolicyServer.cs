using System.Collections.Concurrent;
using System.Text;

namespace FirstFloor.XamlSpy.Services {
    /// <summary>
    /// The socket policy server that Silverlight clients ask before they open a socket: answers the
    /// request "&lt;policy-file-request/&gt;" with a policy that grants TCP access to ports 4502 to
    /// 4534 (the ports Silverlight may use) from any domain.
    /// </summary>
    internal class PolicyServer : TcpServer {
        private const string PolicyRequest = "<policy-file-request/>";
        private const string Policy =
            "<?xml version=\"1.0\" encoding=\"utf-8\"?>" +
            "<access-policy><cross-domain-access><policy>" +
            "<allow-from><domain uri=\"*\" /></allow-from>" +
            "<grant-to><socket-resource port=\"4502-4534\" protocol=\"tcp\" /></grant-to>" +
            "</policy></cross-domain-access></access-policy>";

        private readonly ConcurrentDictionary<string, string> received = new ConcurrentDictionary<string, string>();

        public PolicyServer(string address, int port, bool allowRemoteConnections)
            : base(address, port, allowRemoteConnections) {
            SetName("PolicyServer");
        }

        public string EndPoint {
            get { return GetEndPoint(); }
        }

        protected override void HandleIncomingMessage(string address, bool isRemote, byte[] data) {
            // the request may come in pieces
            string text = received.AddOrUpdate(address, Encoding.UTF8.GetString(data), (a, t) => t + Encoding.UTF8.GetString(data));
            if (text.Length < PolicyRequest.Length)
                return;
            string ignored;
            received.TryRemove(address, out ignored);
            if (text.StartsWith(PolicyRequest, System.StringComparison.Ordinal))
                Send(address, Encoding.UTF8.GetBytes(Policy));
            else
                Disconnect(address, "Not a policy request");
        }

        protected override void OnClientClosed(string address, string reason) {
            string ignored;
            received.TryRemove(address, out ignored);
        }
    }
}
