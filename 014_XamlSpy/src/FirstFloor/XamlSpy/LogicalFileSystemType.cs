/*
 * Logical store behind a file system: none, application package or isolated storage.
 */
namespace FirstFloor.XamlSpy
{
    public enum LogicalFileSystemType
    {
        None = 0,
        ApplicationPackage = 1,
        IsolatedStorageFile = 2
    }
}
