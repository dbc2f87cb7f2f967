extern alias relay;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using FirstFloor.XamlSpy.Configuration;
using FirstFloor.XamlSpy.Networking;
using FirstFloor.XamlSpy.Services;
using Xunit;
using ReceiveState = relay::FirstFloor.XamlSpy.Networking.ReceiveState;
using RpcContext = relay::FirstFloor.XamlSpy.Networking.RpcContext;
using RpcSerializer = relay::FirstFloor.XamlSpy.Networking.RpcSerializer;
using TcpClient = System.Net.Sockets.TcpClient;

namespace FirstFloor.XamlSpy.Tests
{
    /// <summary>
    /// The relay server on loopback, driven over plain sockets with the wire's own serializer.
    /// </summary>
    public class RelayServerTests
    {
        [Fact]
        public void XamlSpyServerAnswersAPolicyRequest()
        {
            var server = new XamlSpyServer(new ServiceElement { Port = FreePort(), EnablePolicyServer = true });
            server.Start();
            try
            {
                using (var client = new TcpClient("127.0.0.1", 943))
                {
                    var stream = client.GetStream();
                    var request = Encoding.UTF8.GetBytes("<policy-file-request/>");
                    stream.Write(request, 0, request.Length);
                    var policy = new StringBuilder();
                    var buffer = new byte[1024];
                    stream.ReadTimeout = 20000;
                    while (!policy.ToString().EndsWith("</access-policy>", StringComparison.Ordinal))
                        policy.Append(Encoding.UTF8.GetString(buffer, 0, stream.Read(buffer, 0, buffer.Length)));
                    Assert.Contains("<socket-resource port=\"4502-4534\" protocol=\"tcp\" />", policy.ToString());
                }
            }
            finally
            {
                server.Stop();
            }
        }

        [Fact]
        public void RpcServerDispatchesACallToTheNamedServiceAndAnswers()
        {
            using (var relay = new Relay())
            using (var client = relay.Connect())
            {
                var response = client.Call("echo", "Echo", "hello");
                Assert.False(response.IsError);
                Assert.Equal("hello from 127.0.0.1", response.Result);
            }
        }

        [Fact]
        public void AnUnknownServiceOrMethodIsAnsweredWithAnError()
        {
            using (var relay = new Relay())
            using (var client = relay.Connect())
            {
                var response = client.Call("nosuch", "Echo", "hello");
                Assert.True(response.IsError);
                Assert.Equal("Service 'nosuch' does not exist", response.Result);

                response = client.Call("echo", "NoSuch");
                Assert.True(response.IsError);
                Assert.Equal("Service method echo.NoSuch does not exist", response.Result);
            }
        }

        [Fact]
        public void BothSidesOfAPendingPairRegisteringTheirPeerConnectionJoinsThem()
        {
            using (var relay = new Relay())
            using (var appMain = relay.Connect())
            using (var uiMain = relay.Connect())
            using (var appPeer = relay.Connect())
            using (var uiPeer = relay.Connect())
            {
                var app = new ClientInfo { ClientId = Guid.NewGuid(), Name = "app", ClientType = ClientType.Application, RemoteEndPoint = appMain.EndPoint };
                var ui = new ClientInfo { ClientId = Guid.NewGuid(), Name = "ui", ClientType = ClientType.Explorer, RemoteEndPoint = uiMain.EndPoint };

                // RegisterClient2 reads Config (WPF colours), which Mono can't load: set up the pair as it does
                typeof(P2PServerService).GetMethod("NotifyClientRegistered", BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(ClientInfo), typeof(ClientInfo) }, null)
                    .Invoke(relay.P2P, new object[] { app, ui });
                Assert.Equal(new object[] { ui.ClientId }, appMain.ReceiveRequest("UpdateClientInfo").Args);
                Assert.Equal(new object[] { app.ClientId }, uiMain.ReceiveRequest("UpdateClientInfo").Args);

                Assert.False(appPeer.Call("p2p", "RegisterP2PClient", app.ClientId).IsError);
                Assert.False(uiPeer.Call("p2p", "RegisterP2PClient", ui.ClientId).IsError);

                var toApp = appMain.ReceiveRequest("RegisterP2PComplete");
                var toUi = uiMain.ReceiveRequest("RegisterP2PComplete");
                Assert.Equal(ui.ClientId, ((ClientInfo)toApp.Args[0]).ClientId);
                Assert.Equal(app.ClientId, ((ClientInfo)toUi.Args[0]).ClientId);
                Assert.Null(toApp.Args[1]);

                // from now on the two peer connections talk to each other through the server
                appPeer.Send(new RpcRequest { RequestId = 7, ServiceName = "ui", MethodName = "Hello" });
                Assert.Equal(7, uiPeer.ReceiveRequest("Hello").RequestId);
            }
        }

