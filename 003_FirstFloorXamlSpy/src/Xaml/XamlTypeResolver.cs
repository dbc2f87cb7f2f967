/*
 * Maps XAML element names to Cecil type definitions and decides whether an element stands for a UI
 * element. The constructor walks the loader's assemblies once and fills two tables: one of types
 * by full name, and one from XML namespaces to CLR namespaces. ResolveType turns an XName into
 * candidate CLR namespaces and probes the type table. IsInstance walks the resolved type's base
 * chain and caches each answer per element name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Mono.Cecil;

namespace FirstFloor.XamlSpy.Xaml {
    // Cecil's, not the remote type of FirstFloor.XamlSpy (an alias here wins over the enclosing namespace)
    using TypeDefinition = Mono.Cecil.TypeDefinition;

    public class XamlTypeResolver {

        private AssemblyLoader index;

        /// <summary>
        /// Keyed by full name, it holds only top-level public types, and a later assembly replaces
        /// an earlier entry with the same full name.
        /// </summary>
        private Dictionary<string, TypeDefinition> allTypes = new Dictionary<string, TypeDefinition>();
        /// <summary>
        /// Holds the CLR namespaces for each XML namespace in insertion order, and that order
        /// decides which type wins when several namespaces hold the same local name.
        /// </summary>
        private Dictionary<string, List<string>> xmlns = new Dictionary<string, List<string>>();
        private Dictionary<XName, bool> isUIElement = new Dictionary<XName, bool>();

        internal XamlTypeResolver(AssemblyLoader index, bool skipNonInterestingAssemblies = true) {
            this.index = index;

            foreach (AssemblyDefinition assembly in index.GetAssemblies()) {
                // With the default flag, an assembly is kept only if it is, or references,
                // PresentationCore, System.Windows or System.Windows.Controls.
                if (skipNonInterestingAssemblies && !this.ContainsXamlInterestingTypes(assembly))
                    continue;

                foreach (TypeDefinition type in assembly.MainModule.Types.Where(t => t.IsPublic))
                    allTypes[type.FullName] = type;

                this.FillXmlnsLinks(assembly);
            }
        }

        private void FillXmlnsLinks(AssemblyDefinition assembly) {
            // Attributes are matched by simple type name, with the first constructor argument
            // taken as the XML namespace and the second as the CLR namespace.
            foreach (var a in assembly.CustomAttributes.Where(a => a.AttributeType.Name == "XmlnsDefinitionAttribute").Select(a => new { XmlNamespace = (string)a.ConstructorArguments[0].Value, ClrNamespace = (string)a.ConstructorArguments[1].Value }))
                this.FillXmlnsLinks(a.XmlNamespace, a.ClrNamespace);

            // For System.Windows, every namespace holding a public enum is linked under the key
            // "mscorlib", so element names in that XML namespace can resolve to those enums.
            if (assembly.Name.Name == "System.Windows") {
                string targetAssembly = "mscorlib";
                foreach (string targetNamespace in assembly.MainModule.Types.Where(t => t.IsPublic && t.IsEnum).Select(_ => _.Namespace).Distinct().ToArray())
                    this.FillXmlnsLinks(targetAssembly, targetNamespace);
            }
        }

        private void FillXmlnsLinks(string xmlNamespace, string clrNamespace) {
            List<string> clrNamespaces;
            if (!xmlns.TryGetValue(xmlNamespace, out clrNamespaces)) {
                clrNamespaces = new List<string>();
                xmlns[xmlNamespace] = clrNamespaces;
            }
            if (!clrNamespaces.Contains(clrNamespace))
                clrNamespaces.Add(clrNamespace);
        }

        private bool ContainsXamlInterestingTypes(AssemblyDefinition assembly) {
            if (this.ReferencesXaml(assembly.Name))
                return true;
            foreach (AssemblyNameReference aref in assembly.MainModule.AssemblyReferences)
                if (this.ReferencesXaml(aref))
                    return true;
            return false;
        }

        private bool ReferencesXaml(AssemblyNameReference name) {
            return name.Name == "PresentationCore" || name.Name == "System.Windows" || name.Name == "System.Windows.Controls";
        }

        internal TypeDefinition ResolveType(XName xName) {
            string ns = null;

            ClrNamespace clrNs;
            // A "using:" prefix takes precedence; otherwise a "clr-namespace:" value supplies the
            // namespace and its assembly part is ignored, so
            // "{clr-namespace:My.Controls;assembly=My}Foo" probes only "My.Controls.Foo".
            if (!XamlUtility.TryParseUsingNamespace(xName.NamespaceName, out ns) && XamlUtility.TryParseClrNamespace(xName.NamespaceName, out clrNs))
                ns = clrNs.Namespace;

            if (ns != null)
                return this.ResolveType(xName.LocalName, new string[] { ns });

            List<string> namespaces;
            // Any other namespace resolves only if an XmlnsDefinitionAttribute or the
            // System.Windows enum rule registered it; unknown ones yield null.
            if (this.xmlns.TryGetValue(xName.NamespaceName, out namespaces))
                return this.ResolveType(xName.LocalName, namespaces.ToArray());

            return null;
        }

        private TypeDefinition ResolveType(string localName, string[] namespaces) {
            foreach (string ns in namespaces) {
                TypeDefinition type;
                if (this.allTypes.TryGetValue(ns + "." + localName, out type))
                    return type;
            }

            return null; // not found
        }

        public bool IsUIElement(XElement element) {
            return this.IsInstance(element, this.isUIElement, new string[] { "System.Windows.UIElement", "System.Windows.Controls.Control" });
        }

        /// <summary>
        /// The third argument holds full type names, compared against the FullName of the element's
        /// type and of each base.
        /// </summary>
        private bool IsInstance(XElement element, Dictionary<XName, bool> matches, string[] baseTypeNamespaces) {
            if (element == null)
                return false;
            XName name = element.Name;
            if (name.IsPropertyElementName())
                return false;

            bool b;
            if (!matches.TryGetValue(name, out b)) {
                TypeDefinition type = this.ResolveType(name);
                // The type itself is checked first, then each base. The walk stops at a type with
                // no base, so the root type is never compared, and it also stops when Resolve
                // finds no base, leaving b false.
                while (type != null && type.BaseType != null) {
                    if (baseTypeNamespaces.Contains(type.FullName)) {
                        b = true;
                        break;
                    }
                    type = type.BaseType.Resolve();
                }
                // Both true and false are stored, so each element name is resolved and walked at
                // most once.
                matches[name] = b;
            }
            return b;
        }

        public static XamlTypeResolver Create(IEnumerable<string> assemblyPaths) {
            if (assemblyPaths == null)
                throw new ArgumentNullException("paths");

            return new XamlTypeResolver(AssemblyLoader.Create(assemblyPaths.Select(p => Expand(p)).ToArray()));
        }

        private static string Expand(string path) {
            // A project.json inside a directory named buildOptions is replaced by bin.dll in that
            // directory's parent when that file exists, so "a/buildOptions/project.json" becomes
            // "a/bin.dll"; any other path is returned unchanged.
            if (Path.GetFileName(path).Equals("project.json", StringComparison.OrdinalIgnoreCase)) {
                string dir = Path.GetDirectoryName(path);
                if (Path.GetFileName(dir).Equals("buildOptions", StringComparison.OrdinalIgnoreCase)) {
                    string binPath = Path.Combine(Path.GetDirectoryName(dir), "bin.dll");
                    if (File.Exists(binPath))
                        path = binPath;
                }
            }
            return path;
        }
    }
}
