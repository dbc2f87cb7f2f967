/*
 * Converts Color values to and from text. Parsing goes through ColorHelper's brush parser, and
 * formatting writes #AARRGGBB in uppercase hex, so opaque red becomes #FFFF0000.
 */
using System.Globalization;
using Windows.UI;
using Windows.UI.Xaml.Media;

namespace FirstFloor.XamlSpy.ComponentModel
{
    internal class ColorConverter : ConverterBase<Color>
    {
        public override Color FromString(string value)
        {
            var b = ColorHelper.ParseSolidColorBrush(value);
            return b.Color;
        }
    
        public override string ToString(Color value)
        {
            return string.Format(CultureInfo.InvariantCulture, "#{0:X2}{1:X2}{2:X2}{3:X2}", value.A, value.R, value.G, value.B);
        }
    }
}
