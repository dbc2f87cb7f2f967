/*
 * Reads one out-of-browser Icon element. The Size attribute is parsed as a Size with invariant
 * culture, for example "32,32", and the element's text becomes Source.
 */
using System.Windows;
using System.Xml.Linq;

namespace FirstFloor.XamlSpy.Platforms.Packaging {

    public class Icon {
        Size size;
        string source;

        internal Icon(XElement element) {
            SizeConverter sizeConverter = new SizeConverter();
            SetSize((Size)sizeConverter.ConvertFromInvariantString((string)element.Attribute("Size")));
            SetSource(element.Value);
        }

        public Size Size {
            get { return size; }
        }

        void SetSize(Size value) {
            size = value;
        }

        public string Source {
            get { return source; }
        }

        void SetSource(string value) {
            source = value;
        }
    }
}
