using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace FirstFloor.XamlSpy.Platforms {
    /// <summary>
    /// App manager for WPF apps: the WPF programs that run on this machine. A WPF app is spied when
    /// it is built with the agent (the IncludeXamlSpy build task, 014); the agent can't be put into a
    /// program that runs already.
    /// </summary>
    [Export(typeof(AppManager))]
    public class WpfManager : AppManager {
        private const string FrameworkModule = "PresentationFramework";
        private const string AgentModule = "XamlSpy.Wpf";

        public WpfManager()
            : base(Platform.Wpf) {
            this.Capabilities = AppManagerCapabilities.QueryActivatedApps;
        }

        /// <summary>
        /// The processes that load WPF, but this one; those that load the agent are attached.
        /// Processes whose modules can't be read (another user's, a 64-bit one from a 32-bit
        /// process) are left out.
        /// </summary>
        public override IEnumerable<ActivatedAppInfo> GetActivatedApps() {
            var current = Process.GetCurrentProcess().Id;
            foreach (var process in Process.GetProcesses()) {
                string[] modules;
                string fileName;
                try {
                    if (process.Id == current)
                        continue;
                    modules = process.Modules.Cast<ProcessModule>().Select(m => Path.GetFileNameWithoutExtension(m.ModuleName)).ToArray();
                    fileName = process.MainModule.FileName;
                }
                catch (Exception) {
                    continue;
                }
                if (!modules.Any(m => m.StartsWith(FrameworkModule, StringComparison.OrdinalIgnoreCase)))
                    continue;

                var app = new AppInfo {
                    Name = process.ProcessName,
                    Description = process.MainWindowTitle,
                    AppType = AppTypes.Wpf,
                    Platform = Platform.Wpf,
                    Source = new Uri(fileName)
                };
                yield return new ActivatedAppInfo(app, modules.Contains(AgentModule, StringComparer.OrdinalIgnoreCase)) { Process = process };
            }
        }

        /// <summary>
        /// A running app can be chosen; with the spy, only one that runs the agent gets it.
        /// </summary>
        public override bool CanActivate(AppInfo app, bool enableSpy) {
            this.VerifyValidApp(app);
            return app is ActivatedAppInfo;
        }

        protected override ActivatedAppInfo ActivateApp(AppInfo app, bool enableSpy, ITaskMonitor monitor) {
            var running = (ActivatedAppInfo)app;
            if (enableSpy && !running.IsAttached) {
                throw new NotSupportedException(string.Format("'{0}' runs without XAML Spy: build it with XAML Spy (the IncludeXamlSpy build task) and start it again.", app.Name));
            }
            return running;
        }
    }
}
