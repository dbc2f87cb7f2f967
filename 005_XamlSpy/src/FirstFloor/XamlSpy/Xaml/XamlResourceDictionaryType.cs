/*
 * Kinds of resource dictionary; only Generic makes an implicit style count as a default style.
 */
namespace FirstFloor.XamlSpy.Xaml {
    public enum XamlResourceDictionaryType {
        Common,
        Generic,
        Theme,
    }
}
