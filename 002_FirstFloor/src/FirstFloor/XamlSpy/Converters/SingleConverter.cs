/*
 * Parses floats in float style with the settings' culture, and null text yields zero.
 */
using System.Globalization;

namespace FirstFloor.XamlSpy.Converters
{
	internal class SingleConverter : FloatConverter<float>
	{
		protected override float FromString (string value, Settings settings)
		{
			if (value == null)
				return 0;

			return float.Parse(value, NumberStyles.Float, settings.CultureInfo);
		}
	}
}
