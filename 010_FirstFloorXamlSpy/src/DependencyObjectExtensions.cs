using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Media;

namespace FirstFloor.XamlSpy {
    /// <summary>
    /// Provides extension methods for DependencyObjects.
    /// </summary>
    public static class DependencyObjectExtensions {

        public static Guid GetId(this DependencyObject dependencyObject) {
            return VisualTreeHelperEx.GetId(dependencyObject);
        }

        /// <summary>
        /// Gets the element name for <paramref name="dependencyObject"/>.
        /// </summary>
        /// <param name="dependencyObject">Any dependencyObject.</param>
        /// <returns>DependencyObject's name as set by Name-attribute if set, otherwise null.</returns>
        public static string GetName(this DependencyObject dependencyObject) {
            if (dependencyObject == null)
                throw new ArgumentNullException("dependencyObject");

            // An empty name is normalised to null so callers test a single case.
            string candidate = (string) dependencyObject.GetValue(FrameworkElement.NameProperty);
            return string.IsNullOrEmpty(candidate)
                       ? null
                       : candidate;
        }

        /// <summary>
        /// Gets the display name for <paramref name="dependencyObject"/>'s TypeDefinition.
        /// </summary>
        /// <param name="dependencyObject">Any dependencyObject.</param>
        /// <returns>Dependency object's <see cref="TypeDefinition"/>.</returns>
        public static TypeDefinition GetTypeDefinition(this DependencyObject dependencyObject) {
            if (dependencyObject == null)
                throw new ArgumentNullException("dependencyObject");

            return TypeDefinition.GetTypeDefinition(dependencyObject.GetType());
        }

        /// <summary>
        /// Lazily enumerates from <paramref name="dependencyObject"/> to each Parent.
        /// The first value will be <paramref name="dependencyObject"/>'s parent, followed by each parent's parent.
        /// </summary>
        /// <param name="dependencyObject">Any dependencyObject.</param>
        /// <returns>Lazy enumerator enumerating to each Parent.</returns>
        public static IEnumerable<DependencyObject> Ancestors(this DependencyObject dependencyObject) {
            if (dependencyObject == null)
                throw new ArgumentNullException("dependencyObject");
            var parent = dependencyObject;
            // Assignment inside the condition moves one level up on every pass; the object itself
            // is never yielded.
            while((parent = VisualTreeHelperEx.GetParent(parent)) != null) {
                yield return parent;
            }
        }

        /// <summary>
        /// Lazily enumerates from <paramref name="dependencyObject"/> to each Parent.
        /// The first value will be <paramref name="dependencyObject"/>, followed by each dependencyObject's parent.
        /// </summary>
        /// <param name="dependencyObject">Any dependencyObject.</param>
        /// <returns>Lazy enumerator enumerating to each Parent.</returns>
        public static IEnumerable<DependencyObject> AncestorsAndSelf(this DependencyObject dependencyObject) {
            if (dependencyObject == null)
                throw new ArgumentNullException("dependencyObject");
            var candidate = dependencyObject;
            do {
                yield return candidate;
            }
            while ((candidate = VisualTreeHelperEx.GetParent(candidate)) != null);
        }

        /// <summary>
        /// Returns the root-element of given <paramref name="dependencyObject"/> and its visual parents.
        /// </summary>
        /// <param name="dependencyObject">Any dependencyObject.</param>
        /// <returns>Root-element of the dependencyObject tree.</returns>
        public static DependencyObject Root(this DependencyObject dependencyObject) {
            // The walk always yields the object itself first, so the root is that object when it
            // has no parent.
            return dependencyObject.AncestorsAndSelf().LastOrDefault();
        }

        /// <summary>
        /// Determines whether or not an dependencyObject is alive; and will therefore
        /// be seen in the tree by truly being attached (not leak related). 
        /// </summary>
        public static bool IsAlive(this DependencyObject dependencyObject) {
            var root = dependencyObject.Root();
            // Only trees rooted in a Popup or in the visual cue root count as attached; any other
            // root is treated as detached.
            if (root is Popup || root == UI.VisualCues.Root.Element) return true;
            return false;
        }

