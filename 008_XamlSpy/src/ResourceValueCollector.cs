/*
 * Lists the items from ho(target) as PropertyValues named from their zero-based position, and
 * examines at most 101 items.
 */
using System.Collections.Generic;
using System.Windows;
using FirstFloor.XamlSpy;

internal sealed partial class ResourceValueCollector : ObjectInspectorBase {
	
	public IEnumerable<PropertyValue> GetResourceValues(ObjectIdentifier id, object target) {
		int index = 0;
		foreach (object item in ho(target)) {
			string name = ObjectInspectorBase.hn(index++);
			PropertyValue value;
			if (ObjectInspectorBase.hn(id, name, item, null, false, out value)) {
				yield return value;
			}
			
			// index has already been incremented, so the loop ends after items 0 through 100.
			if (index == 101)
				break;
		}
	}
}
