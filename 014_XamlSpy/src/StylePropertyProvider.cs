/*
 * Lazily turns the style resolved from the inspected value into property entries. It yields a
 * BasedOn link, the target type name, and the style's key in the application resources. It then
 * yields one entry per Setter whose property the target type's metadata lists, with the name
 * formatted through a decoded template.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using FirstFloor.XamlSpy;

/// <summary>
/// Provides the properties of a style, including its setters
/// </summary>
internal sealed class StylePropertyProvider : ValueSerializerBase {

    /// <summary>
    /// Creates enumerator of all properties associated with style
    /// </summary>
    public override IEnumerable<PropertyValue> GetProperties(object value, ObjectIdentifier identifier) {
        var style = StyleResolver.GetStyle(value);
        if (style.BasedOn != null) {
            // The entry carries object info built for the Style type under the same path name, not
            // the base style value itself.
            yield return new PropertyValue { PropertyName = "(Style).BasedOn", Value = BuildObjectInfo(typeof(Style), identifier, "(Style).BasedOn") };
        }

        if (style.TargetType != null) {
            yield return new PropertyValue { PropertyName = "(Style.TargetType)", Value = style.TargetType.FullName };
        }
        
        // Only Application.Current.Resources is searched; when no key comes back, the content
        // entry is left out.
        var content = StyleResolver.GetResourceKey(Application.Current.Resources, style);
        if (content != null) {
            yield return new PropertyValue { PropertyName = "(Style.Content)", Value = content };
        }

        var typeInfo = TypeMetadata.FromType(style.TargetType);

        foreach (var item in style.Setters.OfType<Setter>()) {

            // Setter.Property -> Control.LocalProperty
            var property = typeInfo.GetProperties().Where(x => x.Property == item.Property).Select(x => x.Name).FirstOrDefault();
            // Setters whose property the target type's metadata does not list are skipped, as are
            // values the base class cannot build.
            if (property == null) {
                continue;
            }

            property = string.Format(CultureInfo.InvariantCulture, ResourceStringDecoder.GetString(-1878152996), property);

            PropertyValue details;
            if (!TryBuildPropertyValue(identifier, property, item.Value, null, false, out details)) {
                continue;
            }

            yield return details;
        }
    }
}
