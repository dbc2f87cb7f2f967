/*
 * Parses sbytes in the detected base, and uses the culture only for decimal text.
 */
using System;

namespace FirstFloor.XamlSpy.Converters
{
	internal class SByteConverter : IntegerConverter<sbyte>
	{
		protected override sbyte FromString (string value, int fromBase, Settings settings)
		{
			if (fromBase == 10)
				return Convert.ToSByte(value, settings.CultureInfo);
			return Convert.ToSByte(value, fromBase);
		}
	}
}
