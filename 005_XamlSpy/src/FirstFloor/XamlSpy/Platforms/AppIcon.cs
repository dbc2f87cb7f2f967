using System.Windows.Media;

namespace FirstFloor.XamlSpy.Platforms {
    /// <summary>
    /// An app's icon: its image file's bytes and the color behind it.
    /// </summary>
    public class AppIcon {
        public byte[] IconData { get; set; }

        public Color IconBackground { get; set; }

        /// <summary>
        /// Null where the app has no icon.
        /// </summary>
        public static AppIcon CreateFromIconData(byte[] iconData) {
            return iconData == null ? null : new AppIcon { IconData = iconData, IconBackground = Colors.Transparent };
        }
    }
}
