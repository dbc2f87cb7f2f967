using System.Collections;
using System.Collections.Generic;
using System.Windows;
using FirstFloor.XamlSpy;

/// <summary>
/// Provides the entries of a resource dictionary as properties
/// </summary>
internal sealed class ResourceDictionaryPropertyProvider : ValueSerializerBase {

    /// <summary>
    /// Creates enumerator of the merged dictionaries and the entries, at most 101 entries are read
    /// </summary>
    public override IEnumerable<PropertyValue> GetProperties(object value, ObjectIdentifier identifier) {
        var resources = ResourceResolver.GetResources(value);
        var dictionary = resources as ResourceDictionary;
        // Only a real ResourceDictionary has merged dictionaries; other resource collections skip
        // this entry.
        if (dictionary != null && dictionary.MergedDictionaries.Count > 0) {
            yield return new PropertyValue {
                PropertyName = ResourceStringDecoder.GetString(-1878153662),
                Value = BuildObjectInfo(dictionary.MergedDictionaries.GetType(), identifier, ResourceStringDecoder.GetString(-1878153662))
            };
        }

        var count = 0;
        foreach (DictionaryEntry entry in resources) {
            // Keys are shown via ToString, so two different keys with the same text get the same
            // name.
            var name = FormatString(entry.Key.ToString());

            PropertyValue property;
            if (TryBuildPropertyValue(identifier, name, entry.Value, null, false, out property)) {
                yield return property;
            }

            // Counted whether or not the entry was built, so fewer than 101 properties may be
            // returned.
            count = count + 1;
            if (count == 101) {
                break;
            }
        }
    }
}
