using System.Linq;
using System.Xml.Linq;

namespace FirstFloor.XamlSpy
{
    /// <summary>
    /// The app's package manifest (appxmanifest.xml), read by LoadManifest.
    /// </summary>
    public partial class AppxManifest
    {
        /// <param name="document">Null when the manifest could not be parsed.</param>
        public AppxManifest(XDocument document)
        {
            this.Document = document;
        }

        public XDocument Document { get; private set; }

        /// <summary>
        /// The package's display name (Package/Properties/DisplayName); null when the manifest
        /// has none.
        /// </summary>
        public string DisplayName
        {
            get
            {
                if (this.Document == null)
                    return null;
                var element = this.Document.Descendants().FirstOrDefault(e => e.Name.LocalName == "DisplayName");
                return element == null ? null : element.Value;
            }
        }
    }
}
