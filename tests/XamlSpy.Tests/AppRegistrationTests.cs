using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FirstFloor.XamlSpy.Networking;
using FirstFloor.XamlSpy.Services;
using FirstFloor.XamlSpy.Services.Config;
using ServerService = FirstFloor.XamlSpy.Services.Server.ServerService;
using Xunit;

namespace FirstFloor.XamlSpy.Tests
{
    /// <summary>
    /// The object generation's registration server on loopback, with apps that register the way
    /// the agent's ClientService does, and the desktop's remote-object API over a connection. The
    /// server reads the password from config.xml on each registration, which the build task tests
    /// write.
    /// </summary>
    [Collection("config.xml")]
    public partial class AppRegistrationTests : IClassFixture<AppRegistrationTests.Server>
    {
        private readonly Server server;

        public AppRegistrationTests(Server server)
        {
            this.server = server;
        }

        private static _App DefineApp(string name, string version = "3.0.0.0")
        {
            return new _App { AppId = Guid.NewGuid(), Name = name, Platform = Platform.Wpf, XamlSpyVersion = version, IsInspectable = true };
        }

        [Fact]
        public void AnAppRegistersWithThePasswordAndAVersion3Client()
        {
            var client = server.Connect();
            try
            {
                var refused = Assert.Throws<AggregateException>(() => client.InvokeAsync<_AppRegistration>("server-rpc", "Register", DefineApp("App"), "wrong").Wait());
                Assert.Equal("#AccessIsDeniedToDebugService", Assert.IsType<RpcException>(refused.InnerException).Message);

                refused = Assert.Throws<AggregateException>(() => client.InvokeAsync<_AppRegistration>("server-rpc", "Register", DefineApp("App", "2.5.0.0"), server.Password).Wait());
                Assert.Equal("#XamlSpyVersionMismatchMessage", refused.InnerException.Message);

                refused = Assert.Throws<AggregateException>(() => client.InvokeAsync<_AppRegistration>("server-rpc", "Register", DefineApp("App", null), server.Password).Wait());
                Assert.Equal("#XamlSpyVersionMismatchMessage", refused.InnerException.Message);

                var registration = client.InvokeAsync<_AppRegistration>("server-rpc", "Register", DefineApp("App"), server.Password).Result;
                Assert.StartsWith("127.0.0.1:", registration.EndPoint);
                Assert.NotEqual("127.0.0.1:" + server.Port, registration.EndPoint);
                Assert.False(registration.IsRemoteDevice);
                Assert.Equal(ServiceProvider.GetService<ConfigService>().Selection.Color, registration.SelectionSettings.Color);
            }
            finally
            {
                client.Close();
            }
        }

        [Fact]
        public void TwoAppsArePairedAndTheirPeerConnectionsJoined()
        {
            var agent = DefineApp("Agent");
            var inspector = DefineApp("Inspector");
            inspector.IsInspectable = false;

            using (var agentMain = new WireClient(server.Port))
            using (var inspectorMain = new WireClient(server.Port))
            {
                agentMain.Call("server-rpc", "Register", agent, server.Password);
                inspectorMain.Call("server-rpc", "Register", inspector, server.Password);

                // the server asks each app to connect to the other (002's ClientRpcService.RequestConnect)
                agentMain.ReceiveRequest("client-rpc", "RequestConnect", inspector.AppId);
                inspectorMain.ReceiveRequest("client-rpc", "RequestConnect", agent.AppId);

                using (var agentPeer = new WireClient(server.Port))
                using (var inspectorPeer = new WireClient(server.Port))
                {
                    Assert.Null(agentPeer.Call("server-rpc", "RegisterP2P", agent.AppId).Result);
                    Assert.Null(inspectorPeer.Call("server-rpc", "RegisterP2P", inspector.AppId).Result);

                    // each app learns of the other on its first connection
                    Assert.Equal("Inspector", ((_App)agentMain.ReceiveRequest("client-rpc", "OnAppConnecting").Args[0]).Name);
                    Assert.Equal("Agent", ((_App)inspectorMain.ReceiveRequest("client-rpc", "OnAppConnecting").Args[0]).Name);
                    agentMain.ReceiveRequest("client-rpc", "OnAppConnected", inspector.AppId);
                    inspectorMain.ReceiveRequest("client-rpc", "OnAppConnected", agent.AppId);

                    // from now on the peer connections talk to each other through the server
                    inspectorPeer.Send(new _Request { RequestId = 9, ServiceName = "obj-rpc", MethodName = "GetTreeSchemes" });
                    Assert.Equal(9, agentPeer.ReceiveRequest("obj-rpc", "GetTreeSchemes", null).RequestId);

                    // a connection nobody asked for is refused
                    using (var stranger = new WireClient(server.Port))
                        Assert.IsType<_Exception>(stranger.Call("server-rpc", "RegisterP2P", Guid.NewGuid()).Result);
                }
            }
        }

