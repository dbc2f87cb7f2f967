/*
 * Parses doubles in float style with the settings' culture, and null text yields zero.
 */
using System.Globalization;

namespace FirstFloor.XamlSpy.Converters
{
	internal class DoubleConverter : FloatConverter<double>
	{
		protected override double FromString (string value, Settings settings)
		{
			if (value == null)
				return 0;

			return double.Parse(value, NumberStyles.Float, settings.CultureInfo);
		}
	}
}
