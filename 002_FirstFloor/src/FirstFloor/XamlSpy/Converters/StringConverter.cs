/*
 * Passes strings through unchanged in both directions, so null stays null and no culture applies.
 */
using System;

namespace FirstFloor.XamlSpy.Converters
{
	internal class StringConverter : Converter<string>
	{
		protected override string FromString (string value, Settings settings)
		{
			return value;
		}

		protected override string ToString (string value, Settings settings)
		{
			return value;
		}
	}
}
