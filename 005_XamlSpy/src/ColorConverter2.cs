using System.Globalization;
using System.Windows.Media;
using System.Xml.Linq;

public static class ColorConverter2 {
    /// <summary>
    /// The parameter order is alpha first, even though the method is named FromRgba.
    /// </summary>
    public static Color FromRgba(byte a, byte r, byte g, byte b) {
        return Color.FromArgb(a, r, g, b);
    }

    public static Color FromArgb(uint argb) {
        // The value is split high byte first, so 0x80FF0000 gives A=0x80, R=0xFF, G=0, B=0. Each
        // cast keeps only the low 8 bits after the shift.
        byte alpha = (byte) (argb >> 24);
        byte red = (byte) (argb >> 16);
        byte green = (byte) (argb >> 8);
        byte blue = (byte)argb;
        return Color.FromArgb(alpha, red, green, blue);
    }

    public static uint ToArgb(this Color color) {
        // This is the inverse of FromArgb(uint), so converting back and forth returns the same
        // colour.
        return ((uint) color.A << 24) | ((uint) color.R << 16) | ((uint) color.G << 8) | (color.B);
    }

    public static Color AttributeValue(this XElement element, string name, Color defaultValue)
    {
        XAttribute attribute = element.Attribute(name);

        if (attribute != null)
        {
            // Accepts any string WPF's ColorConverter accepts, such as a named color or a
            // #AARRGGBB value.
            return (Color)ColorConverter.ConvertFromString(attribute.Value);
        }

        return defaultValue;
    }

    public static string ToXmlString(this Color value)
    {
        // Gives the #AARRGGBB form, which AttributeValue reads back.
        return value.ToString(CultureInfo.InvariantCulture);
    }
}
