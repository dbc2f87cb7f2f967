/*
 * Parses unsigned longs in the detected base, and uses the culture only for decimal text.
 */
using System;

namespace FirstFloor.XamlSpy.Converters
{
	internal class UInt64Converter : IntegerConverter<ulong>
	{
		protected override ulong FromString (string value, int fromBase, Settings settings)
		{
			if (fromBase == 10)
				return Convert.ToUInt64(value, settings.CultureInfo);
			return Convert.ToUInt64(value, fromBase);
		}
	}
}
