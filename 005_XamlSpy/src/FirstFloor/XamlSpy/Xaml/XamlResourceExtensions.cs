using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Markup;
using System.Xml.Linq;
using FirstFloor.XamlSpy.Data;
using FirstFloor.XamlSpy.Text;

namespace FirstFloor.XamlSpy.Xaml {
    public static class XamlResourceExtensions {
        /// <summary>
        /// Lazy iterator. The theme dictionaries are read once, when enumeration starts, and reused
        /// for every BasedOn search.
        /// </summary>
        private static IEnumerable<XamlResource> GetResourceWithAllDependencies(this XamlResource resource, XamlResourceService service) {
            var themeDictionaries = service.GetThemeDictionaries().ToArray();

            var toObserve = new Stack<XamlResource>();
            var visited = new HashSet<XamlResource>();

            // initial item is the resource itself
            XamlResource current = resource;
            toObserve.Push(resource);

            // yield initial value
            yield return current;

            // check if the resource belongs to a theme
            if (resource.Key != null && resource.Owner.IsThemeResourceDictionary) {
                // search all theme dictionaries
                foreach (var item in themeDictionaries) {
                    // Only the first theme dictionary in service order that holds the same key is
                    // added, not every theme variant of the resource.
                    var found = item.Resources.FirstOrDefault(q => q.Key == resource.Key);
                    if (found != null) {
                        // set current resource to found theme resource
                        toObserve.Push(found);
                        current = found;

                        // yield initial theme resource
                        yield return current;

                        // try to find explicit theme first
                        break;
                    }
                }
            }

            // check if resource has extensions in it
            while (toObserve.Count > 0) {
                // The stack makes the walk depth-first. A resource that two others depend on is
                // pushed once per reference, but each resource is expanded only once, so a
                // reference cycle ends.
                var r = toObserve.Pop();
                if (!visited.Add(r)) {
                    continue;
                }
                foreach (var extension in r.DependentResourceExtensions) {
                    // try to find resource assigned to the extension
                    var dependentResource = service.ResolveResource(extension.FirstArgument);
                    if (dependentResource != null) {
                        toObserve.Push(dependentResource);
                        current = dependentResource;
                        yield return current;
                        // Every extension that resolves is followed; the BasedOn theme search is
                        // skipped for this extension.
                        continue;
                    }

                    // base style? derived style? follow only if resource is theme asset
                    if (extension.ExtensionType == "BasedOn") {
                        // search all theme dictionaries
                        foreach (var item in themeDictionaries) {
                            var found = item.Resources.FirstOrDefault(q => q.Key == extension.FirstArgument);
                            if (found != null) {
                                // set current resource to found theme resource
                                toObserve.Push(found);
                                current = found;

                                // yield initial theme resource
                                yield return current;

                                // try to find explicit theme first
                                break;
                            }
                        }
                    }
                }
            }
        }

        public static XDocument CreateResourceDictionary(this XamlResource resource, XamlResourceService service, bool includeDependencies) {
            // get resources as well as all dependencies
            var resources = includeDependencies ? resource.GetResourceWithAllDependencies(service).Distinct().Reverse().ToArray() : new[] { resource };

            // resulting document
            var document = new XDocument(new XElement(XName.Get("ResourceDictionary", "http://schemas.microsoft.com/winfx/2006/xaml/presentation")));

            // find namespaces
            var attributes = (from r in resources
                              from attribute in r.NamespaceDeclarations
                              select attribute).Distinct(new AttributeComparer());
            // Namespace declarations from all exported resources go on the root, so every copied
            // node can resolve its prefixes.
            document.Root.Add(attributes.ToArray());

            // check if there are any theme resources
            if (resources.Any(a => a.Owner.IsThemeResourceDictionary)) {
                // make new dictionary
                var dictionaryDictionary = new XElement(XName.Get("ResourceDictionary", "http://schemas.microsoft.com/winfx/2006/xaml/presentation"));
                // Theme resources are grouped into this nested dictionary, keyed by
                // ThemeDictionaryKey. Every theme gets an element, even one with no exported
                // resources.
                document.Root.Add(dictionaryDictionary);

                // now add all themes
                foreach (var theme in service.GetThemeDictionaries().OrderBy(a => a.Key)) {
                    // add comment
                    dictionaryDictionary.Add(new XComment(TextFormatter.Format("Theme: {0}", theme.Key)));

                    // add new resource dictionary
                    var newThemeDictionary = new XElement(XName.Get("ResourceDictionary", "http://schemas.microsoft.com/winfx/2006/xaml/presentation"), new XAttribute("ThemeDictionaryKey", theme.Key));

                    // add to root list of resource dictionaries
                    dictionaryDictionary.Add(newThemeDictionary);

                    // add all its resources
                    foreach (var themeResource in resources.Where(a => a.Owner == theme)) {
                        // Owner is compared by reference with the dictionaries that the service
                        // returns now.
                        newThemeDictionary.Add(themeResource.GetXamlNode());
                    }
                }
            }

            // Non-theme resources follow the theme block, still in dependency order.
            foreach (var child in resources.Where(a => !a.Owner.IsThemeResourceDictionary)) {
                // implicit style comment
                var style = child as XamlStyleResource;
                if (style != null) {
                    string text;
                    // The order of checks decides the comment: a style marked both default and
                    // implicit is labelled default.
                    if (style.IsDefaultStyle) {
                        text = TextFormatter.Format("Default style for {0}", style.TargetTypeName.Name);
                    }
                    else if (style.IsImplicitStyle) {
                        text = TextFormatter.Format("Implicit style for {0}", style.TargetTypeName.Name);
                    }
                    else {
                        text = TextFormatter.Format("Explicit style: {0}", style.Key);
                    }
                    document.Root.Add(new XComment(text));
                }

                // add root node
                document.Root.Add(child.GetXamlNode());
            }

            return document;
        }

        /// <summary>
        /// Compares XAttribute by its name. The hash uses the same name, so it stays consistent
        /// with Equals.
        /// </summary>
        private sealed class AttributeComparer : IEqualityComparer<XAttribute> {
            public bool Equals(XAttribute x, XAttribute y) {
                // Declarations of the same prefix are equal, so the first one is kept and the root
                // gets no duplicate attributes; a node that uses the other URI keeps its own name.
                return x.Name.Equals(y.Name);
            }

            public int GetHashCode(XAttribute obj) {
                return obj.Name.GetHashCode();
            }
        }
    }
}