        /// <summary>
        /// Lazily enumerates children of given <paramref name="dependencyObject"/>.
        /// </summary>
        /// <param name="dependencyObject">Any dependencyObject.</param>
        /// <returns>Lazy enumerator enumerating all elements of the dependencyObject as provided by VisualTreeHelper.</returns>
        public static IEnumerable<DependencyObject> Elements(this DependencyObject dependencyObject) {
            if (dependencyObject == null)
                throw new ArgumentNullException("dependencyObject");
            // A popup's content is not reached through VisualTreeHelper, so its Child is yielded
            // as its only element; a popup with no Child falls through to the normal child walk.
            var popup = dependencyObject as Popup;
            if (popup != null && popup.Child != null) {
                yield return popup.Child;
                yield break;
            }
            // Non-UIElement objects are treated as having no children.
            if (dependencyObject is UIElement)
                for (int i = 0, childrenCount = VisualTreeHelper.GetChildrenCount(dependencyObject); i < childrenCount; i++)
                    yield return VisualTreeHelper.GetChild(dependencyObject, i);
        }


        /// <summary>
        /// Lazily enumerates all elements after self of given <paramref name="dependencyObject"/>'s <see cref="Parent"/>.
        /// </summary>
        /// <param name="dependencyObject">Any dependencyObject.</param>
        /// <returns>Lazy enumerator enumerating all elements that are after self in parents children list (siblings).</returns>
        public static IEnumerable<DependencyObject> ElementsAfterSelf(this DependencyObject dependencyObject) {
            var parent = VisualTreeHelperEx.GetParent(dependencyObject);
            // Siblings are found by reference; if the object is not among its parent's elements,
            // nothing is returned after it and every sibling is returned before it.
            return parent != null
                       ? parent.Elements().SkipWhile(e => e != dependencyObject).Skip(1)
                       : Enumerable.Empty<DependencyObject>();
        }

        /// <summary>
        /// Lazily enumerates all elements before self of given <paramref name="dependencyObject"/>'s <see cref="Parent"/>.
        /// </summary>
        /// <param name="dependencyObject">Any dependencyObject.</param>
        /// <returns>Lazy enumerator enumerating all elements that are before self in parents children list (siblings).</returns>
        public static IEnumerable<DependencyObject> ElementsBeforeSelf(this DependencyObject dependencyObject) {
            var parent = VisualTreeHelperEx.GetParent(dependencyObject);
            return parent != null
                       ? parent.Elements().TakeWhile(e => e != dependencyObject)
                       : Enumerable.Empty<DependencyObject>();
        }

        /// <summary>
        /// Lazily enumerates all children of <paramref name="dependencyObject"/> recursively by
        /// using VisualTreeHelper. Warning: A lot of UIElements cause this method to be slow as any
        /// item in the tree will have its layout calculated.
        /// </summary>
        public static IEnumerable<DependencyObject> Descendants(this DependencyObject dependencyObject) {
            // Children are pushed in reverse so the first child is popped first, giving a
            // depth-first pre-order walk that matches document order; the start object itself is
            // not yielded.
            return Descendants(new Stack<DependencyObject>(dependencyObject.Elements().Reverse()));
        }

        /// <summary>
        /// Lazily enumerates all children of <paramref name="dependencyObject"/> recursively by
        /// using VisualTreeHelper. Warning: A lot of UIElements cause this method to be slow as any
        /// item in the tree will have its layout calculated.
        /// </summary>
        public static IEnumerable<DependencyObject> DescendantsAndSelf(this DependencyObject dependencyObject) {
            if (dependencyObject == null)
                throw new ArgumentNullException("dependencyObject");
            var stack = new Stack<DependencyObject>();
            stack.Push(dependencyObject);
            return Descendants(stack);
        }

        /// <summary>
        /// Lazily enumerates all children of <paramref name="stack"/> recursively by
        /// using VisualTreeHelper. Warning: A lot of UIElements cause this method to be slow as any
        /// item in the tree will have its layout calculated.
        /// </summary>
        private static IEnumerable<DependencyObject> Descendants(Stack<DependencyObject> stack) {
            while (stack.Count > 0) {
                var activeControl = stack.Pop();
                if (activeControl != null) {
                    yield return activeControl;
                    // Reversing keeps siblings in their original order when popped. Null children
                    // are skipped in the check above rather than ending the walk.
                    foreach (var child in activeControl.Elements().Reverse()) {
                        stack.Push(child);
                    }
                }
            }
        }

        /// <summary>
        /// XPATH selector which returns the DependencyObject from "deeper in the tree" using syntax known from
        /// XPATH. Example 1: Grid/StackPanel[1]/TextBox will return the first TextBox child of the first StackPanel child of the first Grid
        /// found in the tree. 
        /// </summary>
        /// <param name="dependencyObject">Dependency object to search from.</param>
        /// <param name="xpath">XPATH string.</param>
        /// <returns>Returns an dependencyObject instance with the specified XPATH selector.</returns>
        /// <exception cref="ArgumentException">Thrown if <paramref name="xpath"/> is not valid.</exception>
        /// <exception cref="NotSupportedException">Thrown if <paramref name="xpath"/> points to an element by the means of PropertyElement syntax.</exception>
        public static object Select(this DependencyObject dependencyObject, string xpath) {
            if (dependencyObject == null)
                throw new ArgumentNullException("dependencyObject");
            if (xpath == null)
                throw new ArgumentNullException("xpath");

