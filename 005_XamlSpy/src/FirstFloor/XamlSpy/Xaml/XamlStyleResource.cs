/*
 * Reads one style element of a resource dictionary. The constructor works out the target type and
 * the BasedOn reference once, and later queries read those cached fields. TargetType is unwrapped
 * from {x:Type ...}, split at its prefix, mapped to an XML namespace in scope for the element, and
 * resolved through the owner's type resolver; if resolution fails, the attribute text is kept.
 * Implicit and default styles are recognized from the key and the dictionary type.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace FirstFloor.XamlSpy.Xaml {
    public class XamlStyleResource : XamlResource {
        private XElement m_WinXamlElement;
        private XamlMarkupExtension m_BasedOn;
        private TypeName m_TargetType;

        internal XamlStyleResource(XamlResourceDictionary owner, XElement element, SourceInfo source)
            : base(owner, element, source) {
            m_WinXamlElement = element;

            var targetTypeAttribute = (string)element.Attribute("TargetType");
            var targetTypeDefinition = default(Mono.Cecil.TypeDefinition);
            if (targetTypeAttribute != null) {
                XamlMarkupExtension targetMarkupExtension;
                // An attribute value of {x:Type local:Foo} is reduced to its argument, local:Foo;
                // a plain Foo passes through unchanged.
                if (XamlUtility.TryParseMarkupExtension(targetTypeAttribute, out targetMarkupExtension) && targetMarkupExtension.ExtensionType == "x:Type") {
                    targetTypeAttribute = targetMarkupExtension.FirstArgument;
                }
                var xmlnsDefinition = element.GetDefaultNamespace();
                var qName = XamlUtility.ParseQualifiedName(targetTypeAttribute);
                // With a prefix, the XML namespace comes from the element's in-scope declarations,
                // and the prefix is dropped from the fallback name. An undeclared prefix yields
                // null and skips resolution.
                if (qName.Prefix != null) {
                    xmlnsDefinition = element.GetNamespaceOfPrefix(qName.Prefix);
                    targetTypeAttribute = qName.LocalName;
                }
                if (xmlnsDefinition != null) {
                    var xName = XName.Get(qName.LocalName, xmlnsDefinition.NamespaceName);
                    targetTypeDefinition = owner.TypeResolver.ResolveType(xName);
                }
            }
            // Priority order: the resolved definition, then the attribute text, then Undefined
            // when there is no TargetType.
            if (targetTypeDefinition != null) {
                this.PrivateSetTargetTypeName(new TypeName(targetTypeDefinition.Namespace, targetTypeDefinition.Name, targetTypeDefinition.FullName));
            } else if (targetTypeAttribute != null) {
                this.PrivateSetTargetTypeName(new TypeName(targetTypeAttribute));
            }
            else {
                this.PrivateSetTargetTypeName(TypeName.Undefined);
            }

            XamlMarkupExtension basedOn;
            if (XamlUtility.TryParseMarkupExtension((string)element.Attribute("BasedOn"), out basedOn)) {
                this.PrivateSetBasedOn(basedOn);
            }
        }

        public XamlMarkupExtension BasedOnResourceExtension {
            get { return m_BasedOn; }
        }

        private void PrivateSetBasedOn(XamlMarkupExtension value) {
            m_BasedOn = value;
        }

        public TypeName TargetTypeName {
            get { return m_TargetType; }
        }

        private void PrivateSetTargetTypeName(TypeName value) {
            m_TargetType = value;
        }

        /// <summary>
        /// True for a style with no key, or with a key of the form {x:Type ...}.
        /// </summary>
        public bool IsImplicitStyle {
            get {
                XamlMarkupExtension m;
                return Key == null || (XamlUtility.TryParseMarkupExtension(Key, out m) && m.ExtensionType == "x:Type");
            }
        }

        public bool IsDefaultStyle {
            get { return this.IsImplicitStyle && Owner.Type == XamlResourceDictionaryType.Generic; }
        }

        /// <summary>
        /// Returns only Setter children in the Xmlns.Xaml namespace, re-queried on each
        /// enumeration.
        /// </summary>
        public IEnumerable<XElement> Setters {
            get { return m_WinXamlElement.Elements(XName.Get("Setter", XamlSpy.Xmlns.Xaml)); }
        }
    }
}
