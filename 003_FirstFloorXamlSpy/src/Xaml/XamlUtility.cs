/*
 * Parses the two prefixed forms of XAML namespace values and tells property elements from object
 * elements by a dot in the local name.
 */
using System;
using System.Linq;
using System.Xml.Linq;

namespace FirstFloor.XamlSpy.Xaml {

    public static class XamlUtility {

        public static bool TryParseClrNamespace(string namespaceName, out ClrNamespace clrns) {
            if (namespaceName == null)
                throw new ArgumentNullException("namespaceName");

            // clrns is a fresh instance even when false is returned.
            clrns = new ClrNamespace();
            if (namespaceName.StartsWith("clr-namespace:")) {
                // The offsets 14 and 10 are the lengths of "clr-namespace:" and ";assembly=", so
                // "clr-namespace:Foo.Bar;assembly=Baz" yields Namespace "Foo.Bar" and Assembly
                // "Baz". Without ";assembly=", the rest of the string is the namespace.
                int i = namespaceName.IndexOf(";assembly=");
                if (i != -1) {
                    clrns.Namespace = namespaceName.Substring(14, i - 14);
                    clrns.Assembly = namespaceName.Substring(i + 10);
                } else {
                    clrns.Namespace = namespaceName.Substring(14);
                }
                return true;
            }
            return false;
        }

        public static bool TryParseUsingNamespace(string namespaceName, out string ns) {
            if (namespaceName == null)
                throw new ArgumentNullException("namespaceName");

            if (namespaceName.StartsWith("using:")) {
                // The offset 6 is the length of "using:".
                ns = namespaceName.Substring(6);
                return true;
            }

            ns = null;
            return false;
        }

        public static bool IsPropertyElement(this XElement element) {
            if (element == null)
                throw new ArgumentNullException("element");

            return IsPropertyElementName(element.Name);
        }

        public static bool IsPropertyElementName(this XName name) {
            if (name == null)
                throw new ArgumentNullException("name");

            // A dot marks property-element syntax such as "Grid.RowDefinitions".
            return name.LocalName.Contains('.');
        }
    }
}
