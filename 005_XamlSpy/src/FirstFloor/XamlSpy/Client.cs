using System;
using System.Linq;
using System.Threading.Tasks;
using FirstFloor.XamlSpy.Networking;
using FirstFloor.XamlSpy.Services;
using FirstFloor.XamlSpy.Services.Proxy;

namespace FirstFloor.XamlSpy
{
    /// <summary>
    /// An inspector's connection to one app, paired by the relay server (ExplorerClient): what the
    /// app told about itself when it registered, the calls to its services, and the proxies of
    /// those services.
    /// </summary>
    public class Client
    {
        private readonly RpcChannel channel;
        private readonly object syncRoot = new object();
        private UIServiceProxy uiService;
        private PerformanceServiceProxy performanceService;
        private SensorServiceProxy sensorService;

        internal Client(ClientInfo clientInfo, RpcChannel channel)
        {
            this.channel = channel;
            this.ClientId = clientInfo.ClientId;
            this.Name = clientInfo.Name;
            this.Platform = clientInfo.Platform;
            this.PlatformVersion = clientInfo.PlatformVersion;
            this.AutomationId = clientInfo.AutomationId;
            this.Tag = clientInfo.Tag;
            this.RemoteEndPoint = clientInfo.RemoteEndPoint;
            this.IsRemoteDevice = clientInfo.IsRemoteDevice;
            this.XamlSpyVersion = clientInfo.XamlSpyVersion != null ? new Version(clientInfo.XamlSpyVersion) : new Version(0, 0, 0, 0);

            // an app that names no sub platform is one of its own platform
            Platform subPlatform;
            this.SubPlatform = Enum.TryParse(clientInfo.SubPlatform, true, out subPlatform) ? subPlatform : clientInfo.Platform;

            if (clientInfo.MainWindowHandle > 0)
            {
                this.MainWindowHandle = new IntPtr(clientInfo.MainWindowHandle);
            }
        }

        public Guid ClientId { get; private set; }

        public string Name { get; private set; }

        public Platform Platform { get; private set; }

        public Platform SubPlatform { get; private set; }

        public string PlatformVersion { get; private set; }

        public string AutomationId { get; private set; }

        public string Tag { get; private set; }

        public IntPtr? MainWindowHandle { get; private set; }

        public Version XamlSpyVersion { get; private set; }

        public string RemoteEndPoint { get; private set; }

        public bool IsRemoteDevice { get; private set; }

        public bool IsConnected
        {
            get { return this.channel.Connected; }
        }

        internal RpcChannel Channel
        {
            get { return this.channel; }
        }

        /// <summary>
        /// The sections the app serves: its agent's services (the WPF agent: storage, performance,
        /// user interface; a Windows Store app's: storage, user interface), and the UI
        /// automation of its window where that window is on this machine.
        /// </summary>
        public ClientCapabilities GetCapabilities()
        {
            var capabilities = ClientCapabilities.None;
            if (this.Platform == Platform.Wpf)
            {
                capabilities = ClientCapabilities.Storage | ClientCapabilities.Performance | ClientCapabilities.UserInterface;
            }
            else if (this.Platform == Platform.WinRt)
            {
                capabilities = ClientCapabilities.Storage | ClientCapabilities.UserInterface;
            }

            if (!this.IsRemoteDevice && this.MainWindowHandle.HasValue)
            {
                capabilities |= ClientCapabilities.Automation;
            }
            return capabilities;
        }

        /// <summary>
        /// Calls a method of one of the app's services and waits for its result.
        /// </summary>
        public Task<T> InvokeAsync<T>(string serviceName, string methodName, params object[] args)
        {
            return this.channel.InvokeAsync<T>(serviceName, methodName, args);
        }

        /// <summary>
        /// Calls a method of one of the app's services without waiting for an answer.
        /// </summary>
        public void InvokeAsync(string serviceName, string methodName, params object[] args)
        {
            this.channel.Send(serviceName, methodName, args);
        }

        /// <summary>
        /// One proxy for the connection, so handlers of its events stay with it.
        /// </summary>
        public UIServiceProxy GetUIServiceProxy()
        {
            lock (this.syncRoot)
            {
                return this.uiService ?? (this.uiService = new UIServiceProxy(this));
            }
        }

        public PerformanceServiceProxy GetPerformanceServiceProxy()
        {
            lock (this.syncRoot)
            {
                return this.performanceService ?? (this.performanceService = new PerformanceServiceProxy(this));
            }
        }

        public SensorServiceProxy GetSensorServiceProxy()
        {
            lock (this.syncRoot)
            {
                return this.sensorService ?? (this.sensorService = new SensorServiceProxy(this));
            }
        }

        /// <summary>
        /// The UI automation of the app's main window (where GetCapabilities names Automation).
        /// </summary>
        public AutomationService GetAutomationService()
        {
            return new AutomationService(this.MainWindowHandle ?? IntPtr.Zero);
        }

        /// <summary>
        /// A proxy for each of the app's storage file systems.
        /// </summary>
        public async Task<StorageServiceProxy[]> GetStorageServiceProxiesAsync()
        {
            var fileSystems = await StorageServiceProxy.GetStorageFileSystemsAsync(this);
            return fileSystems.Select(fs => new StorageServiceProxy(this, fs)).ToArray();
        }

        public override string ToString()
        {
            return this.Name;
        }
    }
}
