using System.Collections.Generic;
using FirstFloor.XamlSpy;

/// <summary>
/// Provides the items of an object as indexed properties
/// </summary>
internal sealed class ObjectPropertyProvider : ValueSerializerBase {

    /// <summary>
    /// Creates enumerator of the object's items, at most 101 of them are read
    /// </summary>
    public override IEnumerable<PropertyValue> GetProperties(object value, ObjectIdentifier identifier) {
        // The index counts every item read, including ones that fail to build, so names can skip
        // numbers.
        var index = 0;
        foreach (var item in BindingPropertyReader.GetItems(value)) {
            var name = FormatInt(index++);

            PropertyValue property;
            if (TryBuildPropertyValue(identifier, name, item, null, false, out property)) {
                yield return property;
            }

            // Checked after the increment, so at most 101 items are read, with indexes 0 to 100.
            if (index == 101) {
                break;
            }
        }
    }
}
