/*
 * Formats floating-point values for subclasses with the culture and FloatFormat; each subclass
 * parses on its own.
 */
using System;
using System.Globalization;

namespace FirstFloor.XamlSpy.Converters
{
	internal abstract class FloatConverter<T> : Converter<T>
	{
		protected sealed override string ToString (T value, Settings settings)
		{
			return string.Format(settings.CultureInfo, settings.FloatFormat, value);
		}
	}
}
