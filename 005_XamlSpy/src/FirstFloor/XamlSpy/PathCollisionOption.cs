/*
 * Chooses what a create, write or rename does when the target path already exists.
 */
namespace FirstFloor.XamlSpy {
    public enum PathCollisionOption {
        GenerateUniqueName,
        ReplaceExisting,
        FailIfExists,
        OpenIfExists,
    }
}
