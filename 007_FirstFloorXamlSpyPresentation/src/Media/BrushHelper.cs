using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace FirstFloor.XamlSpy.Presentation.Media
{
    /// <summary>
    /// Brushes of the tool windows.
    /// </summary>
    public static class BrushHelper
    {
        /// <summary>
        /// Creates the watermark of a tool window's background: a faint "unlicensed" tiled over it.
        /// No licence file is accepted in this build (README), so the watermark always shows.
        /// </summary>
        public static Brush CreateWatermark()
        {
            var text = new TextBlock { Text = "unlicensed", FontSize = 14, Foreground = Brushes.Gray, Opacity = .15 };

            return new VisualBrush(text)
            {
                TileMode = TileMode.Tile,
                Stretch = Stretch.None,
                Viewport = new Rect(0, 0, 160, 80),
                ViewportUnits = BrushMappingMode.Absolute
            };
        }
    }
}
