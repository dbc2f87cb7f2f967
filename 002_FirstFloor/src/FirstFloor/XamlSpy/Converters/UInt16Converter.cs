/*
 * Parses unsigned shorts in the detected base, and uses the culture only when that base is ten.
 */
using System;

namespace FirstFloor.XamlSpy.Converters
{
	internal class UInt16Converter : IntegerConverter<ushort>
	{
		protected override ushort FromString (string value, int fromBase, Settings settings)
		{
			if (fromBase == 10)
				return Convert.ToUInt16(value, settings.CultureInfo);
			return Convert.ToUInt16(value, fromBase);
		}
	}
}
