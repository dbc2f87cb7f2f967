/*
 * Maps XAML element names to Mono.Cecil type definitions drawn from a set of loaded assemblies.
 * The constructor fills two tables: public types by full name, and XML namespaces to lists of CLR
 * namespaces taken from XmlnsDefinitionAttribute. ResolveType turns an XName into candidate full
 * names and looks them up. IsUIElement walks the base types of the resolved definition and caches
 * the answer for each element name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Mono.Cecil;
using System.Resources;
using System.Globalization;
using FirstFloor.XamlSpy.Reflection;
using FirstFloor.XamlSpy.IO;

namespace FirstFloor.XamlSpy.Xaml {
    public class XamlTypeResolver {
        private Dictionaries m_Dictionaries;
        /// <summary>
        /// Maps full names to definitions. It holds only the public top-level types of each main
        /// module, and a later assembly overwrites an earlier type with the same full name.
        /// </summary>
        private Dictionary<string, TypeDefinition> m_TypeTable = new Dictionary<string, TypeDefinition>();
        /// <summary>
        /// Maps an XML namespace to its CLR namespaces in the order they were first registered,
        /// without duplicates; lookups try them in that order.
        /// </summary>
        private Dictionary<string, List<string>> m_NamespaceTable = new Dictionary<string, List<string>>();
        private Dictionary<XName, bool> m_IsUIElement = new Dictionary<XName, bool>();
        private Dictionary<XName, bool> m_IsXamlResourceDictionary = new Dictionary<XName, bool>();

        internal XamlTypeResolver(Dictionaries dictionaries, bool includeFirstFloorControls = true) {
            m_Dictionaries = dictionaries;
            foreach (var info in dictionaries.Assemblies) {
                // With includeFirstFloorControls false, every assembly is loaded. Otherwise only
                // assemblies named WpfControls, System.Runtime or mscorlib are loaded, plus any
                // assembly that references one of those names.
                if ((!includeFirstFloorControls) || this.ShouldInclude(info.Name) || info.AssemblyReferenceNames.Any(this.ShouldInclude)) {
                    foreach (var t in info.Definition.MainModule.Types.Where(t => t.IsPublic)) {
                        m_TypeTable[t.FullName] = t;
                    }
                    this.Populate(info.Definition);
                }
            }
        }

        private void Populate(AssemblyDefinition assembly) {
            // Attributes are matched by simple type name; constructor arguments 0 and 1 are taken
            // as the XML namespace and the CLR namespace.
            foreach (var assemblyAttrib in assembly.CustomAttributes.Where(a => a.AttributeType.Name == "XmlnsDefinitionAttribute").Select(x => new {
                xmlns = (string)x.ConstructorArguments[0].Value,
                clrns = (string)x.ConstructorArguments[1].Value
            })) {
                AddNamespace(assemblyAttrib.xmlns, assemblyAttrib.clrns);
            }
            // For System.Runtime, the namespaces holding Object, String and Type are registered
            // under the XAML language namespace, so that x-prefixed names such as x:String can
            // resolve.
            if (assembly.Name.Name == "System.Runtime") {
                foreach (var fi in assembly.MainModule.Types.Where(t => t.Name == "Object" || t.Name == "String" || t.Name == "Type").Select(t => t.Namespace).Distinct().ToArray()) {
                    AddNamespace(Xmlns.Xaml, fi);
                }
            }
        }

        private void AddNamespace(string xmlns, string clrns) {
            List<string> clrnsList;
            if (m_NamespaceTable.TryGetValue(xmlns, out clrnsList) == false) {
                clrnsList = new List<string>();
                m_NamespaceTable[xmlns] = clrnsList;
            }
            if (!clrnsList.Contains(clrns)) {
                clrnsList.Add(clrns);
            }
        }

        private bool ShouldInclude(string values) {
            return values == "WpfControls" || values == "System.Runtime" || values == "mscorlib";
        }

        /// <summary>
        /// The using: and clr-namespace: forms each give a single namespace directly. The assembly
        /// part of clr-namespace is ignored, so the search spans every loaded assembly; for
        /// example, {clr-namespace:My.Controls;assembly=Lib}Panel looks up My.Controls.Panel. Any
        /// other namespace goes through the namespace table, and an unknown one returns null.
        /// </summary>
        internal TypeDefinition ResolveType(XName name) {
            string ns = null;
            ClrNamespace clrns;
            if (XamlUtility.TryParseUsingNamespace(name.NamespaceName, out ns) == false) {
                if (XamlUtility.TryParseClrNamespace(name.NamespaceName, out clrns)) {
                    ns = clrns.Namespace;
                }
            }
            if (ns != null) {
                return ResolveType(name.LocalName, ns);
            }
            List<string> namespaceList;
            if (m_NamespaceTable.TryGetValue(name.NamespaceName, out namespaceList)) {
                return ResolveType(name.LocalName, namespaceList.ToArray());
            }
            return null;
        }

        /// <summary>
        /// The first namespace whose namespace.typeName exists in the type table wins; no match, or
        /// an empty list, gives null.
        /// </summary>
        private TypeDefinition ResolveType(string typeName, params string[] ns) {
            foreach (var xx in ns) {
                var fullName = string.Format(CultureInfo.InvariantCulture, "{0}.{1}", xx, typeName);
                TypeDefinition t;
                if (m_TypeTable.TryGetValue(fullName, out t)) {
                    return t;
                }
            }
            return null;
        }

        internal Dictionaries Dictionaries {
            get { return m_Dictionaries; }
        }

        public bool IsUIElement(XElement element) {
            return this.IsType(element, m_IsUIElement,
                new[] {
                    "System.Windows.UIElement",
                    "System.Windows.Controls.Control",
                });
        }

        /// <summary>
        /// Answers whether the element's type, or one of its base classes, has one of typeNames as
        /// its full name, caching both true and false answers per XName. A null element or a
        /// property element such as Grid.Row returns false without using the cache.
        /// </summary>
        private bool IsType(XElement e, Dictionary<XName, bool> cache, params string[] typeNames) {
            if (e == null) {
                return false;
            }
            var name = e.Name;
            if (name.IsPropertyElementName()) {
                return false;
            }
            bool v;
            if (cache.TryGetValue(name, out v) == false) {
                var definition = this.ResolveType(name);
                // The walk stops at a type that has no base, so that root type itself is never
                // compared; a name that cannot be resolved leaves v false.
                while (definition != null && definition.BaseType != null) {
                    if (typeNames.Contains(definition.FullName)) {
                        v = true;
                        break;
                    }
                    definition = definition.BaseType.Resolve();
                }
                cache[name] = v;
            }
            return v;
        }

        /// <summary>
        /// Builds a filtered resolver from file paths, passing each path through GetLocalPath
        /// first.
        /// </summary>
        public static XamlTypeResolver Create(IEnumerable<string> assemblyPaths) {
            return new XamlTypeResolver(Dictionaries.Create(assemblyPaths.Select(GetLocalPath).ToArray(), null, false), true);
        }

        /// <summary>
        /// File and folder names are compared case-insensitively. For example,
        /// App/Themes/ResourceDictionary.xaml becomes App/generic.xaml in the folder above Themes,
        /// but only if that file exists; all other paths pass unchanged.
        /// </summary>
        private static LocalPath GetLocalPath(string path) {
            if (Path.GetFileName(path).Equals("ResourceDictionary.xaml", StringComparison.OrdinalIgnoreCase)) {
                var dir = Path.GetDirectoryName(path);
                if (Path.GetFileName(dir).Equals("Themes", StringComparison.OrdinalIgnoreCase)) {
                    var generic = Path.Combine(Path.GetDirectoryName(dir), "generic.xaml");
                    if (File.Exists(generic)) {
                        path = generic;
                    }
                }
            }
            return new LocalPath(path, false);
        }
    }
}
