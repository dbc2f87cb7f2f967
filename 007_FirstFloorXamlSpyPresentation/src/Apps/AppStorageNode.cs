using System.Collections.Generic;
using FirstFloor.XamlSpy.IO;
using FirstFloor.XamlSpy.Platforms;
using FirstFloor.XamlSpy.Presentation.Media;
using FirstFloor.XamlSpy.Presentation.FileSystem;

namespace FirstFloor.XamlSpy.Presentation.Apps {
    /// <summary>
    /// Represents a node for the virtual storage of an app.
    /// </summary>
    public class AppStorageNode : IconNode {
        private AppInfo app;

        /// <summary>
        /// Initializes a new instance of the AppStorageNode class.
        /// </summary>
        /// <param name="owner">The view-model that owns the node.</param>
        /// <param name="app">The app represented by this node.</param>
        public AppStorageNode(IHierarchicalViewModel owner, AppInfo app)
            : base(owner) {
            this.app = app;
            this.DisplayName = Resources.Res.AppStorage_Label;
            this.Icon = owner.GetIcon(IconNames.DevicePhone);
            this.IconExpanded = owner.GetIcon(IconNames.DevicePhoneSmall);
        }
        /// <summary>
        /// Retrieves the child nodes.
        /// </summary>
        protected override IEnumerable<Node> LoadNodes() {
            // add local file system
            string installedDir;
            // Each folder is added only when the app reports a local path for it, so missing
            // folders are skipped and the list can be empty.
            if (this.app.TryGetStorageLocalPath("Installed", out installedDir)) {
                yield return this.GetStorageSystemNode(Resources.Res.AppStorage_Installed, installedDir);
            }

            string localStateDir;
            if (this.app.TryGetStorageLocalPath("LocalState", out localStateDir)) {
                yield return this.GetStorageSystemNode(Resources.Res.AppStorage_LocalState, localStateDir);
            }

            string tempDir;
            if (this.app.TryGetStorageLocalPath("Temp", out tempDir)) {
                yield return this.GetStorageSystemNode(Resources.Res.AppStorage_Temp, tempDir);
            }
        }

        // gets a storage system node.
        private Node GetStorageSystemNode(string label, string fsPath) {
            // Storage folders use the ApplicationStorage file system type, unlike the installed
            // files under AppNode, which use Application.
            var fs = IOUtility.CreateFileSystem(fsPath, true, LogicalFileSystemType.IsolatedStorageFile);
            return new LocalFileSystemNode(this.Owner, fs, fsPath) {
                DisplayName = label
            };
        }
    }
}
