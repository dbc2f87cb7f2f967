using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Input;
using FirstFloor.ModernUI.Presentation;
using FirstFloor.XamlSpy.ApplicationServices;
using FirstFloor.XamlSpy.Presentation.Apps;
using FirstFloor.XamlSpy.Presentation.FileSystem;
using FirstFloor.XamlSpy.Presentation.UserInterface;
using FirstFloor.XamlSpy.Presentation.Search;
using FirstFloor.XamlSpy.Services;
using FirstFloor.XamlSpy.Services.Client;
using FirstFloor.XamlSpy.Services.Config;
using NLog;

namespace FirstFloor.XamlSpy.Presentation
{
    /// <summary>
    /// The explorer: one root node per connected app (the apps of the object generation, and those
    /// the relay server pairs it with), the search results, and the selection that the members and
    /// the visualizer show.
    /// </summary>
    [Export]
    public class ExplorerViewModel : TreeViewModel, IPartImportsSatisfiedNotification
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private ClientService service;
        private readonly ExplorerClient client;
        private SearchNode searchNode;
        private string searchTerm;

        public ExplorerViewModel()
        {
            // made here, on the UI thread, where the apps' calls are then handed on; the parts that
            // import the explorer ask for its services before it is composed itself
            this.client = new ExplorerClient();
            this.ToggleAutoSelectionModeCommand = new RelayCommand(o => this.IsAutoSelectionModeEnabled = !this.IsAutoSelectionModeEnabled);
            this.OpenFileCommand = new RelayCommand(o => OpenFile(o as StorageObjectNode ?? this.SelectedNode as StorageObjectNode));
        }

        [Import]
        public ConfigService Config { get; private set; }

        [Import]
        public VisualizerViewModel Visualizer { get; private set; }

        [Import(AllowDefault = true)]
        private ISourceCodeService SourceCodeService { get; set; }

        /// <summary>
        /// Gets the settings shared with the relay server: where it listens, and its password.
        /// </summary>
        [Import]
        private Configuration.Config Settings { get; set; }

        [Import]
        public IDialogService DialogService { get; private set; }

        [Import]
        private NotificationViewModel Notifications { get; set; }


        [Import]
        public AppsViewModel Apps { get; private set; }

        [Import]
        public FileSystemViewModel FileSystem { get; private set; }

        [Import]
        public UserInterfaceViewModel UserInterface { get; private set; }

        /// <summary>
        /// The handlers of the apps' calls and of the settings, which nothing else asks for.
        /// </summary>
        [Import]
        private Sensors.SensorsViewModel Sensors { get; set; }

        [Import]
        private ConfigMonitorViewModel ConfigMonitor { get; set; }


        /// <summary>
        /// Gets the id the apps know this explorer by.
        /// </summary>
        public Guid LocalClientId
        {
            get { return this.client.ClientId; }
        }

        /// <summary>
        /// Gets the client service whose apps the explorer shows.
        /// </summary>
        public ClientService Service
        {
            get { return this.service; }
        }

        public ICommand ToggleAutoSelectionModeCommand { get; private set; }

        /// <summary>
        /// Gets the command that opens a file of an app's storage tree (the node, or the selected
        /// one) with the program this computer opens its type with.
        /// </summary>
        public ICommand OpenFileCommand { get; private set; }

        /// <summary>
        /// Gets or sets whether a click in an inspected app selects its element here. It is the
        /// Browsing option of the selection settings; saving them sends them to every app.
        /// </summary>
        public bool IsAutoSelectionModeEnabled
        {
            get { return this.Config.Selection.HasOption(SelectionOptions.Browsing); }
            set
            {
                if (value != this.IsAutoSelectionModeEnabled)
                {
                    this.Config.Selection.SetOption(SelectionOptions.Browsing, value);
                    Exception error;
                    this.Config.TrySave(out error);
                    OnPropertyChanged("IsAutoSelectionModeEnabled");
                }
            }
        }

        /// <summary>
        /// Gets or sets the text to search for; clearing it removes the search results.
        /// </summary>
        public string SearchTerm
        {
            get { return this.searchTerm; }
            set
            {
                if (this.searchTerm != value)
                {
                    this.searchTerm = value;
                    OnPropertyChanged("SearchTerm");
                    if (string.IsNullOrEmpty(value) && this.searchNode != null && this.RootNodes.Contains(this.searchNode))
                    {
                        OnBeforeRemoveNode(this.searchNode);
                        this.RootNodes.Remove(this.searchNode);
                    }
                }
            }
        }

        /// <summary>
        /// Searches every attached app for the search term; the results node comes first and is
        /// selected.
        /// </summary>
        public void StartSearch()
        {
            if (string.IsNullOrEmpty(this.searchTerm))
            {
                return;
            }
            if (this.searchNode == null)
            {
                this.searchNode = new SearchNode(this);
            }
            if (!this.RootNodes.Contains(this.searchNode))
            {
                this.RootNodes.Insert(0, this.searchNode);
            }
            this.searchNode.StartSearch(this.searchTerm);
            this.SelectedNode = this.searchNode;
        }

        /// <summary>
        /// Opens the source of the node's object in the editor, when there is a source code service
        /// and the object has source information.
        /// </summary>
        public void GotoSource(Node node)
        {
            SourceInfo source = null;
            var sourceNode = node as ISourceCodeNode;
            var objectNode = node as RemoteTreeObjectNode;
            if (sourceNode != null)
            {
                source = sourceNode.SourceCode;
            }
            else if (objectNode != null)
            {
                source = objectNode.Object.SourceInfo;
            }
            if (source != null && this.SourceCodeService != null)
            {
                this.SourceCodeService.GoToSource(source);
            }
        }

