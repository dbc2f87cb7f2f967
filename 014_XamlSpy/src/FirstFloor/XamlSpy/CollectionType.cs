/*
 * Marks a collection as none, read-only or editable, numbered from zero.
 */
namespace FirstFloor.XamlSpy
{
    public enum CollectionType
    {
        None = 0,
        ReadOnlyCollection = 1,
        EditableCollection = 2
    }
}
