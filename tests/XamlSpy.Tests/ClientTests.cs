extern alias relay;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using FirstFloor.XamlSpy.Services;
using FirstFloor.XamlSpy.Services.UI.Events;
using Xunit;
using P2PRegistration = relay::FirstFloor.XamlSpy.Networking.P2PRegistration;
using RpcChannel = relay::FirstFloor.XamlSpy.Networking.RpcChannel;
using RpcContext = relay::FirstFloor.XamlSpy.Networking.RpcContext;

namespace FirstFloor.XamlSpy.Tests
{
    /// <summary>
    /// An inspector (ExplorerClient) and an app on the relay server on loopback: the server pairs
    /// them, and the inspector reaches the app's services through its Client and their proxies.
    /// </summary>
    public class ClientTests
    {
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(10);

        [Fact]
        public void AnInspectorWorksOnAnAppsStorageThroughTheRelay()
        {
            using (var relay = new RelayServerTests.Relay(p2p => new Registration(p2p)))
            using (var app = new App(relay.Port, new StorageService()))
            {
                app.RegisterAsync().Wait(Timeout);
                var explorer = new ExplorerClient();
                var connected = new TaskCompletionSource<Client>();
                var disconnected = new TaskCompletionSource<Client>();
                explorer.ClientConnected += (sender, e) => connected.TrySetResult(e.Client);
                explorer.ClientDisconnected += (sender, e) => disconnected.TrySetResult(e.Client);
                try
                {
                    explorer.ConnectAsync("127.0.0.1", relay.Port, null).Wait(Timeout);
                    Assert.True(connected.Task.Wait(Timeout));
                    var client = connected.Task.Result;
                    Assert.Equal(app.Info.ClientId, client.ClientId);
                    Assert.Equal(Platform.Wpf, client.SubPlatform);
                    Assert.Equal(new Version(2, 0, 0, 0), client.XamlSpyVersion);
                    Assert.Equal(ClientCapabilities.Storage | ClientCapabilities.Performance | ClientCapabilities.UserInterface, client.GetCapabilities());

                    var storage = client.GetStorageServiceProxiesAsync().Result.Single(p => p.FileSystemInfo.Identifier == StorageService.UserStoreForDomain);
                    string root = "t" + Guid.NewGuid().ToString("N");
                    try
                    {
                        // one page (the proxy's are 1 MB): the relay's 8 KB socket buffers let
                        // data reach it at about 35 KB/s on Linux loopback
                        var data = Enumerable.Range(0, 20000).Select(i => (byte)i).ToArray();
                        var written = storage.WriteFileAsync(new MemoryStream(data), Path.Combine(root, "a.bin"), PathCollisionOption.FailIfExists, null).Result;
                        Assert.Equal(data.Length, written.Size);
                        Assert.Equal(new[] { "a.bin" }, storage.GetFoldersAndFilesAsync(root).Result.Select(e => Path.GetFileName(e.Path)));

                        var read = new MemoryStream();
                        storage.ReadFileAsync(written.Path, read, null).Wait(Timeout);
                        Assert.Equal(data, read.ToArray());

                        var renamed = storage.RenameFolderOrFileAsync(written.Path, "b.bin", PathCollisionOption.FailIfExists).Result;
                        Assert.Equal("b.bin", Path.GetFileName(renamed.Path));
                        var missing = Assert.Throws<AggregateException>(() => storage.GetFolderOrFileAsync(written.Path).Wait(Timeout));
                        Assert.IsType<relay::FirstFloor.XamlSpy.Networking.RpcException>(missing.InnerException);
                    }
                    finally
                    {
                        storage.DeleteFoldersAndFilesAsync(new[] { root }).Wait(Timeout);
                    }

                    app.Dispose();
                    Assert.True(disconnected.Task.Wait(Timeout));
                    Assert.Same(client, disconnected.Task.Result);
                    Assert.Empty(explorer.Clients);
                }
                finally
                {
                    explorer.Close();
                }
            }
        }