        /// <summary>
        /// Copies the file from the app into a folder of its own in the temp folder and opens it
        /// there. A failure is logged.
        /// </summary>
        private async void OpenFile(StorageObjectNode node)
        {
            if (node == null || !node.Object.IsLeaf)
            {
                return;
            }
            try
            {
                var file = (StorageObject)node.Object;
                var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
                var path = Path.Combine(folder, Path.GetFileName(file.DisplayName));
                var content = await file.ReadAllBytesAsync();
                Directory.CreateDirectory(folder);
                File.WriteAllBytes(path, content);
                Process.Start(path);
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Failed to open {0}", node.DisplayName);
            }
        }

        /// <summary>
        /// Reloads what the capabilities name on the selected node.
        /// </summary>
        public void RefreshNode(NodeCapabilities capabilities)
        {
            if (this.SelectedNode != null)
            {
                this.SelectedNode.Refresh(capabilities);
            }
        }

        /// <summary>
        /// Gets one of the services the apps call back on this explorer (UICallbackService,
        /// SensorCallbackService, SystemService).
        /// </summary>
        public T GetLocalService<T>() where T : RpcService
        {
            return this.client.GetService<T>();
        }

        /// <summary>
        /// Gets the section of the given type of the app with the given id, or null where the
        /// explorer doesn't show that app or the app has no such section.
        /// </summary>
        public async Task<T> GetConnectedAppViewNodeAsync<T>(Guid clientId) where T : Node
        {
            var appNode = this.RootNodes.OfType<ConnectedAppNode>().FirstOrDefault(n => n.Client.ClientId == clientId);
            return appNode == null ? null : await appNode.GetNodeAsync<T>();
        }

        /// <summary>
        /// Tells, while no app is shown, how to get one in.
        /// </summary>
        public void UpdateNoAppsNotification()
        {
            if (this.RootNodes.Any(n => n is RemoteAppNode || n is ConnectedAppNode))
            {
                this.Notifications.ClearNotification(NotificationIds.NoApps);
            }
            else
            {
                this.Notifications.AddNotification(NotificationIds.NoApps, NotificationStatus.Info, Strings.NoAppsMessage);
            }
        }

        /// <summary>
        /// Shows the apps installed on this computer, the apps that are connected now, and from then
        /// on each app that connects.
        /// </summary>
        public void OnImportsSatisfied()
        {
            if (this.service != null)
            {
                return;
            }
            this.RootNodes.Add(new InstalledAppsRootNode(this));
            this.service = ServiceProvider.GetService<ClientService>();
            this.service.AppConnected += OnAppConnected;
            this.service.AppDisconnected += OnAppDisconnected;
            this.service.Closed += OnServiceClosed;
            foreach (var app in this.service.Apps)
            {
                AddApp(app);
            }
            this.client.ClientConnected += OnClientConnected;
            this.client.ClientDisconnected += OnClientDisconnected;
            ConnectAsync();
        }

        /// <summary>
        /// Registers with the relay server where the settings say it listens; a failure is told in
        /// the notification bar.
        /// </summary>
        private async void ConnectAsync()
        {
            var settings = this.Settings.Service;
            try
            {
                this.Notifications.ClearNotification(NotificationIds.ConnectionError);
                await this.client.ConnectAsync(settings.Address, settings.Port, settings.Password);
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Failed to connect to {0}:{1}", settings.Address, settings.Port);
                this.Notifications.AddNotification(NotificationIds.ConnectionError, NotificationStatus.Warning, Strings.ConnectionFailedMessage, ex.GetRootCauseMessage());
            }
            UpdateNoAppsNotification();
        }

        private void OnClientConnected(object sender, ClientEventArgs e)
        {
            this.RootNodes.Add(this.NodeFactory.CreateNode(e.Client));
            this.UserInterface.OnClientConnected(e);
            UpdateNoAppsNotification();
        }

        private void OnClientDisconnected(object sender, ClientEventArgs e)
        {
            this.UserInterface.OnClientDisconnected(e);
            foreach (var node in this.RootNodes.OfType<ConnectedAppNode>().Where(n => n.Client == e.Client).ToArray())
            {
                OnBeforeRemoveNode(node);
                this.RootNodes.Remove(node);
            }
            UpdateNoAppsNotification();
        }

        private void OnAppConnected(object sender, AppEventArgs e)
        {
            AddApp(e.App);
        }

        private void AddApp(RemoteApp app)
        {
            if (!this.RootNodes.OfType<RemoteAppNode>().Any(n => n.App == app))
            {
                this.RootNodes.Add(this.NodeFactory.CreateNode(app));
                UpdateNoAppsNotification();
            }
        }

        private void OnAppDisconnected(object sender, AppDisconnectedEventArgs e)
        {
            RemoveApp(e.App);
        }

        /// <summary>
        /// Closing the client (the options page restarts the service) empties its apps without a
        /// disconnect for each: the nodes of the apps it no longer holds go.
        /// </summary>
        private void OnServiceClosed(object sender, EventArgs e)
        {
            foreach (var node in this.RootNodes.OfType<RemoteAppNode>().Where(n => !this.service.Apps.Contains(n.App)).ToArray())
            {
                RemoveApp(node.App);
            }
        }

        private void RemoveApp(RemoteApp app)
        {
            foreach (var node in this.RootNodes.OfType<RemoteAppNode>().Where(n => n.App == app).ToArray())
            {
                OnBeforeRemoveNode(node);
                this.RootNodes.Remove(node);
            }
            OnAppClosed(app.AppId);
            UpdateNoAppsNotification();
        }

        /// <summary>
        /// The visualizer follows the selection, once it has settled.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == "SelectedNode" && this.Visualizer != null)
            {
                this.Visualizer.Node = this.SelectedNode;
            }
        }
    }
}
