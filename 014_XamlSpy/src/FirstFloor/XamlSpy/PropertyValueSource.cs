/*
 * Where a property value comes from, with zero meaning unknown.
 */
namespace FirstFloor.XamlSpy
{
    public enum PropertyValueSource
    {
        Unknown = 0,
        Inherited = 1,
        Local = 2,
        LocalBinding = 3
    }
}
