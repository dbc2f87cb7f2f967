/*
 * Parses GUIDs without culture, with null giving Guid.Empty, and writes them in the hyphenated "D"
 * form.
 */
using System;

namespace FirstFloor.XamlSpy.Converters
{
	internal class GuidConverter : Converter<Guid>
	{
		protected override Guid FromString (string value, Settings settings)
		{
			if (value == null)
				return Guid.Empty;

			return Guid.Parse(value);
		}

		protected override string ToString (Guid value, Settings settings)
		{
			return value.ToString("D");
		}
	}
}
