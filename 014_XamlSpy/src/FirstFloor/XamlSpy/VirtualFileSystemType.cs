/*
 * Kinds of virtual file system: unknown, assembly file, local folder, zip file.
 */
namespace FirstFloor.XamlSpy
{
    public enum VirtualFileSystemType
    {
        Unknown = 0,
        AssemblyFile = 1,
        LocalFileFolder = 2,
        ZipFile = 3
    }
}
