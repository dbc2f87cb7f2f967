using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace FirstFloor.XamlSpy.Win32
{
    /// <summary>
    /// A file type's small icon and name, as the shell gives them; disposing it frees the icon.
    /// </summary>
    public sealed class ShellIcon : IDisposable
    {
        private IntPtr iconHandle;

        internal ShellIcon(IntPtr iconHandle, string fileType)
        {
            this.iconHandle = iconHandle;
            this.FileType = fileType;
        }

        public string FileType { get; private set; }

        /// <summary>
        /// Gets the icon as an image, or null when the shell gave none.
        /// </summary>
        public ImageSource GetSmallIconSource()
        {
            if (this.iconHandle == IntPtr.Zero)
            {
                return null;
            }
            var source = Imaging.CreateBitmapSourceFromHIcon(this.iconHandle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            source.Freeze();
            return source;
        }

        public void Dispose()
        {
            if (this.iconHandle != IntPtr.Zero)
            {
                DestroyIcon(this.iconHandle);
                this.iconHandle = IntPtr.Zero;
            }
        }

        [DllImport("user32.dll")]
        private static extern bool DestroyIcon(IntPtr handle);
    }
}
