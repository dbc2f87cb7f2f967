/*
 * Parses shorts in the base IntegerConverter detects; decimal text uses the settings' culture.
 */
using System;

namespace FirstFloor.XamlSpy.Converters
{
	internal class Int16Converter : IntegerConverter<short>
	{
		protected override short FromString (string value, int fromBase, Settings settings)
		{
			if (fromBase == 10)
				return Convert.ToInt16(value, settings.CultureInfo);
			return Convert.ToInt16(value, fromBase);
		}
	}
}
