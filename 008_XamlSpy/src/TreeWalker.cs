/*
 * Roots lists the top-level elements to inspect. Out of browser this is one awn() per tracked
 * window; otherwise it is the child elements of awu()'s tracker.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Collections.Generic;

internal static class TreeWalker {
	
	public static IEnumerable<DependencyObject> Roots {
		get {
			if (Application.Current.IsRunningOutOfBrowser) {
				foreach (WindowTracker tracker in WindowTracker.awv())
					yield return tracker.awn();
			} else {
				foreach (DependencyObject element in WindowTracker.awu().awz(false))
					yield return element;
			}
		}
	}
}
