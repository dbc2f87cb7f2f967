/*
 * Holds well-known XML namespace URIs and maps CLR types to the XML namespace that XAML would use
 * for them. CreateXmlns caches its results in a static table keyed by namespace;assembly=name,
 * filling the table from the assembly's XmlnsDefinitionAttribute entries on first use.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Markup;

namespace FirstFloor.XamlSpy {
    public static class Xmlns {        
        public const string AppxManifest = "http://schemas.microsoft.com/appx/2010/manifest";
        public const string AppxManifest2013 = "http://schemas.microsoft.com/appx/2013/manifest";
        public const string AppxManifestWin10 = "http://schemas.microsoft.com/appx/manifest/foundation/windows10";
        public const string Client = "http://schemas.microsoft.com/client/2007";
        public const string ClientDeployment = "http://schemas.microsoft.com/client/2007/deployment";
        public const string ResourceDictionaryKey = "http://schemas.microsoft.com/xps/2005/06/resourcedictionary-key";
        public const string WindowsPhoneDeployment = "http://schemas.microsoft.com/windowsphone/2009/deployment";
        public const string WindowsPhoneDeployment2012 = "http://schemas.microsoft.com/windowsphone/2012/deployment";
        public const string WindowsPhoneDeployment2014 = "http://schemas.microsoft.com/windowsphone/2014/deployment";
        public const string Xaml = "http://schemas.microsoft.com/winfx/2006/xaml";
        public const string XamlPresentation = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
        public const string Xml = "http://www.w3.org/XML/1998/namespace";

        public const string PrefixXaml = "x";

        /// <summary>
        /// Keys are namespace;assembly=name strings; each value is either a mapped XML namespace or
        /// the key itself.
        /// </summary>
        private static Dictionary<string, string> s_XmlnsTable = new Dictionary<string, string>();

        public static string CreateXmlns(System.Type type) {
            if (type == null) {
                throw new System.ArgumentNullException("type");
            }
            string key, value;
            var asm = type.Assembly;
            string asmName, ns;
            ns = type.Namespace;
            
            asmName = new AssemblyName(asm.FullName).Name;
            key = CreateName(ns, asmName);
            // On a miss, the key is first cached as its own value, and then every XmlnsDefinition
            // of the assembly is recorded, so that mapped namespaces of the same assembly hit the
            // cache later. For example, a type in My.Controls of assembly Lib carrying
            // [XmlnsDefinition("urn:lib", "My.Controls")] yields urn:lib; without such an
            // attribute the result is My.Controls;assembly=Lib. When several definitions map the
            // same namespace, the last one read wins.
            if (!s_XmlnsTable.TryGetValue(key, out value)) {
                value = key;
                s_XmlnsTable[key] = value;
                foreach (XmlnsDefinitionAttribute xmlnsDef in System.Attribute.GetCustomAttributes(asm, typeof(XmlnsDefinitionAttribute)).OfType<XmlnsDefinitionAttribute>()) {
                    var clrns = xmlnsDef.ClrNamespace;
                    var clrasm = xmlnsDef.AssemblyName ?? asmName;
                    var key2 = CreateName(clrns, asmName);
                    s_XmlnsTable[key2] = xmlnsDef.XmlNamespace;
                    if (key == key2) {
                        value = xmlnsDef.XmlNamespace;
                    }
                }
            }
            return value;
        }

        /// <summary>
        /// A null namespace, as for a global type, formats as empty, giving ;assembly=Lib.
        /// </summary>
        private static string CreateName(string ns, string asm) {
            return string.Format(CultureInfo.InvariantCulture, "{0};assembly={1}", ns, asm);
        }
    }
}
