/*
 * Parses decimals in float style with the settings' culture; null text gives zero.
 */
using System.Globalization;

namespace FirstFloor.XamlSpy.Converters
{
	internal class DecimalConverter : FloatConverter<decimal>
	{
		protected override decimal FromString (string value, Settings settings)
		{
			if (value == null)
				return decimal.Zero;

			return decimal.Parse(value, NumberStyles.Float, settings.CultureInfo);
		}
	}
}
