/*
 * Walks the XAML tree: Ancestors and AncestorsAndSelf climb parents through
 * DependencyObjectQueries.GetParent until it returns null, Descendants lists an element's direct
 * children, and Descendents flattens the whole subtree, starting element included, in depth-first
 * order by feeding Descendants into an explicit stack.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using System.Linq;

using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Media;

#endregion

internal static class VisualTreeExtensions {
    /// <summary>Returns the ancestors of the specified element, nearest first.</summary>
    /// <param name="node">The element.</param>
    public static IEnumerable<DependencyObject> Ancestors(this DependencyObject node) {
        if (node == null) {
            throw new ArgumentNullException(EncodedStringLookup.Get(-537324067));
        }

        var current = node;

        // The assignment moves to the parent before yielding, so the starting node itself is never
        // returned.
        while ((current = DependencyObjectQueries.GetParent(current)) != null) {
            yield return current;
        }
    }

    /// <summary>Returns the specified element followed by its ancestors.</summary>
    /// <param name="node">The element.</param>
    public static IEnumerable<DependencyObject> AncestorsAndSelf(this DependencyObject node) {
        if (node == null) {
            throw new ArgumentNullException(EncodedStringLookup.Get(-537324067));
        }

        for (var current = node; current != null; current = DependencyObjectQueries.GetParent(current)) {
            yield return current;
        }
    }

    /// <summary>Gets the visual children.</summary>
    public static IEnumerable<DependencyObject> Descendants(this DependencyObject node) {
        if (node == null) {
            throw new ArgumentNullException(EncodedStringLookup.Get(-537324067));
        }

        var popup = node as Popup;

        // A Popup with a Child yields just that Child; a Popup without one falls through to the
        // visual-tree path below.
        if (popup != null && popup.Child != null) {
            yield return popup.Child;
        }
        else {
            var uiElement = node as UIElement;

            // Objects that are not UIElements yield no children.
            if (uiElement != null) {
                int count = VisualTreeHelper.GetChildrenCount(node);
                for (var i = 0; i < count; i++) {
                    yield return VisualTreeHelper.GetChild(node, i);
                }
            }
        }
    }

    /// <summary>Returns an enumerator of all child nodes in the element.</summary>
    /// <param name="node">The element whose descendants are to be enumerated.</param>
    public static IEnumerable<DependencyObject> Descendents(this DependencyObject node) {
        Contract.Requires(node != null);

        var stack = new Stack<DependencyObject>();

        stack.Push(node);

        return EnumerateDescendents(stack);
    }

    private static IEnumerable<DependencyObject> EnumerateDescendents(Stack<DependencyObject> stack) {
        while (stack.Count > 0) {
            var current = stack.Pop();

            // Null entries are dropped without being yielded or expanded.
            if (current == null) {
                continue;
            }

            yield return current;

            // Children are pushed in reverse so the first child is popped first: for A with
            // children B and C, where B has child D, the order is A, B, D, C.
            foreach (var child in current.Descendants().Reverse()) {
                stack.Push(child);
            }
        }
    }
}
