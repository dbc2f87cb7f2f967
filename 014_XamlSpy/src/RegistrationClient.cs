using System;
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
    private readonly P2PRegistration registration;
    private readonly ClientInfo me;
    private EventHandler ready;

    public RegistrationClient()
    {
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
        registration = new P2PRegistration(me, UiDispatcher.Services, UiDispatcher.BeginInvoke, OnPeerConnected);
    }

    /// <summary>
    /// Adds a handler that runs, on the UI thread, each time an inspector is connected.
    /// </summary>
    public void AddReadyHandler(EventHandler handler)
    {
        ready += handler;
    }

    /// <summary>
    /// Connects to the service and registers; the task fails when either step does.
    /// </summary>
    public Task lp(string address, int port, string password)
    {
        Window mainWindow = Application.Current.MainWindow;
        if (mainWindow != null)
        {
            me.MainWindowHandle = new WindowInteropHelper(mainWindow).Handle.ToInt32();
        }
        return Register(address, port, password);
    }

    private async Task Register(string address, int port, string password)
    {
        var info = await registration.RegisterAsync(address, port, password);
        if (info != null && info.SelectionSettings != null)
        {
            UiDispatcher.BeginInvoke(() => GetServices().GetService<UIService>().SetSelectionSettings(info.SelectionSettings));
        }
    }

    /// <summary>
    /// Closes the peer connections, then the connection to the service.
    /// </summary>
    public void Close()
    {
        registration.Close();
    }

    public bool IsServiceConnected()
    {
        return registration.Channel.Connected;
    }

    public IRpcServiceProvider GetServices()
    {
        return UiDispatcher.Services;
    }

    public Guid GetClientId()
    {
        return me.ClientId;
    }

    internal bool IsConnected(Guid clientId)
    {
        return registration.Peers.Any(p => p.Key == clientId);
    }

    /// <summary>
    /// Calls the method on the connected inspectors among the ids, without waiting for answers,
    /// and returns the ids of those it could not reach.
    /// </summary>
    public Guid[] InvokeCallbacks(Guid[] clientIds, string serviceName, string methodName, object[] args)
    {
        var targets = registration.Peers.Where(p => clientIds.Contains(p.Key)).ToArray();
        foreach (var target in targets)
        {
            target.Value.Send(serviceName, methodName, args);
        }
        return clientIds.Except(targets.Select(t => t.Key)).ToArray();
    }

    /// <summary>
    /// The ids of the connected inspectors.
    /// </summary>
    internal Guid[] GetClientIds()
    {
        return registration.Peers.Select(p => p.Key).ToArray();
    }

    private void OnPeerConnected(ClientInfo remoteClient, RpcChannel peer)
    {
        UiDispatcher.BeginInvoke(() =>
        {
            if (ready != null)
            {
                ready(this, EventArgs.Empty);
            }
        });
    }
}
