/*
 * Script-facing object that ScriptService passes to the engine as "visualTree"; its lowercase
 * methods forward to tree-walking extension methods on DependencyObject, to VisualTreeHelperEx and
 * to the XamlSpy selection.
 */
using Windows.UI.Xaml;
using System.Collections.Generic;
using System;
using System.Linq;
namespace FirstFloor.XamlSpy.Script {
	public class VisualTreeObject {
		public IEnumerable<DependencyObject> ancestors(DependencyObject o) {
			return o.Ancestors();
		}

		public IEnumerable<DependencyObject> ancestorsAndSelf(DependencyObject o) {
			return o.AncestorsAndSelf();
		}

		public IEnumerable<DependencyObject> descendants(DependencyObject o) {
			return o.Descendants();
		}

		public IEnumerable<DependencyObject> descendantsAndSelf(DependencyObject o) {
			return o.DescendantsAndSelf();
		}

		public IEnumerable<DependencyObject> elements(DependencyObject o) {
			return o.Elements();
		}

		public IEnumerable<DependencyObject> elementsAfterSelf(DependencyObject o) {
			return o.ElementsAfterSelf();
		}

		public IEnumerable<DependencyObject> elementsBeforeSelf(DependencyObject o) {
			return o.ElementsBeforeSelf();
		}

		/// <summary>
		/// Counts the ancestors, so an object with an empty Ancestors sequence has depth 0 and each
		/// level further down adds one.
		/// </summary>
		public int depth(DependencyObject o) {
			return o.Ancestors().Count();
		}

		public static DependencyObject root(DependencyObject o) {
			return o.Root();
		}

		public IEnumerable<DependencyObject> rootObjects() {
			return VisualTreeHelperEx.GetRootObjects();
		}

        public UIElement rootVisual()
        {
            // Takes the root of the current window's content and casts it; a root that is not a
            // UIElement throws InvalidCastException.
            return (UIElement)Window.Current.Content.Root();
        }

		public UIElement selected() {
			return FirstFloor.XamlSpy.UI.VisualCues.Selection.SelectedElement;
		}

		public void select(Windows.UI.Xaml.UIElement visual) {
			// A UIElement that is not a FrameworkElement is assigned as null.
			FirstFloor.XamlSpy.UI.VisualCues.Selection.SelectedElement = visual as FrameworkElement;
		}

		/// <summary>
		/// Gets the element which has focus in the application
		/// </summary>
		public Windows.UI.Xaml.UIElement focused() {
			return VisualTreeHelperEx.GetFocusedElement();
		}
	}
}