        [Fact]
        public void TheRestartedServerPairsAnAgentWithTheDesktopWhereTheSettingsSay()
        {
            // the package restarts the server after the port was changed; the desktop's client then
            // registers as an inspector (on the UI thread, which Mono lacks: here it is a wire client)
            server.Dispose();
            var moved = new Server();
            try
            {
                Assert.Throws<System.Net.Sockets.SocketException>(() => new System.Net.Sockets.TcpClient("127.0.0.1", server.Port));

                var agent = DefineApp("Agent");
                var desktop = DefineApp("devenv");
                desktop.IsInspectable = false;
                using (var agentMain = new WireClient(moved.Port))
                using (var desktopMain = new WireClient(moved.Port))
                {
                    var registration = Assert.IsType<_AppRegistration>(agentMain.Call("server-rpc", "Register", agent, moved.Password).Result);
                    Assert.IsType<_AppRegistration>(desktopMain.Call("server-rpc", "Register", desktop, moved.Password).Result);

                    agentMain.ReceiveRequest("client-rpc", "RequestConnect", desktop.AppId);
                    desktopMain.ReceiveRequest("client-rpc", "RequestConnect", agent.AppId);

                    // a call that the app leaves unanswered is cancelled when the server stops
                    var pending = ServiceProvider.GetService<ServerService>().CreateEndPoint().CallAsync<object>(registration.EndPoint, "client-rpc", "OnAppConnecting", new object[] { desktop });
                    agentMain.ReceiveRequest("client-rpc", "OnAppConnecting");
                    moved.Dispose();
                    Assert.True(pending.ContinueWith(t => t.IsCanceled).Wait(5000) && pending.IsCanceled);
                }
            }
            finally
            {
                moved.Dispose();
                server.Start();
            }
        }

        [Fact]
        public async Task TheDesktopWalksTheTreesOfAnAppThroughObjectServiceProxy()
        {
            ServiceProvider.RegisterService<TreeRpcService>("obj-rpc");
            var client = server.Connect();
            try
            {
                var app = new RemoteApp(DefineApp("App"), client);
                // an app that names no platform version has version 0.0
                Assert.Equal(new Version(0, 0), app.PlatformVersion);

                var trees = await app.GetTreesAsync();
                Assert.Equal(new[] { "visual", "logical" }, trees.Select(t => t.Name));
                var visualTree = Assert.IsType<VisualTree>(trees[0]);
                Assert.Same(app.GetVisualTree(), visualTree);
                Assert.IsType<DefaultRemoteTree>(trees[1]);

                var roots = await ((IRemoteTree)visualTree).GetRootObjectsAsync();
                var window = Assert.IsType<VisualObject>(Assert.Single(roots));
                Assert.Equal(ObjectIdentifier.Create("visual", "1"), window.Id);
                Assert.Equal("Window", window.DisplayName);
                Assert.Equal(new[] { "Window", "ContentControl", "Control" }, window.TypeDefinition.GetBaseTypeDefinitionsAndSelf().Select(t => t.Name));
                Assert.Equal(2, window.DescendantCount);

                var children = await ((IRemoteTreeObject)window).GetChildrenAsync(0, 10);
                Assert.Equal(new[] { "Button" }, children.Select(c => c.DisplayName));
                Assert.Equal(3, children.TotalCount);

                var found = await window.SearchAsync("but", new SearchSettings { MatchCase = true, Targets = SearchTargets.Name });
                Assert.Equal("2", Assert.Single(found).Id.Key);
                Assert.Equal("visual|but|1|True|Name", TreeRpcService.LastSearch);

                var error = await Assert.ThrowsAsync<RpcException>(() => visualTree.XPathSelectObjectAsync("//Grid"));
                Assert.Equal("No object at //Grid", error.Message);
            }
            finally
            {
                client.Close();
            }
        }

        /// <summary>
        /// The app's side of the object service, over a small tree: a Window (key 1) holding a
        /// Button (key 2).
        /// </summary>
        internal class TreeRpcService : NamedService, IRpcService
        {
            public static string LastSearch;

            private static _TreeObject Window = new _TreeObject { Id = new _ObjectIdentifier { Scheme = "visual", Key = "1" }, DisplayName = "Window", TypeId = 4, DescendantCount = 2 };
            private static _TreeObject Button = new _TreeObject { Id = new _ObjectIdentifier { Scheme = "visual", Key = "2" }, DisplayName = "Button", TypeId = 5, IsLeaf = true, Depth = 1 };

            public string[] GetTreeSchemes()
            {
                return new[] { "visual", "logical" };
            }

