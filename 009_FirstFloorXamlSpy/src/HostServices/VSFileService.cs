using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Threading.Tasks;
using FirstFloor.XamlSpy.ApplicationServices;
using FirstFloor.XamlSpy.IO;
using FirstFloor.XamlSpy.VisualStudio;
using Microsoft.VisualStudio.Shell;

namespace FirstFloor.XamlSpy.HostServices
{
    /// <summary>
    /// Opens the files of the explorer in Visual Studio's editors, or, asked for, in the program
    /// the user picks in the shell's "Open with" dialog. A file of an app's file system is copied
    /// to this computer first.
    /// </summary>
    [Export(typeof(IFileService))]
    internal class VSFileService : IFileService
    {
        [Import]
        private VSServiceProvider ServiceProvider { get; set; }

        [Import]
        private IDialogService DialogService { get; set; }

        public void OpenFile(string localPath, bool openWith)
        {
            if (openWith)
            {
                Process.Start("rundll32.exe", "shell32.dll,OpenAs_RunDLL " + localPath);
            }
            else
            {
                VsShellUtilities.OpenDocument(this.ServiceProvider, localPath);
            }
        }

        public async Task OpenFileAsync(IVirtualFileSystem fs, FileSystemEntry entry, bool openWith)
        {
            LocalPath path;
            using (var monitor = this.DialogService.CreateTaskMonitor(entry.GetFileName()))
            {
                path = await fs.GetOrCreateLocalFilePathAsync(entry, LocalFileOptions.None, monitor);
            }
            OpenFile(path.Path, openWith);
        }
    }
}
