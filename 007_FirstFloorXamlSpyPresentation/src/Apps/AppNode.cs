using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Media;
using FirstFloor.XamlSpy.ComponentModel;
using FirstFloor.XamlSpy.IO;
using FirstFloor.XamlSpy.Platforms;
using FirstFloor.XamlSpy.Presentation.FileSystem;
using FirstFloor.XamlSpy.Presentation.Media;

namespace FirstFloor.XamlSpy.Presentation.Apps {
	/// <summary>
	/// Represents a node for an app.
	/// </summary>
	public class AppNode : IconNode {
		private static readonly PropertyDefinition propAppDescription = PropertyDefinition.Create(Resources.Res.AppNode_Description_Name, null, PropertyDefinition.CatBehavior, null, Resources.Res.AppNode_Description_Description, null);
		private static readonly PropertyDefinition propAppType = PropertyDefinition.Create(Resources.Res.AppNode_Type_Name, null, PropertyDefinition.CatBehavior, null, Resources.Res.AppNode_Type_Description, null);
		private static readonly PropertyDefinition propPlatform = PropertyDefinition.Create(Resources.Res.AppNode_Platform_Name, null, PropertyDefinition.CatBehavior, null, Resources.Res.AppNode_Platform_Description, null);
		private static readonly PropertyDefinition propPlatformVersion = PropertyDefinition.Create(Resources.Res.AppNode_PlatformVersion_Name, null, PropertyDefinition.CatBehavior, null, Resources.Res.AppNode_PlatformVersion_Description, null);
		private static readonly PropertyDefinition propArchitecture = PropertyDefinition.Create(Resources.Res.AppNode_Architecture_Name, null, PropertyDefinition.CatBehavior, null, Resources.Res.AppNode_Architecture_Description, null);
		private static readonly PropertyDefinition propPath = PropertyDefinition.Create(Resources.Res.AppNode_Path_Name, null, PropertyDefinition.CatBehavior, null, Resources.Res.AppNode_Path_Description, null);
		private AppManager appManager;
		private AppInfo app;
		private Color iconBackground;
		/// <summary>
		/// Gets the parent app manager.
		/// </summary>
		public AppManager AppManager {
			get { return this.appManager; }
			private set { this.appManager = value; }
		}

		/// <summary>
		/// Gets the app represented by this node.
		/// </summary>
		public AppInfo App {
			get { return this.app; }
			private set { this.app = value; }
		}

		/// <summary>
		/// Gets the icon background.
		/// </summary>
		public Color IconBackground {
			get { return this.iconBackground; }
			private set { this.iconBackground = value; }
		}

		/// <summary>
		/// Gets a value indicating whether the represented app can be attached.
		/// </summary>
		public bool CanAttach {
			get {
				// Only activated Windows Store apps that are not yet attached qualify; every other
				// platform returns false.
				return this.App.Platform == Platform.WindowsStore && this.App is ActivatedAppInfo && !((ActivatedAppInfo)this.App).IsAttached;
			}
		}

		/// <summary>
		/// Initializes a new instance of the AppNode class.
		/// </summary>
		/// <param name="owner">The view-model that owns the node.</param>
		/// <param name="appManager">The app manager that controls the specified app.</param>
		/// <param name="app">The app represented by this node.</param>
		public AppNode(IHierarchicalViewModel owner, AppManager appManager, AppInfo app)
			: base(owner) {
			this.AppManager = appManager;
			this.App = app;
			this.DisplayName = app.Name;
			this.Icon = BitmapUtility.CreateImage(app.Icon);
			// Apps without an icon get a transparent background, so a missing icon draws no
			// colored tile.
			this.IconBackground = (app.Icon == null) ? Colors.Transparent : app.Icon.IconBackground;
			// In server or command-line mode the node offers only properties, so it cannot be
			// expanded into file system children.
			if (AppGlobals.IsServerOrCommandLine) {
				this.Capabilities = NodeCapabilities.Properties;
			}
			// The platform icon is a fallback for when the app supplies no image or the bitmap
			// cannot be created.
			if (this.Icon == null) {
				this.Icon = owner.GetIcon(IconNames.GetIconNameForPlatform(app.Platform));
			}
		}
		/// <summary>
		/// Retrieves the node properties.
		/// </summary>
		protected override PropertyCollection LoadProperties() {
			var result = new PropertyCollection();
			result.AddProperty(PropertyCollection.NameProperty, this.DisplayName);
			result.AddProperty(propAppDescription, this.App.Description);
			result.AddProperty(propAppType, DisplayNames.GetSubAppTypeDisplayName(this.App.AppType));
			result.AddProperty(propPlatform, DisplayNames.GetDisplayName(this.App.Platform));
			result.AddProperty(propPlatformVersion, DisplayNames.GetPlatformVersionDisplayName(this.App.Platform, this.App.PlatformVersion));
			result.AddProperty(propArchitecture, this.App.Architecture);
			// The local path is left out in server or command-line mode, matching LoadNodes, which
			// shows no local file system there.
			if (!AppGlobals.IsServerOrCommandLine) {
				result.AddProperty(propPath, this.App.Source.LocalPath);
			}
			return result;
		}
		/// <summary>
		/// Retrieves the child nodes.
		/// </summary>
		protected override IEnumerable<Node> LoadNodes() {
			// add local file system
			if (!AppGlobals.IsServerOrCommandLine) {
				string fsPath = this.App.Source.LocalPath;
				// The file system is rooted at the app's source path and typed as the
				// application's installed files.
				var fs = IOUtility.CreateFileSystem(fsPath, true, LogicalFileSystemType.ApplicationPackage);
				Node fsNode = new LocalFileSystemNode(this.Owner, fs, fsPath) {
					DisplayName = Resources.Res.FileSystem_Label,
					Icon = this.Owner.GetIcon(IconNames.FolderDocument),
					IconExpanded = this.Owner.GetIcon(IconNames.FolderDocument)
				};
				yield return fsNode;
			}
			// add app storage
			if (this.App.Platform == Platform.WindowsPhone) {
				yield return new AppStorageNode(this.Owner, this.App);
			}
		}

	}
}