            public _TreeObjectCollectionPage GetChildren(string scheme, string key, int page, int pageSize)
            {
                var items = key == null ? new[] { Window } : new[] { Button };
                return new _TreeObjectCollectionPage { Page = page, PageSize = pageSize, TotalCount = items.Length + (key == null ? 0 : 2), ParentKey = key, Items = items };
            }

            public _TreeObjectCollectionPage Search(string scheme, string searchTerm, string key, int page, int pageSize, bool matchCase, bool matchWholeWord, bool useRegex, SearchTargets targets)
            {
                LastSearch = string.Join("|", scheme, searchTerm, key, matchCase, targets);
                return new _TreeObjectCollectionPage { Page = page, PageSize = pageSize, TotalCount = 1, ParentKey = key, Items = new[] { Button } };
            }

            public _TreeObject XPathSelectObject(string scheme, string expression, string key)
            {
                throw new ArgumentException("No object at " + expression);
            }

            public _TypeDefinition[] GetTypeDefinitions(int[] typeIds)
            {
                var types = new[]
                {
                    new _TypeDefinition { Id = 2, Name = "Control", Namespace = "System.Windows.Controls", BaseTypeIds = new int[0] },
                    new _TypeDefinition { Id = 3, Name = "ContentControl", Namespace = "System.Windows.Controls", BaseTypeIds = new[] { 2 } },
                    new _TypeDefinition { Id = 4, Name = "Window", Namespace = "System.Windows", BaseTypeIds = new[] { 3, 2 } },
                    new _TypeDefinition { Id = 5, Name = "Button", Namespace = "System.Windows.Controls", BaseTypeIds = new[] { 3, 2 } },
                };
                return types.Where(t => typeIds.Contains(t.Id)).ToArray();
            }
        }

        /// <summary>
        /// The registration server as the desktop starts it, listening on loopback.
        /// </summary>
        public class Server : IDisposable
        {
            public Server()
            {
                var config = ServiceProvider.GetService<ConfigService>();
                config.Load();
                Password = config.Service.Password;
                Port = RelayServerTests.FreePort();
                Start();
            }

            /// <summary>
            /// Starts the server where the settings say, as the package does (ConfigService.StopAndRestart).
            /// </summary>
            public void Start()
            {
                var config = ServiceProvider.GetService<ConfigService>();
                config.Service.Address = "127.0.0.1";
                config.Service.Port = Port;
                config.Service.AllowRemoteConnections = false;
                ServiceProvider.GetService<ServerService>().Start();
            }

            public int Port { get; private set; }

            public string Password { get; private set; }

            internal RpcClient Connect()
            {
                var client = new RpcClient();
                client.ConnectAsync("127.0.0.1:" + Port).Wait(20000);
                return client;
            }

            public void Dispose()
            {
                ServiceProvider.GetService<ServerService>().Stop();
            }
        }

        /// <summary>
        /// An app's connection read message by message, for the requests that the server sends.
        /// </summary>
        private class WireClient : IDisposable
        {
            private readonly System.Net.Sockets.TcpClient client;
            private readonly ArrayTypeCatalog serializer = new ArrayTypeCatalog();
            private readonly ReceiveState state = new ReceiveState();
            private readonly List<object> messages = new List<object>();
            private long requestId;

            public WireClient(int port)
            {
                client = new System.Net.Sockets.TcpClient("127.0.0.1", port);
                client.GetStream().ReadTimeout = 5000;
            }

            public void Send(_Request request)
            {
                var data = serializer.SerializeWithLengthPrefix(request);
                client.GetStream().Write(data, 0, data.Length);
            }

            public _Response Call(string serviceName, string methodName, params object[] args)
            {
                var request = new _Request { RequestId = ++requestId, ServiceName = serviceName, MethodName = methodName, Args = args };
                Send(request);
                return (_Response)Receive(m => m is _Response && ((_Response)m).RequestId == request.RequestId);
            }

            /// <summary>
            /// Waits for a request of the given service and method whose first argument, if one is
            /// given, is the given one.
            /// </summary>
            public _Request ReceiveRequest(string serviceName, string methodName, object firstArg = null)
            {
                return (_Request)Receive(m =>
                {
                    var request = m as _Request;
                    return request != null && request.ServiceName == serviceName && request.MethodName == methodName &&
                        (firstArg == null || Equals(request.Args[0], firstArg));
                });
            }

            private object Receive(Func<object, bool> match)
            {
                var buffer = new byte[4096];
                while (true)
                {
                    // messages that don't match wait for a later call
                    var message = messages.FirstOrDefault(match);
                    if (message != null)
                    {
                        messages.Remove(message);
                        return message;
                    }
                    int count = client.GetStream().Read(buffer, 0, buffer.Length);
                    Assert.True(count > 0, "connection closed");
                    serializer.ParseMessages(buffer.Take(count).ToArray(), state, (message, size) => messages.Add(message));
                }
            }

            public void Dispose()
            {
                client.Close();
            }
        }
    }
}
