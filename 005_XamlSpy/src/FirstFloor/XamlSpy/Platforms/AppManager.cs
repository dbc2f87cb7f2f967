using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using FirstFloor.XamlSpy.Configuration;

namespace FirstFloor.XamlSpy.Platforms {
    /// <summary>
    /// Finds, loads and starts the apps of one platform. The managers are MEF parts
    /// ([Export(typeof(AppManager))]); the add-app wizard and the installed-app browser import them
    /// all.
    /// </summary>
    public abstract class AppManager {
        protected AppManager(Platform platform) {
            this.Platform = platform;
        }

        public Platform Platform { get; private set; }

        public AppManagerCapabilities Capabilities { get; protected set; }

        /// <summary>
        /// The settings, read when asked for.
        /// </summary>
        protected Config Config {
            get { return Config.Load(); }
        }

        /// <summary>
        /// Whether this machine runs the platform's apps: a Silverlight runtime is installed, Windows
        /// is 8 or later for Windows Store apps.
        /// </summary>
        public bool CanProcessCurrentApp {
            get {
                switch (this.Platform) {
                    case Platform.Silverlight:
                        return RuntimeInfo.Silverlight != null;
                    case Platform.WinRt:
                        return Environment.OSVersion.Platform == PlatformID.Win32NT && Environment.OSVersion.Version >= new Version(6, 2);
                    default:
                        return true;
                }
            }
        }

        /// <summary>
        /// The filter of the dialog that picks an app's file, where the manager loads apps from disk.
        /// </summary>
        public virtual string FileDialogFilter {
            get { return null; }
        }

        public virtual IEnumerable<AppInfo> GetInstalledApps() {
            return Enumerable.Empty<AppInfo>();
        }

        public virtual IEnumerable<ActivatedAppInfo> GetActivatedApps() {
            return Enumerable.Empty<ActivatedAppInfo>();
        }

        public virtual AppInfo LoadFromDisk(string filePath) {
            throw new NotSupportedException();
        }

        public abstract bool CanActivate(AppInfo app, bool enableSpy);

        /// <summary>
        /// Starts the app (with the spy where asked for) away from the calling thread.
        /// </summary>
        public Task<ActivatedAppInfo> ActivateAppAsync(AppInfo app, bool enableSpy, ITaskMonitor monitor) {
            this.VerifyValidApp(app);
            return Task.Factory.StartNew(() => this.ActivateApp(app, enableSpy, monitor), monitor.GetToken(), TaskCreationOptions.None, TaskScheduler.Default);
        }

        protected abstract ActivatedAppInfo ActivateApp(AppInfo app, bool enableSpy, ITaskMonitor monitor);

        /// <summary>
        /// An app of another platform is not this manager's.
        /// </summary>
        protected void VerifyValidApp(AppInfo app) {
            if (app == null)
                throw new ArgumentNullException("app");
            if (app.Platform != this.Platform)
                throw new ArgumentException(string.Format("The app '{0}' is no {1} app.", app.Name, this.Platform));
        }
    }
}
