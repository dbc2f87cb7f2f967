/*
 * Parses ints in the detected base, and uses the culture only when that base is ten.
 */
using System;

namespace FirstFloor.XamlSpy.Converters
{
	internal class Int32Converter : IntegerConverter<int>
	{
		protected override int FromString (string value, int fromBase, Settings settings)
		{
			if (fromBase == 10)
				return Convert.ToInt32(value, settings.CultureInfo);
			return Convert.ToInt32(value, fromBase);
		}
	}
}
