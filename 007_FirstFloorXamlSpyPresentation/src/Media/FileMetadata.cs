using System.Windows.Media;
using FirstFloor.XamlSpy.Win32;

namespace FirstFloor.XamlSpy.Presentation.Media
{
    /// <summary>
    /// What the shell shows for a file of a given name: its small icon and the name of its type.
    /// </summary>
    public static class FileMetadata
    {
        public static ImageSource GetIconForFilePath(string path)
        {
            using (var icon = ShellApi.GetSmallIconForPath(path))
            {
                return icon.GetSmallIconSource();
            }
        }

        public static string GetTypeDescriptionForFilePath(string path)
        {
            using (var icon = ShellApi.GetSmallIconForPath(path))
            {
                return icon.FileType;
            }
        }
    }
}
