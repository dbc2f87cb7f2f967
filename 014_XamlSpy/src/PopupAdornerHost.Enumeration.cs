using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Controls.Primitives;

internal sealed partial class PopupAdornerHost : IDisposable {

    /// <summary>
    /// Gets the host of every open window
    /// </summary>
    public static IEnumerable<PopupAdornerHost> GetHosts() {
        // Only windows of the calling thread, so each host is obtained on its owner thread.
        foreach (var window in EnumerateWindows(false)) {
            yield return GetOrCreateHost(window);
        }
    }

    /// <summary>
    /// Gets the current element followed by its popups
    /// </summary>
    /// <remarks>
    /// Nothing is returned when there is no current element.
    /// </remarks>
    public IEnumerable<UIElement> GetElements(bool all) {
        // Without a current element no popups are returned either.
        if (currentElement == null) {
            yield break;
        }

        yield return currentElement;

        // The flag is passed through to decide which popups are included.
        foreach (var popup in EnumeratePopups(all)) {
            yield return popup;
        }
    }

    /// <summary>
    /// Gets no popups
    /// </summary>
    public IEnumerable<Popup> GetPopups() {
        yield break;
    }
}
