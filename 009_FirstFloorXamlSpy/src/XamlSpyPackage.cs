using System;
using System.Runtime.InteropServices;
using System.ComponentModel.Design;
using Microsoft.VisualStudio.Shell;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition;
using System.Linq;
using FirstFloor.XamlSpy.Configuration;
using FirstFloor.XamlSpy.Presentation;
using FirstFloor.XamlSpy.Services;
using FirstFloor.XamlSpy.Services.Client;
using FirstFloor.XamlSpy.Services.Config;
using FirstFloor.XamlSpy.Services.Server;
using FirstFloor.XamlSpy.VisualStudio;
using FirstFloor.XamlSpy.VisualStudio.Commands;
using FirstFloor.XamlSpy.VisualStudio.Settings;
using FirstFloor.XamlSpy.Windows;
using NLog;
using NLog.Config;

namespace FirstFloor.XamlSpy
{
    /// <summary>
    /// This is the class that implements the package exposed by this assembly.
    /// </summary>
    [PackageRegistration(UseManagedResourcesOnly = true)]
    [InstalledProductRegistration("#110", "#112", "3.0.2", IconResourceID = 400)]
    [ProvideMenuResource("Menus.ctmenu", 1)]
    [ProvideOptionPage(typeof(GeneralSettingsPage), "XAML Spy", "General", 1000, 1001, false)]
    [ProvideToolWindow(typeof(ExplorerToolWindow))]
    [ProvideToolWindow(typeof(PropertiesToolWindow))]
    [ProvideToolWindow(typeof(VisualizerToolWindow))]
    [Guid("09eec458-5a5f-40d7-b199-ac512d4a6646")]
    public sealed class XamlSpyPackage : Package, IDisposable
    {
        /// <summary>
        /// Null before Initialize and after Dispose.
        /// </summary>
        private CompositionContainer _compositionContainer;

        public XamlSpyPackage()
        {
        }

        internal CompositionContainer GetContainer()
        {
            return _compositionContainer;
        }

        #region Package Members

        /// <summary>
        /// Initialization of the package
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();

            // A zombied package is shutting down, so nothing is set up.
            if (Zombied)
            {
                return;
            }

            _ = ThreadHelper.IsUIThread;

            // Assign the license provider
            Ab2d.Licensing.ZoomPanel.LicenseHelper.EmbeddedLicenseAssembly = GetType().Assembly;

            // Logging is configured before composition so that parts created later can log.
            LogManager.Configuration = NLogConfig.LoadNlogConfiguration("Settings");

            // Create a catalog for the CompositionContainer to scan the current package assembly
            var assemblyCatalog = new AssemblyCatalog(GetType().Assembly);
            var visualCatalog = new AssemblyCatalog(typeof(VisualObject).Assembly);
            var treeCatalog = new AssemblyCatalog(typeof (Node).Assembly);
            // Parts are found in this assembly and in the assemblies that hold VisualObject and
            // Node.
            var catalog = new AggregateCatalog(assemblyCatalog, visualCatalog, treeCatalog);
            
            _compositionContainer = new CompositionContainer(catalog);

            var configService = Services.ServiceProvider.GetService<ConfigService>();
            // Subscribed before any app connects, so saved selection settings reach every
            // connected app.
            configService.Saved += OnSettingsSaved;

            // Add ability for classes to receive a reference to the config service, the VSServiceProvider and the CompositionContainer
            var batch = new CompositionBatch();
            batch.AddExportedValue(configService);
            batch.AddExportedValue(new VSServiceProvider(this));
            batch.AddExportedValue(_compositionContainer);
            // Makes the config service, VSServiceProvider and container importable. The tool
            // windows' [Import] properties depend on this.
            _compositionContainer.Compose(batch);

            // Add our command handlers for menu (commands must exist in the .vsct file)
            if (GetService(typeof(IMenuCommandService)) is OleMenuCommandService mcs)
            {
                // Only commands marked visible are registered with the shell.
                foreach (var command in _compositionContainer.GetExportedValues<ShellCommand>().Where(c => c.IsVisible))
                {
                    mcs.AddCommand(command.GetMenuCommand());
                }
            }

            // The desktop side is the registration server: the agents register with it, and so does
            // the desktop's client, as an inspector (the agents send their events to inspectors only);
            // the server pairs them, and the client's Apps list the agents.
            Services.ServiceProvider.GetService<ClientService>().App.IsInspectable = false;
            try
            {
                configService.StopAndRestart();
            }
            catch (Exception e)
            {
                // The address may be in use (the relay service of the P2P generation reads the same
                // settings); the options page can change it and restart.
                LogManager.GetCurrentClassLogger().Error(e, "Failed to start the XAML Spy service");
            }
        }

        private void OnSettingsSaved(object sender, EventArgs e)
        {
            // update settings while running
            var settings = ((ConfigService) sender).Selection;
            
            // Each app is updated on its own, so one failure does not stop the rest. Exceptions
            // from an app are discarded.
            foreach (RemoteApp app in Services.ServiceProvider.GetService<ClientService>().Apps)
            {
                VisualTree tree = app.GetVisualTree();

                try
                {
                    tree.SetSelectionSettings(settings.Options, settings.Color);
                }
                catch (Exception)
                {
                }
            }
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            if (_compositionContainer != null)
            {
                Services.ServiceProvider.GetService<ClientService>().Close();
                Services.ServiceProvider.GetService<ServerService>().Stop();
                // The provider is disposed first so its output pane writer is released along with
                // the container.
                _compositionContainer.GetExportedValue<VSServiceProvider>().Dispose();
                _compositionContainer.Dispose();
                _compositionContainer = null;
            }
        }

        #endregion
    }
}
