/*
 * Writes a string to a named file under DiskStorage's root storage and passes that file's full
 * path to the file service to open. The openWith flag goes to OpenFile unchanged.
 */
namespace FirstFloor.XamlSpy.ApplicationServices
{
    using System;
    using FirstFloor.XamlSpy.IO;

    public static class FileServiceExtensions
    {
        /// <summary>
        /// Created once per process, so every call with useSameNameFolder set uses the same sub
        /// storage for the life of the process.
        /// </summary>
        private static Guid HexadecimalGuid = Guid.NewGuid();
 
        public static void OpenString(this IFileService service, string value, string fileName, bool useSameNameFolder, bool openWith)
        {
            DiskStorage path;
            if (useSameNameFolder)
            {
                path = DiskStorage.RootStorage.GetOrCreateSubStorage(HexadecimalGuid);
            }
            else
            {
                // Otherwise each call gets its own newly created sub storage.
                path = DiskStorage.RootStorage.CreateSubStorage();
            }

            path.WriteAllText(fileName, value);
            var filePath = path.GetFullPath(fileName);
            service.OpenFile(filePath, openWith);
        }
    }
}
