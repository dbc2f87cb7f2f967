/*
 * Walks a DependencyObject tree in both directions. GetAncestors and GetParentChain follow
 * TreeWalker.te until it returns null; the first leaves out the start element and the second
 * includes it. GetDescendants runs a depth-first walk over a stack supplied by the caller, with
 * children from aby. GetChildren gives immediate children and handles popups and windows
 * separately.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Collections.Generic;

internal static partial class TreeEnumerators {
	
	public static IEnumerable<DependencyObject> GetAncestors(DependencyObject element) {
		if (element == null)
			throw new ArgumentNullException(StringResources.ym(-1524105205));
		
		DependencyObject current = element;
		while (current != null) {
			current = TreeWalker.te(current);
			if (current != null) {
				yield return current;
			} else
				break;
		}
	}
	
	public static IEnumerable<DependencyObject> GetParentChain(DependencyObject element) {
		if (element == null)
			throw new ArgumentNullException(StringResources.ym(-1524105205));
		
		DependencyObject current = element;
		while (current != null) {
			yield return current;
			current = TreeWalker.te(current);
		}
	}
	
	/// <summary>
	/// The caller's stack is emptied as the walk proceeds, and null entries are popped and skipped.
	/// </summary>
	public static IEnumerable<DependencyObject> GetDescendants(Stack<DependencyObject> pending) {
		while (pending.Count > 0) {
			DependencyObject current = pending.Pop();
			if (current != null) {
				yield return current;
				// Children are pushed in reverse so they pop in their original order. For children
				// A, B, C, A comes next, which keeps the walk in pre-order.
				foreach (DependencyObject child in aby(current).Reverse())
					pending.Push(child);
			}
		}
	}
	
	public static IEnumerable<DependencyObject> GetChildren(DependencyObject element) {
		if (element == null)
			throw new ArgumentNullException(StringResources.ym(-1524105205));
		
		Popup popup = element as Popup;
		// A popup with content yields only its Child.
		if (popup != null && popup.Child != null) {
			yield return popup.Child;
			yield break;
		}
		
		Window window = element as Window;
		if (window != null) {
			// A window without a tracker yields no children.
			WindowTracker tracker = WindowTracker.st(window);
			if (tracker != null) {
				foreach (DependencyObject child in tracker.awz(false))
					yield return child;
			}
		} else {
			UIElement uiElement = element as UIElement;
			// Elements that are neither a Popup with content, a Window nor a UIElement have no
			// children here.
			if (uiElement != null) {
				int count = VisualTreeHelper.GetChildrenCount(element);
				for (int index = 0; index < count; index++)
					yield return VisualTreeHelper.GetChild(element, index);
			}
		}
	}
}
