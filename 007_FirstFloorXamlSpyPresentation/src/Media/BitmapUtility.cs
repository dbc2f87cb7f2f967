using System;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using FirstFloor.XamlSpy.Platforms;

namespace FirstFloor.XamlSpy.Presentation.Media
{
    /// <summary>
    /// Images of the apps' icons.
    /// </summary>
    public static class BitmapUtility
    {
        /// <summary>
        /// The icon's image; null where there is no icon or its data is no image.
        /// </summary>
        public static ImageSource CreateImage(AppIcon icon)
        {
            if (icon == null || icon.IconData == null)
            {
                return null;
            }
            try
            {
                var image = new BitmapImage();
                image.BeginInit();
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = new MemoryStream(icon.IconData);
                image.EndInit();
                image.Freeze();
                return image;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
