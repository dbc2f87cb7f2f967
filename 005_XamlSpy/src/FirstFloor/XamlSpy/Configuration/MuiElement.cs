/*
 * Holds appearance settings, defaulting to the accent colour RGB 0x33, 0x99, 0xFF, the "Light"
 * theme and normal-size font.
 */
using System.Windows.Media;

namespace FirstFloor.XamlSpy.Configuration
{
    public class MuiElement
    {
        public MuiElement()
        {
            AccentColor = Color.FromRgb(0x33, 0x99, 0xff);
            Theme = "Light";
            UseSmallFont = false;
        }

        public Color AccentColor { get; set; }

        public string Theme { get; set; }

        public bool UseSmallFont { get; set; }
    }
}
