/*
 * Lazily yields every visual descendant of a dependency object, but not the object itself, walking
 * the tree with an explicit stack instead of recursion. Each node's children are yielded in index
 * order and then expanded last-pushed-first, so the last child's subtree is walked before its
 * earlier siblings' subtrees.
 */
namespace FirstFloor.XamlSpy
{
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Media;

    /// <summary>
    /// Adds IEnumerable API to VisualTreeHelper API.
    /// </summary>
    static class VisualTreeHelperEx
    {
        /// <summary>
        /// Returns collection of descendants.
        /// </summary>
        /// <param name="o">Dependency object.</param>
        /// <returns>Collection of dependency objects.</returns>
        public static IEnumerable<DependencyObject> GetDescendants(this DependencyObject o)
        {
            // Because this is an iterator, the null check runs on the first MoveNext, not at the
            // call.
            if (o == null)
            {
                throw new System.ArgumentNullException("o");
            }

            Stack<DependencyObject> stack = new Stack<DependencyObject>();
            stack.Push(o);
            while (stack.Count > 0)
            {
                DependencyObject item = stack.Pop();
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(item); i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(item, i);
                    stack.Push(child);
                    yield return child;
                }
            }
        }
    }
}
