/*
 * Interface for working with an object's properties by name: listing non-default values under an
 * owner identifier, finding the content property, and getting, setting from text, clearing or
 * removing values.
 */
using System.Collections.Generic;

namespace FirstFloor.XamlSpy.ComponentModel
{
    interface IPropertyAdapter
    {
        IEnumerable<PropertyValue> GetNonDefaultPropertyValues(ObjectIdentifier ownerId, object o, bool includeAttached);
        string GetContentPropertyName(object o);
        object GetPropertyValue(object o, string propertyName);
        void SetPropertyValue(object o, string propertyName, string value);
        void ClearPropertyValue(object o, string propertyName);
        void RemoveProperty(object o, string propertyName);
    }
}
