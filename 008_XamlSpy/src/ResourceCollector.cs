/*
 * Lists a target's resource entries as PropertyValues, preceded by one entry for merged
 * dictionaries when the resources are a ResourceDictionary that has any.
 */
using System.Collections.Generic;
using System.Windows;
using FirstFloor.XamlSpy;

internal sealed partial class ResourceCollector : ObjectInspectorBase {
	
	public IEnumerable<PropertyValue> GetResourceEntries(ObjectIdentifier id, object target) {
		var resources = rt(target);
		ResourceDictionary dictionary = resources as ResourceDictionary;
		if (dictionary != null && dictionary.MergedDictionaries.Count > 0) {
			yield return new PropertyValue {
				PropertyName = StringResources.ym(-1524103123),
				Value = ObjectInspectorBase.hn(((object)dictionary.MergedDictionaries).GetType(), id, StringResources.ym(-1524103123))
			};
		}
		
		int count = 0;
		foreach (System.Collections.DictionaryEntry entry in resources) {
			string name = ObjectInspectorBase.hn(entry.Key.ToString());
			PropertyValue value;
			if (ObjectInspectorBase.hn(id, name, entry.Value, null, false, out value)) {
				yield return value;
			}
			
			// The count rises for every entry visited, whether or not it was yielded. A dictionary
			// of 500 entries is therefore cut off after its 101st.
			if (++count == 101)
				break;
		}
	}
}
