/*
 * Parses longs in base 10 with the culture, or in base 16 when IntegerConverter found a prefix.
 */
using System;

namespace FirstFloor.XamlSpy.Converters
{
	internal class Int64Converter : IntegerConverter<long>
	{
		protected override long FromString (string value, int fromBase, Settings settings)
		{
			if (fromBase == 10)
				return Convert.ToInt64(value, settings.CultureInfo);
			return Convert.ToInt64(value, fromBase);
		}
	}
}
