using System.Diagnostics;

namespace FirstFloor.XamlSpy.Platforms {
    /// <summary>
    /// An app that runs: one an app manager started, or a process it found.
    /// </summary>
    public class ActivatedAppInfo : AppInfo {
        public ActivatedAppInfo(AppInfo app, bool isAttached) {
            this.AppId = app.AppId;
            this.AppType = app.AppType;
            this.Architecture = app.Architecture;
            this.Description = app.Description;
            this.FamilyId = app.FamilyId;
            this.Icon = app.Icon;
            this.Name = app.Name;
            this.Platform = app.Platform;
            this.PlatformVersion = app.PlatformVersion;
            this.Source = app.Source;
            this.IsAttached = isAttached;
        }

        /// <summary>
        /// Whether the spy runs in the app.
        /// </summary>
        public bool IsAttached { get; private set; }

        /// <summary>
        /// The app's process, where it is known.
        /// </summary>
        public Process Process { get; set; }
    }
}
