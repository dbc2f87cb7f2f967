/*
 * Wraps an ExtensionPart manifest element and keeps only its Source attribute, which is null when
 * the attribute is absent.
 */
using System.Xml.Linq;

namespace FirstFloor.XamlSpy.Platforms.Packaging {

    public class ExtensionPart {
        string source;

        internal ExtensionPart(XElement element) {
            SetSource((string)element.Attribute("Source"));
        }

        public string Source {
            get { return source; }
        }

        void SetSource(string value) {
            source = value;
        }
    }
}
