/*
 * Builds URIs from text that may be relative or absolute. Empty text gives an empty relative URI,
 * and null stays null.
 */
using System;

namespace FirstFloor.XamlSpy.Converters
{
	internal class UriConverter : Converter<Uri>
	{
		protected override Uri FromString (string value, Settings settings)
		{
			if (value == null)
				return null;
			if (value == string.Empty)
				return new Uri(string.Empty, UriKind.Relative);

			return new Uri(value, UriKind.RelativeOrAbsolute);
		}

		protected override string ToString (Uri value, Settings settings)
		{
			return value.ToString();
		}
	}
}
