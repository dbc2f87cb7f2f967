using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;
using FirstFloor.XamlSpy;
using FirstFloor.XamlSpy.Networking;
using FirstFloor.XamlSpy.Services;

/// <summary>
/// The agent's link to the XAML Spy service: it registers the app as an application client, and
/// each inspector the service pairs it with gets a peer connection of its own, over which the
/// inspector calls the agent's services.
/// </summary>
internal sealed class RegistrationClient
{
    private readonly RpcChannel channel;
    private readonly ClientInfo me;
    private readonly Dictionary<Guid, RpcChannel> pendingPeers = new Dictionary<Guid, RpcChannel>();
    private readonly Dictionary<Guid, RpcChannel> peers = new Dictionary<Guid, RpcChannel>();
    private readonly object syncRoot = new object();
    private EventHandler ready;
    private string remoteAddress;
    private int remotePort;

    public RegistrationClient()
    {
        channel = new RpcChannel(UiDispatcher.Services, UiDispatcher.BeginInvoke);
        channel.Closed += OnChannelClosed;
        UiDispatcher.Services.RegisterService(new P2PClientService(this));

        Assembly entryAssembly = Assembly.GetEntryAssembly();
        me = new ClientInfo
        {
            ClientId = Guid.NewGuid(),
            ClientType = ClientType.Application,
            Platform = Platform.Wpf,
            PlatformVersion = Environment.Version.ToString(),
            Name = entryAssembly != null ? entryAssembly.GetName().Name : Process.GetCurrentProcess().ProcessName,
            AutomationId = PopupAdornerHost.GetDefault().GetHostId(),
            XamlSpyVersion = typeof(RegistrationClient).Assembly.GetName().Version.ToString()
        };
    }

    /// <summary>
    /// Adds a handler that runs, on the UI thread, each time an inspector is connected.
    /// </summary>
    public void lp(EventHandler handler)
    {
        ready += handler;
    }

    /// <summary>
    /// Connects to the service and registers; the task fails when either step does.
    /// </summary>
    public Task lp(string address, int port, string password)
    {
        remoteAddress = address;
        remotePort = port;
        Window mainWindow = Application.Current.MainWindow;
        if (mainWindow != null)
        {
            me.MainWindowHandle = new WindowInteropHelper(mainWindow).Handle.ToInt32();
        }
        return Register(password);
    }

    private async Task Register(string password)
    {
        await channel.Connect(remoteAddress, remotePort);
        channel.Listen();
        try
        {
            var registration = await channel.InvokeAsync<ClientRegistrationInfo>("P2P", "RegisterClient2", me, password);
            if (registration != null && registration.SelectionSettings != null)
            {
                UiDispatcher.BeginInvoke(() => bba().GetService<UIService>().SetSelectionSettings(registration.SelectionSettings));
            }
        }
        catch (Exception)
        {
            channel.Close();
            throw;
        }
    }

    /// <summary>
    /// Closes the peer connections, then the connection to the service.
    /// </summary>
    public void lq()
    {
        RpcChannel[] open;
        lock (syncRoot)
        {
            open = peers.Values.Concat(pendingPeers.Values).ToArray();
        }
        foreach (RpcChannel peer in open)
        {
            peer.Close();
        }
        channel.Close();
    }

    public bool bay()
    {
        return channel.Connected;
    }

    public IRpcServiceProvider bba()
    {
        return UiDispatcher.Services;
    }

    public Guid GetClientId()
    {
        return me.ClientId;
    }

    internal bool IsConnected(Guid clientId)
    {
        lock (syncRoot)
        {
            return peers.ContainsKey(clientId);
        }
    }

    /// <summary>
    /// Calls the method on the connected inspectors among the ids, without waiting for answers,
    /// and returns the ids it was sent to.
    /// </summary>
    public Guid[] InvokeCallbacks(Guid[] clientIds, string serviceName, string methodName, object[] args)
    {
        KeyValuePair<Guid, RpcChannel>[] targets;
        lock (syncRoot)
        {
            targets = peers.Where(p => clientIds.Contains(p.Key)).ToArray();
        }
        foreach (var target in targets)
        {
            target.Value.Send(serviceName, methodName, args);
        }
        return targets.Select(t => t.Key).ToArray();
    }

    /// <summary>
    /// The ids of the connected inspectors.
    /// </summary>
    internal Guid[] GetClientIds()
    {
        lock (syncRoot)
        {
            return peers.Keys.ToArray();
        }
    }

    /// <summary>
    /// The service paired this app with an inspector: a second connection registers for the pair.
    /// </summary>
    internal async void ConnectPeer(Guid remoteClientId)
    {
        var peer = new RpcChannel(UiDispatcher.Services, UiDispatcher.BeginInvoke);
        lock (syncRoot)
        {
            pendingPeers[remoteClientId] = peer;
        }
        try
        {
            await peer.Connect(remoteAddress, remotePort);
            peer.Listen();
            await peer.InvokeAsync<object>("P2P", "RegisterP2PClient", me.ClientId);
        }
        catch (Exception)
        {
            lock (syncRoot)
            {
                pendingPeers.Remove(remoteClientId);
            }
            peer.Close();
        }
    }

    /// <summary>
    /// The service joined the peer connection with the inspector's, or failed to.
    /// </summary>
    internal void CompletePeer(ClientInfo remoteClient, string error)
    {
        RpcChannel peer;
        lock (syncRoot)
        {
            if (!pendingPeers.TryGetValue(remoteClient.ClientId, out peer))
            {
                return;
            }
            pendingPeers.Remove(remoteClient.ClientId);
            if (error == null)
            {
                peers[remoteClient.ClientId] = peer;
            }
        }
        if (error != null)
        {
            peer.Close();
            return;
        }
        peer.Closed += (sender, e) =>
        {
            lock (syncRoot)
            {
                peers.Remove(remoteClient.ClientId);
            }
        };
        UiDispatcher.BeginInvoke(() =>
        {
            if (ready != null)
            {
                ready(this, EventArgs.Empty);
            }
        });
    }

    private void OnChannelClosed(object sender, EventArgs e)
    {
        RpcChannel[] open;
        lock (syncRoot)
        {
            open = peers.Values.Concat(pendingPeers.Values).ToArray();
        }
        foreach (RpcChannel peer in open)
        {
            peer.Close();
        }
    }
}

namespace FirstFloor.XamlSpy.Services
{
    /// <summary>
    /// Receives the service's pairing notices on the connection to the service. Not exported, so
    /// the scan of the agent's services leaves it out; RegistrationClient registers it.
    /// </summary>
    internal sealed class P2PClientService : RpcService
    {
        private readonly RegistrationClient client;

        public P2PClientService(RegistrationClient client)
            : base("P2P")
        {
            this.client = client;
        }

        public void UpdateClientInfo(Guid clientId)
        {
            client.ConnectPeer(clientId);
        }

        public void RegisterP2PComplete(ClientInfo clientInfo, string error)
        {
            client.CompletePeer(clientInfo, error);
        }
    }
}
