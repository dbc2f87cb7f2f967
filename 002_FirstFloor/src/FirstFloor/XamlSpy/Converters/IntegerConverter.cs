/*
 * Holds the integer logic that the subclasses share: formatting with IntegerFormat, and parsing
 * that trims the text and detects a hex prefix before passing the digits and base to each
 * subclass's FromString.
 */
using System;

namespace FirstFloor.XamlSpy.Converters
{
	internal abstract class IntegerConverter<T> : Converter<T>
	{
		protected abstract T FromString (string value, int fromBase, Settings settings);

		protected sealed override string ToString (T value, Settings settings)
		{
			return string.Format(settings.CultureInfo, settings.IntegerFormat, value);
		}

		protected sealed override T FromString (string value, Settings settings)
		{
			if (value == null)
				return default(T);

			int fromBase = 10;
			if (value != null) {
				value = value.Trim();
				// "#1F", "0x1F" and "&h1F" all strip to "1F" and parse in base 16, giving 31. A
				// bare "0x" is too short for a prefix, so it stays base 10.
				if (value.Length > 0 && value[0] == '#') {
					value = value.Substring(1);
					fromBase = 16;
				}
				else {
					if (value.Length > 2 && (value.StartsWith("0x", StringComparison.OrdinalIgnoreCase) || value.StartsWith("&h", StringComparison.OrdinalIgnoreCase))) {
						value = value.Substring(2);
						fromBase = 16;
					}
				}
			}

			return FromString(value, fromBase, settings);
		}
	}
}
