/*
 * Parses bytes in the base that IntegerConverter picks, and applies the culture only to decimal
 * text.
 */
using System;

namespace FirstFloor.XamlSpy.Converters
{
	internal class ByteConverter : IntegerConverter<byte>
	{
		protected override byte FromString (string value, int fromBase, Settings settings)
		{
			if (fromBase == 10)
				return Convert.ToByte(value, settings.CultureInfo);
			return Convert.ToByte(value, fromBase);
		}
	}
}
