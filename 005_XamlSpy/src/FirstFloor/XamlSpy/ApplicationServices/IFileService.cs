/*
 * Opens a file either from a local path or from an entry inside an IVirtualFileSystem.
 */
using System.Threading.Tasks;
using FirstFloor.XamlSpy.IO;

namespace FirstFloor.XamlSpy.ApplicationServices {
    public interface IFileService {
        void OpenFile(string localPath, bool openWith);
        Task OpenFileAsync(IVirtualFileSystem fs, FileSystemEntry entry, bool openWith);
    }
}
