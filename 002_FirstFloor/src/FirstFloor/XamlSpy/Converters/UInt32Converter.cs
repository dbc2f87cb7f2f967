/*
 * Parses unsigned ints in base 10 with the culture, or in base 16 after a hex prefix.
 */
using System;

namespace FirstFloor.XamlSpy.Converters
{
	internal class UInt32Converter : IntegerConverter<uint>
	{
		protected override uint FromString (string value, int fromBase, Settings settings)
		{
			if (fromBase == 10)
				return Convert.ToUInt32(value, settings.CultureInfo);
			return Convert.ToUInt32(value, fromBase);
		}
	}
}
