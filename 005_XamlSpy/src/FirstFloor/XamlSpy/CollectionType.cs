/*
 * Marks a value as not a collection, a read-only collection or an editable collection.
 */
namespace FirstFloor.XamlSpy {
    public enum CollectionType {
        None,
        ReadOnlyCollection,
        EditableCollection,
    }
}
