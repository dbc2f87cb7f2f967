/*
 * Creates WinRT colors directly from channel bytes, and solid brushes by parsing a color string as
 * XAML.
 */
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Imaging;

namespace FirstFloor.XamlSpy
{
    public static class ColorHelper
    {
        public static Windows.UI.Color FromArgb(byte a, byte r, byte g, byte b)
        {
            return Windows.UI.Color.FromArgb(a, r, g, b);
        }

        public static SolidColorBrush ParseSolidColorBrush(string color)
        {
            // The color string fills the {0} Color attribute of a one-element snippet; a loaded
            // object that is not a SolidColorBrush makes the cast throw.
            return (SolidColorBrush)XamlReaderEx.LoadXaml("<SolidColorBrush Color='{0}' xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' />", color);
        }
    }
}
