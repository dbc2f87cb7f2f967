using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Media3D;

/// <summary>
/// Walks the visual tree of the inspected app and gives its objects ids that last as long as the
/// objects do.
/// </summary>
internal static class ElementHelper
{
    private static readonly ConditionalWeakTable<DependencyObject, object> ids = new ConditionalWeakTable<DependencyObject, object>();
    private static readonly Dictionary<Guid, WeakReference> objects = new Dictionary<Guid, WeakReference>();

    /// <summary>
    /// The children: a popup's child, or the visual children.
    /// </summary>
    public static IEnumerable<DependencyObject> GetTreeChildren(DependencyObject element)
    {
        var popup = element as Popup;
        if (popup != null)
        {
            if (popup.Child != null)
            {
                yield return popup.Child;
            }
            yield break;
        }
        if (element is Visual || element is Visual3D)
        {
            int count = VisualTreeHelper.GetChildrenCount(element);
            for (int i = 0; i < count; i++)
            {
                yield return VisualTreeHelper.GetChild(element, i);
            }
        }
    }

    /// <summary>
    /// The presentation sources (popups, tool windows) whose window the given window owns.
    /// </summary>
    public static IEnumerable<object> GetChildren(this Window window)
    {
        IntPtr handle = new WindowInteropHelper(window).Handle;
        return PresentationSource.CurrentSources.OfType<HwndSource>().Where(s => handle != IntPtr.Zero && GetWindow(s.Handle, GwOwner) == handle);
    }

    private const uint GwOwner = 4;

    [DllImport("user32.dll")]
    private static extern IntPtr GetWindow(IntPtr hWnd, uint command);

    /// <summary>
    /// The descendants, depth first, each before its children; the element itself is left out.
    /// </summary>
    public static IEnumerable<DependencyObject> GetDescendants(DependencyObject element)
    {
        var pending = new Stack<DependencyObject>(GetTreeChildren(element).Reverse());
        while (pending.Count > 0)
        {
            DependencyObject current = pending.Pop();
            yield return current;
            foreach (DependencyObject child in GetTreeChildren(current).Reverse())
            {
                pending.Push(child);
            }
        }
    }

    /// <summary>
    /// The ancestors, nearest first; the element itself is left out.
    /// </summary>
    public static IEnumerable<DependencyObject> GetAncestors(DependencyObject element)
    {
        DependencyObject current = GetParent(element);
        while (current != null)
        {
            yield return current;
            current = GetParent(current);
        }
    }

    private static DependencyObject GetParent(DependencyObject element)
    {
        DependencyObject parent = element is Visual || element is Visual3D ? VisualTreeHelper.GetParent(element) : null;
        return parent ?? LogicalTreeHelper.GetParent(element);
    }

    /// <summary>
    /// The element and its descendants.
    /// </summary>
    public static IEnumerable<DependencyObject> GetAllLoadedRoots(DependencyObject root)
    {
        return new[] { root }.Concat(GetDescendants(root));
    }

    /// <summary>
    /// The object's id; the same object always gets the same id.
    /// </summary>
    public static Guid GetId(DependencyObject element)
    {
        lock (objects)
        {
            object id;
            if (!ids.TryGetValue(element, out id))
            {
                id = Guid.NewGuid();
                ids.Add(element, id);
                objects[(Guid)id] = new WeakReference(element);
            }
            return (Guid)id;
        }
    }

    /// <summary>
    /// The object with the id; null when it is unknown or collected.
    /// </summary>
    public static DependencyObject FindById(Guid id)
    {
        lock (objects)
        {
            WeakReference reference;
            return objects.TryGetValue(id, out reference) ? (DependencyObject)reference.Target : null;
        }
    }

    public static string GetName(DependencyObject element)
    {
        var frameworkElement = element as FrameworkElement;
        if (frameworkElement != null)
        {
            return frameworkElement.Name;
        }
        var contentElement = element as FrameworkContentElement;
        return contentElement != null ? contentElement.Name : null;
    }

    /// <summary>
    /// True for a visual that is shown in a window or popup of the app.
    /// </summary>
    public static bool HasPresentationSource(DependencyObject element)
    {
        var visual = element as Visual;
        return visual != null && PresentationSource.FromVisual(visual) != null;
    }
}