            // Empty segments are dropped, so leading, trailing or doubled slashes are ignored and
            // an empty path returns the starting object itself.
            var xpathParts = xpath.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            var target = dependencyObject;
            int indexStart, indexEnd;
            string indexRaw;
            int index;
            int is_value;
            foreach (var part in xpathParts) {
                // Only the first '[' and the first ']' after it are read; any text after the
                // closing bracket is ignored.
                if ((indexStart = part.IndexOf('[')) != -1) {
                    indexEnd = part.IndexOf(']', indexStart + 1);
                    if (indexEnd == -1) {
                        throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "'{0}' is not a valid Xpath value", xpath));
                    }
                    indexRaw = part.Substring(indexStart + 1, indexEnd - indexStart - 1);
                    if (!int.TryParse(indexRaw, out index)) {
                        throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "'{0}' is not a valid Xpath value", xpath));
                    }
                    string name = part.Substring(0, indexStart);
                    // The index is 1-based as in XPath, so "StackPanel[1]" maps to
                    // ElementAtOrDefault(0); an index of 0, a negative one or one past the matches
                    // yields null and ends the walk.
                    target = target.Elements().Where(e => e.GetType().Name == name).ElementAtOrDefault(index - 1);
                } else if ((is_value = part.IndexOf('.')) != -1) {
                    throw new NotSupportedException(string.Format(CultureInfo.InvariantCulture, "Editing XAML in Property element syntax not supported yet ({0})", part));
                } else {
                    // Without an index the first child whose runtime type name matches is taken;
                    // names match the short type name only, with no namespace and case-sensitive.
                    target = target.Elements().FirstOrDefault(e => e.GetType().Name == part);
                }
                // A segment with no match stops the walk early, so the method returns null rather
                // than throwing for a missing element.
                if (target == null)
                    break;
            }
            return target;
        }

        /// <summary>
        /// Lazily enumerates given <paramref name="dependencyObject"/>'s <see cref="PropertyDefinition"/>s.
        /// </summary>
        /// <param name="dependencyObject">Any dependencyObject.</param>
        /// <param name="deep">Include base types property definitions.</param>
        /// <returns>Lazy enumerator enumerating each <see cref="PropertyDefinition"/>.</returns>
        public static IEnumerable<PropertyDefinition> Properties(this DependencyObject dependencyObject, bool deep) {
            if (dependencyObject == null)
                throw new ArgumentNullException("dependencyObject");
            return dependencyObject.GetType().Properties(deep);
        }

        /// <summary>
        /// Lazily enumerates <paramref name="dependencyObject"/>'s attached properties.
        /// </summary>
        /// <param name="dependencyObject">Any dependencyObject.</param>
        /// <returns>All attached properties that are defined on <paramref name="dependencyObject"/>.</returns>
        public static IEnumerable<PropertyDefinition> AttachedProperties(this DependencyObject dependencyObject) {
            if (dependencyObject == null)
                throw new ArgumentNullException("dependencyObject");
            return dependencyObject.GetType().AttachedProperties();
        }

        #region Statistics

        private static void IncrementStats(DependencyObject dependencyObject, Dictionary<string, StatisticsItem> statistics) {
            if (dependencyObject != null) {
                var type = dependencyObject.GetTypeDefinition();
                string fullName = type.TypeFullName;
                StatisticsItem stats;
                // Items are keyed by full type name, so types sharing a display name across
                // namespaces still get separate counts.
                if (!statistics.TryGetValue(fullName, out stats)) {
                    stats =  new StatisticsItem {
                        Name = type.Type.DisplayName(), 
                        Description = fullName,
                    };
                    statistics[fullName] = stats;
                }
                stats.Quantity++;
            }
        }

        /// <summary>
        /// Gets object type resources.
        /// </summary>
        /// <returns>A collection of resource information.</returns>
        public static IEnumerable<StatisticsItem> GetStatistics(this DependencyObject dependencyObject) {
            if (dependencyObject == null)
                throw new ArgumentNullException("dependencyObject");
            var dictionary = new Dictionary<string, StatisticsItem>();
            foreach(var item in dependencyObject.DescendantsAndSelf())
                IncrementStats(item, dictionary);
            // The caller receives the live value collection of a dictionary that is no longer
            // referenced anywhere else.
            return dictionary.Values;
        }

        #endregion
        
    }
}
