/*
 * Decides, for each property definition and its owning collection, whether the property is shown.
 */
namespace FirstFloor.XamlSpy.ComponentModel {
    public interface IPropertyFilter {
        bool IsVisible(PropertyDefinition property, PropertyCollection owner);
    }
}
