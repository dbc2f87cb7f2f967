/*
 * Lazily yields the objects that a newly created TreeWalker returns from GetObjects(false).
 */
using System.Collections.Generic;
using Windows.UI.Xaml;

internal static class DependencyObjectQueries {
	public static IEnumerable<DependencyObject> GetAllObjects() {
		foreach (var obj in TreeWalker.Create().GetObjects(false))
			yield return obj;
	}
}
