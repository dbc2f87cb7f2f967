/*
 * Parses dates with the settings' culture and formats them with that culture and the configured
 * DateTimeFormat pattern.
 */
using System;

namespace FirstFloor.XamlSpy.Converters
{
	internal class DateTimeConverter : Converter<DateTime>
	{
		protected override DateTime FromString (string value, Settings settings)
		{
			return Convert.ToDateTime(value, settings.CultureInfo);
		}

		protected override string ToString (DateTime value, Settings settings)
		{
			return string.Format(settings.CultureInfo, settings.DateTimeFormat, value);
		}
	}
}
