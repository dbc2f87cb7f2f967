/*
 * Yields info for an element's descendants that are visible UIElements, stopping once MaxResults
 * have passed the filter; other descendants are skipped.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Windows.Media;
using Windows.Storage.Streams;
using Windows.UI.Core;
using Windows.UI.Xaml;

namespace FirstFloor.XamlSpy.Services {
	partial class UIService {
		IEnumerable<ObjectInfo> GetVisualChildrenHierarchy(DependencyObject element) {
			var query = element.Descendants().Where(e => (e is UIElement && ((UIElement)e).Visibility == Visibility.Visible));

			foreach (var child in query.Take(MaxResults))
				yield return child.CreateInfo();
		}
	}
}