        [Fact]
        public void TheAppsCallsBackReachTheInspectorsReceivers()
        {
            using (var relay = new RelayServerTests.Relay(p2p => new Registration(p2p)))
            using (var app = new App(relay.Port))
            {
                app.RegisterAsync().Wait(Timeout);
                var explorer = new ExplorerClient();
                var connected = new TaskCompletionSource<Client>();
                var reading = new TaskCompletionSource<SensorReadingChangedEventArgs>();
                var selected = new TaskCompletionSource<ElementSelectedEventArgs>();
                explorer.ClientConnected += (sender, e) => connected.TrySetResult(e.Client);
                explorer.GetService<SensorCallbackService>().SensorReadingChanged += (sender, e) => reading.TrySetResult(e);
                explorer.GetService<UICallbackService>().ElementSelected += (sender, e) => selected.TrySetResult(e);
                try
                {
                    explorer.ConnectAsync("127.0.0.1", relay.Port, null).Wait(Timeout);
                    Assert.True(connected.Task.Wait(Timeout));

                    // as the agents send them: their own id first
                    app.Peer.Send(ServiceNames.SensorService, "OnSensorReading", app.Info.ClientId, new AccelerometerReadingInfo { AccelerationX = 0.5 });
                    var path = new[] { Guid.NewGuid(), Guid.NewGuid() };
                    app.Peer.Send(ServiceNames.UICallback, "OnElementSelected", app.Info.ClientId, path);

                    Assert.True(reading.Task.Wait(Timeout));
                    Assert.Equal(app.Info.ClientId, reading.Task.Result.ClientId);
                    Assert.Equal(0.5, ((AccelerometerReadingInfo)reading.Task.Result.Reading).AccelerationX);
                    Assert.True(selected.Task.Wait(Timeout));
                    Assert.Equal(path, selected.Task.Result.SelectionPath);
                }
                finally
                {
                    explorer.Close();
                }
            }
        }

        /// <summary>
        /// The relay server's "P2P" as the tests register it: it registers as P2PServerService does,
        /// without the selection settings that one reads from Config (WPF colours, which Mono can't
        /// load), and hands the peer connections to the P2PServerService.
        /// </summary>
        internal sealed class Registration : RpcService
        {
            private static readonly MethodInfo NotifyClientRegistered = typeof(P2PServerService).GetMethod("NotifyClientRegistered", BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(ClientInfo), typeof(ClientInfo) }, null);
            private readonly P2PServerService p2p;
            private readonly List<ClientInfo> clients = new List<ClientInfo>();

            public Registration(P2PServerService p2p)
                : base("P2P")
            {
                this.p2p = p2p;
            }

            public ClientRegistrationInfo RegisterClient2(RpcContext context, ClientInfo client, string password)
            {
                client.RemoteEndPoint = context.RemoteEndPoint;
                ClientInfo[] others;
                lock (clients)
                {
                    others = clients.Where(c => c.ClientType != client.ClientType).ToArray();
                    clients.Add(client);
                }
                foreach (var other in others)
                {
                    NotifyClientRegistered.Invoke(p2p, new object[] { client, other });
                }
                return new ClientRegistrationInfo();
            }

            public void RegisterP2PClient(RpcContext context, Guid clientId)
            {
                p2p.RegisterP2PClient(context, clientId);
            }
        }

        /// <summary>
        /// An app as the WPF agent registers it (P2PRegistration), serving the given services to the
        /// inspector it is paired with.
        /// </summary>
        private sealed class App : IDisposable
        {
            private readonly int port;
            private readonly P2PRegistration registration;
            private readonly TaskCompletionSource<RpcChannel> peer = new TaskCompletionSource<RpcChannel>();

            public App(int port, params RpcService[] services)
            {
                this.port = port;
                var provider = new RpcServiceProvider();
                foreach (var service in services)
                {
                    provider.RegisterService(service);
                }
                Info = new ClientInfo { ClientId = Guid.NewGuid(), Name = "app", ClientType = ClientType.Application, Platform = Platform.Wpf, XamlSpyVersion = "2.0.0.0", MainWindowHandle = 0 };
                registration = new P2PRegistration(Info, provider, action => action(), (inspector, channel) => peer.TrySetResult(channel));
            }

            public ClientInfo Info { get; private set; }

            public RpcChannel Peer
            {
                get { return peer.Task.Result; }
            }

            public Task RegisterAsync()
            {
                return registration.RegisterAsync("127.0.0.1", port, null);
            }

            public void Dispose()
            {
                registration.Close();
            }
        }
    }
}
