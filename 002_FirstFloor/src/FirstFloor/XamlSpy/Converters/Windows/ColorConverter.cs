/*
 * Parses colors by having ObjectBuilder create a SolidColorBrush with the text as its Color and
 * then reading the brush's color. Empty text and build failures become FormatExceptions.
 */
using System;
using System.Windows.Media;

namespace FirstFloor.XamlSpy.Converters.Windows
{
	internal class ColorConverter : Converter<System.Windows.Media.Color>
	{
		protected override Color FromString (string value, Settings settings)
		{
			if (value == null)
				return default(Color);

			if (value.Length == 0)
				throw CreateInvalidValueFormatException(value);

			try {
				return ObjectBuilder.CreateInstance<SolidColorBrush>("Color", value).Color;
			}
			catch (ObjectBuildException ex) {
				throw CreateInvalidValueFormatException(value, ex);
			}
		}

		protected override string ToString (Color value, Settings settings)
		{
			// Packs the channels into one ARGB uint before applying ColorFormat; for example,
			// opaque red with A=255 and R=255 gives 0xFFFF0000.
			var number = ((uint)value.A << 24) | ((uint)value.R << 16) | ((uint)value.G << 8) | (value.B);
			return string.Format(settings.CultureInfo, settings.ColorFormat, number);
		}
	}
}
