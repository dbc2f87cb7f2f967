/*
 * Wraps a parsed XAML ResourceDictionary element and exposes its namespace declarations, its
 * nested merged and theme dictionaries, and its resource entries. Create loads a file with line
 * info and builds the root instance. Each nested dictionary becomes either an inline
 * XamlResourceDictionary that shares this file's source and type resolver, or, when it has a
 * Source attribute, a plain reference. The MergedDictionaries, ThemeDictionaries and Resources
 * properties build their arrays on first access and cache them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using FirstFloor.XamlSpy.IO;
using FirstFloor.XamlSpy.Xaml;

namespace FirstFloor.XamlSpy.Xaml {
	/// <summary>
	/// Represents a XAML resource file.
	/// </summary>
	public class XamlResourceDictionary : XamlResourceDictionaryReference {
		public static readonly XName ResourceDictionaryName = XName.Get("ResourceDictionary", XmlNamespaces.Presentation2006);

		public static readonly XName KeyName = XName.Get("Key", XmlNamespaces.XamlSchema);

		public static readonly XName NameName = XName.Get("Name", XmlNamespaces.XamlSchema);

		private static readonly XName MergedDictionariesName = XName.Get("ResourceDictionary.MergedDictionaries", XmlNamespaces.Presentation2006);
		private static readonly XName ThemeDictionariesName = XName.Get("ResourceDictionary.ThemeDictionaries", XmlNamespaces.Presentation2006);

		private readonly XamlTypeResolver typeResolver;
		private readonly XElement element;
		private XamlResourceDictionaryReference[] mergedDictionaries;
		private XamlResourceDictionaryReference[] themeDictionaries;
		private XamlResource[] resources;

		internal XamlResourceDictionary(XamlResourceDictionarySource source, XamlResourceDictionaryType type, XamlResourceDictionary parent, string key, XElement element, XamlTypeResolver typeResolver)
			: base(source, type, parent, key) {
			this.element = element;
			this.typeResolver = typeResolver;
		}

		internal XamlTypeResolver GetTypeResolver() {
			return this.typeResolver;
		}

		/// <summary>
		/// Gets all dictionary namespace attributes.
		/// </summary>
		public IEnumerable<XAttribute> NamespaceAttributes {
			// Walks up to the outermost element, the document root, so a nested inline dictionary
			// reports the xmlns declarations of the whole file rather than those on its own
			// element.
			get { return this.element.AncestorsAndSelf().Last().Attributes().Where(attribute => attribute.IsNamespaceDeclaration); }
		}

		/// <summary>
		/// Gets all merged dictionary resource references.
		/// </summary>
		public IEnumerable<XamlResourceDictionaryReference> MergedDictionaries {
			get {
				// Built once and cached, so later reads return the same array without reading the
				// XML again.
				if (this.mergedDictionaries == null) {
					this.mergedDictionaries = this.GetDictionaryReferences(this.element.Element(MergedDictionariesName)).ToArray();
				}
				return this.mergedDictionaries;
			}
		}

		/// <summary>
		/// Gets all theme dictionary resource references.
		/// </summary>
		public IEnumerable<XamlResourceDictionaryReference> ThemeDictionaries {
			get {
				if (this.themeDictionaries == null) {
					this.themeDictionaries = this.GetDictionaryReferences(this.element.Element(ThemeDictionariesName)).ToArray();
				}
				return this.themeDictionaries;
			}
		}

		/// <summary>
		/// Each ResourceDictionary child of the property element becomes one reference. A child
		/// with an x:Key is classed as Theme; any other child takes this dictionary's Type. A null
		/// element, as when the property element is absent, yields an empty sequence.
		/// </summary>
		private IEnumerable<XamlResourceDictionaryReference> GetDictionaryReferences(XElement e) {
			if (e != null) {
				return e
					.Elements(ResourceDictionaryName)
					.Select(n => new { Element = n, Source = (string)n.Attribute("Source") })
					.Select(n => new { Element = n.Element, Source = n.Source, Key = (string)n.Element.Attribute(KeyName) })
					.Select(n => new { Element = n.Element, Source = n.Source, Key = n.Key, Type = n.Key != null ? XamlResourceDictionaryType.Theme : this.Type })
					.Select(n => this.GetDictionaryReference(n.Element, n.Source, n.Key, n.Type));
			}

			return Enumerable.Empty<XamlResourceDictionaryReference>();
		}

		private XamlResourceDictionaryReference GetDictionaryReference(XElement dictionaryElement, string source, string key, XamlResourceDictionaryType type) {
			// With no Source attribute the dictionary is defined inline, so it is wrapped as a
			// full dictionary over the same file. Otherwise only a reference is returned, paired
			// with this dictionary's assembly and local path.
			if (source == null) {
				return new XamlResourceDictionary(
					this.Source,
					type,
					parent: this,
					key: key,
					element: dictionaryElement,
					typeResolver: this.typeResolver);
			}

			return new XamlResourceDictionaryReference(
				new XamlResourceDictionarySource(source, this.Source.Assembly, this.Source.LocalFilePath),
				type: type,
				parent: this,
				key: key);
		}

		/// <summary>
		/// Gets all the resources defined in the resource dictionary.
		/// </summary>
		public IEnumerable<XamlResource> Resources {
			get {
				if (this.resources == null) {
					this.resources = this.GetResources().ToArray();
				}
				return this.resources;
			}
		}

		private IEnumerable<XamlResource> GetResources() {
			// Every direct child except the merged and theme property elements counts as a
			// resource, in document order.
			foreach (var child in this.element.Elements().Where(node => node.Name != MergedDictionariesName && node.Name != ThemeDictionariesName)) {
				SourceInfo lineInfo = null;
				var info = (IXmlLineInfo)child;
				// Line info exists only when the document was loaded with SetLineInfo, as Create
				// does; otherwise lineInfo stays null.
				if (info.HasLineInfo()) {
					lineInfo = new SourceInfo(this.Source.LocalFilePath.Path, info.LineNumber);
				}

				// Only the local name is compared, so a Style element in any namespace becomes a
				// XamlStyleResource.
				if (child.Name.LocalName == "Style") {
					yield return new XamlStyleResource(this, child, lineInfo);
				}
				else {
					yield return new XamlResource(this, child, lineInfo);
				}
			}
		}

		/// <summary>
		/// Loads a resource dictionary from file.
		/// </summary>
		public static XamlResourceDictionary Create(LocalPath filePath, XamlResourceDictionaryType type, XamlTypeResolver typeResolver) {
			var e = XDocument.Load(filePath.Path, LoadOptions.SetLineInfo);

			// The root has no parent, key or assembly, and the file path serves as both the source
			// string and the local path.
			return new XamlResourceDictionary(new XamlResourceDictionarySource(filePath.Path, null, filePath), type, null, null, e.Root, typeResolver);
		}
	}
}
