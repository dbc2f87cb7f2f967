/*
 * Kind of source behind a virtual file system: assembly, folder or zip.
 */
namespace FirstFloor.XamlSpy {
    public enum VirtualFileSystemType {
        Unknown,
        AssemblyFile,
        LocalFileFolder,
        ZipFile,
    }
}
