using System.Collections.Generic;
using System.Linq;
using System.Windows;

/// <summary>
/// Finds the root elements of the application
/// </summary>
internal static class WindowRootFinder {

    /// <summary>
    /// Gets enumerator for all open WPF windows
    /// </summary>
    /// <returns>Enumerator for all open WPF windows</returns>
    /// <remarks>
    /// When no window is open, the root visuals of all presentation sources are returned instead.
    /// </remarks>
    public static IEnumerable<DependencyObject> GetAllDependencyObjects() {
        // Windows from every thread are included here.
        var windows = PopupAdornerHost.EnumerateWindows(true);
        // Any() starts the enumeration once and the foreach starts it again, so the window search
        // runs twice.
        if (windows.Any()) {
            foreach (var window in windows) {
                yield return window;
            }
        }
        else {
            // Sources without a root visual are skipped so no null is yielded.
            foreach (var source in PresentationSource.CurrentSources.OfType<PresentationSource>().Where(x => x.RootVisual != null)) {
                yield return source.RootVisual;
            }
        }
    }
}