        internal static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        internal class EchoService : RpcService
        {
            public EchoService() : base("echo")
            {
            }

            public string Echo(RpcContext context, string text)
            {
                return text + " from " + context.RemoteEndPoint.Split(':')[0];
            }
        }

        /// <summary>
        /// An RPC server set up as XamlSpyServer sets it up, with a test service beside P2P. A test
        /// can register another service as "P2P" around the P2PServerService.
        /// </summary>
        internal class Relay : IDisposable
        {
            private readonly RpcServer server;

            public Relay(Func<P2PServerService, RpcService> p2pService = null)
            {
                Port = FreePort();
                var provider = new RpcServiceProvider();
                server = new RpcServer("127.0.0.1", Port, false, provider);
                P2P = new P2PServerService(server, "secret");
                provider.RegisterService(p2pService == null ? P2P : p2pService(P2P));
                provider.RegisterService(new EchoService());
                server.Start();
            }

            public int Port { get; private set; }

            public P2PServerService P2P { get; private set; }

            public WireClient Connect()
            {
                var client = new WireClient(Port);
                // a first answer shows that the server holds the connection
                client.Call("echo", "Echo", "ping");
                return client;
            }

            public void Dispose()
            {
                server.Stop();
            }
        }

        internal class WireClient : IDisposable
        {
            private readonly TcpClient client;
            private readonly RpcSerializer serializer = new RpcSerializer();
            private readonly ReceiveState state = new ReceiveState();
            private readonly Queue<object> messages = new Queue<object>();
            private long requestId;

            public WireClient(int port)
            {
                client = new TcpClient("127.0.0.1", port);
                client.GetStream().ReadTimeout = 20000;
            }

            public string EndPoint
            {
                get { return client.Client.LocalEndPoint.ToString(); }
            }

            public void Send(RpcRequest request)
            {
                var data = serializer.SerializeWithLengthPrefix(request);
                client.GetStream().Write(data, 0, data.Length);
            }

            public RpcResponse Call(string serviceName, string methodName, params object[] args)
            {
                var request = new RpcRequest { RequestId = ++requestId, ServiceName = serviceName, MethodName = methodName, Args = args };
                Send(request);
                return (RpcResponse)Receive(m => m is RpcResponse && ((RpcResponse)m).RequestId == request.RequestId);
            }

            public RpcRequest ReceiveRequest(string methodName)
            {
                return (RpcRequest)Receive(m => m is RpcRequest && ((RpcRequest)m).MethodName == methodName);
            }

            private object Receive(Func<object, bool> match)
            {
                var buffer = new byte[8192];
                while (true)
                {
                    while (messages.Count > 0)
                    {
                        var message = messages.Dequeue();
                        if (match(message))
                            return message;
                    }
                    int count = client.GetStream().Read(buffer, 0, buffer.Length);
                    Assert.NotEqual(0, count);
                    var data = new byte[count];
                    Array.Copy(buffer, data, count);
                    serializer.ParseMessages(data, state, messages.Enqueue);
                }
            }

            public void Dispose()
            {
                client.Close();
            }
        }
    }
}
