/*
 * Names the logical store behind a file system: none, application package or isolated storage.
 */
namespace FirstFloor.XamlSpy {
    public enum LogicalFileSystemType {
        None,
        ApplicationPackage,
        IsolatedStorageFile,
    }
}
