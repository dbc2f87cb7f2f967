using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace FirstFloor.XamlSpy.Platforms.Packaging {

    /// <summary>
    /// Represents the WMAppManifest.xml file of a phone app package: a Deployment root in one of the
    /// phone deployment namespaces, and its App element (usually declared with xmlns="").
    /// </summary>
    public class WMAppManifest : ManifestBase {
        public const string ManifestFileName = "WMAppManifest.xml";

        static readonly string[] DeploymentNamespaces = { Xmlns.WindowsPhoneDeployment, Xmlns.WindowsPhoneDeployment2012, Xmlns.WindowsPhoneDeployment2014 };

        XElement app;

        /// <summary>
        /// Throws if the root is no phone Deployment element or has no App element.
        /// </summary>
        WMAppManifest(Package package)
            : base(package, WMAppManifest.ManifestFileName) {
            var root = Document.Root;
            if (root.Name.LocalName == "Deployment" && DeploymentNamespaces.Contains(root.Name.NamespaceName))
                app = root.Element("App") ?? root.Element(root.Name.Namespace + "App");
            if (app == null)
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "'{0}' is not a phone app manifest.", FileName));
        }

        /// <summary>
        /// Gets the ProductID attribute, a GUID. Throws when it is missing or malformed.
        /// </summary>
        public Guid ProductId {
            get { return new Guid((string)app.Attribute("ProductID")); }
        }

        public string Genre {
            get { return (string)app.Attribute("Genre"); }
        }

        /// <summary>
        /// Gets the package entry of the app icon, or null when the manifest names none.
        /// </summary>
        public string IconPath {
            get {
                var iconPath = app.Element(app.Name.Namespace + "IconPath");
                return iconPath != null && iconPath.Value.Trim().Length > 0 ? iconPath.Value.Trim() : null;
            }
        }

        /// <summary>
        /// Reads a WMAppManifest.xml file from the specified package.
        /// </summary>
        public static WMAppManifest ReadFrom(Package package, bool raiseExceptionIfNotFound) {
            // Returns null instead of throwing only when the caller passes false.
            if (package.ContainsEntry(ManifestFileName))
                return new WMAppManifest(package);
            if (raiseExceptionIfNotFound)
                throw new FileNotFoundException(string.Format(CultureInfo.InvariantCulture, "'{0}' could not be located.", ManifestFileName));
            return null;
        }
    }
}
