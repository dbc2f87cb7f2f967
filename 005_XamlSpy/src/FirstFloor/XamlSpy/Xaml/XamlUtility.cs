/*
 * Static helpers for reading XAML text: extension methods on XElement and XName that recognize
 * property elements by a dot in the local name, and parsers for qualified names, clr-namespace and
 * using: namespace strings, and markup extensions. The Try parsers return false for a non-matching
 * form but throw ArgumentNullException on null input, except TryParseMarkupExtension, which treats
 * null as no match.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;
using System.Windows.Markup;
using FirstFloor.XamlSpy.Xaml.Schema;

namespace FirstFloor.XamlSpy.Xaml {
    public static class XamlUtility {
        /// <summary>
        /// Looks for the child named Owner.Property in the element's own namespace; for example,
        /// Button with Content finds Button.Content. Returns null when there is no such child.
        /// </summary>
        public static XElement GetPropertyElement(this XElement element, string propertyName) {
            if (element == null) throw new ArgumentNullException("element");
            if (propertyName == null) throw new ArgumentNullException("propertyName");

            var name = string.Format("{0}.{1}", element.Name.LocalName, propertyName);
            return element.Element(XName.Get(name, element.Name.NamespaceName));
        }

        /// <summary>
        /// A missing attribute gives default(T), the zero enum value. A present attribute is parsed
        /// case-sensitively, and the call throws if the text names no member.
        /// </summary>
        public static T GetEnumAttribute<T>(this XElement element, string name) {
            var v = (string)element.Attribute(name);
            if (v == null) {
                return default(T);
            }
            return (T)Enum.Parse(typeof(T), v);
        }

        public static QualifiedName ParseQualifiedName(string name) {
            if (name == null) {
                throw new ArgumentNullException("name");
            }
            var qName = new QualifiedName();
            var index = name.IndexOf(':');
            // Splits at the first colon only when text follows it. local:MyButton gives prefix
            // local and local name MyButton, while local: or MyButton keep the whole string as the
            // local name and leave the prefix unset.
            if (index != -1 && index < name.Length - 1) {
                qName.Prefix = name.Substring(0, index);
                qName.LocalName = name.Substring(index + 1);
            } else { 
                qName.LocalName = name;
            }
            return qName;
        }

        public static bool TryParseClrNamespace(string namespaceName, out ClrNamespace clrns) {
            if (namespaceName == null) { 
                throw new ArgumentNullException("namespaceName");
            }
            clrns = new ClrNamespace();
            if (namespaceName.StartsWith("clr-namespace:")) { 
                // For example, clr-namespace:My.Controls;assembly=Lib gives Namespace My.Controls
                // and Assembly Lib. Without ;assembly=, the rest of the string is the namespace
                // and Assembly stays unset; a string without the scheme returns false with an
                // empty clrns.
                var assemblyIndex = namespaceName.IndexOf(";assembly=");
                if (assemblyIndex != -1) {
                    clrns.Namespace = namespaceName.Substring("clr-namespace:".Length, assemblyIndex - "clr-namespace:".Length);
                    clrns.Assembly = namespaceName.Substring(assemblyIndex + ";assembly=".Length);
                } else { 
                    clrns.Namespace = namespaceName.Substring("clr-namespace:".Length);
                }
                return true;
            }
            return false;
        }

        public static bool TryParseUsingNamespace(string namespaceName, out string ns) {
            if (namespaceName == null) {
                throw new ArgumentNullException("namespaceName");
            }
            if (namespaceName.StartsWith("using:")) {
                ns = namespaceName.Substring("using:".Length);
                return true;
            }
            ns = null;
            return false;
        }

        /// <summary>
        /// Takes everything after the first dot, so Grid.Row gives Row. Without a dot it returns
        /// false and propertyName stays null.
        /// </summary>
        public static bool TryParsePropertyName(this XElement element, out string propertyName) {
            if (element == null) {
                throw new ArgumentNullException("element");
            }
            propertyName = null;
            var localName = element.Name.LocalName;
            var index = localName.IndexOf('.');
            if (index != -1) {
                propertyName = localName.Substring(index + 1);
                return true;
            }
            return false;
        }

        public static bool TryParseMarkupExtension(string value, out XamlMarkupExtension extension) {
            extension = new XamlMarkupExtension();
            // A match needs at least three characters, an opening brace, a closing brace at the
            // end, and a second character other than a closing brace. The {} escape prefix, as in
            // {}{Binding}, and the bare {} are therefore not parsed; on false, extension is
            // XamlMarkupExtension.Empty.
            if (value != null && value.Length > 2 && value[0] == '{' && value[1] != '}' && value[value.Length-1] == '}') {
                var lexer = new XamlLexer(value);
                extension = lexer.ParseMarkupExtension();
                return true;
            }
            extension = XamlMarkupExtension.Empty;
            return false;
        }

        public static bool IsPropertyElement(this XElement element) {
            if (element == null) {
                throw new ArgumentNullException("element");
            }
            return element.Name.IsPropertyElementName();
        }

        public static bool IsPropertyElementName(this XName name) {
            if (name == null) {
                throw new ArgumentNullException("name");
            }
            return name.LocalName.Contains('.');
        }
    }
}
