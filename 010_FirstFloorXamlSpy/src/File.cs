/*
 * Declares three plain enums for file system kinds, file kinds and write modes; each default
 * (zero) value is its first member.
 */
using System.Windows;

namespace FirstFloor.XamlSpy
{
    public enum FileSystemType
    {
        Unknown,
        AssemblyFile,
        LocalFileFolder,
        ZipFile
    }

    public enum FileType
    {
        Unknown,
        Assembly,
        CompactDatabaseFile,
        Zip
    }

    public enum FileWriteMode 
    {
        CreateUniqueName,
        Create,
        Append
    }

}
