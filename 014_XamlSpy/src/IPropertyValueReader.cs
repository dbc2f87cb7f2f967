/*
 * Reads an object's property values for an identifier, optionally with layout events, turns values
 * into text, and writes values back from strings.
 */
using System.Collections.Generic;
using FirstFloor.XamlSpy;

internal interface IPropertyValueReader
{
    IEnumerable<PropertyValue> GetPropertyValues(ObjectIdentifier identifier, object source, bool includeLayoutEvents);

    string GetValueText(object value);

    void SetPropertyValue(object target, string propertyName, string value);

    void ApplyValue(object target, string value);
}
