/*
 * Parses time spans with the settings' culture, with null giving zero, and formats them with the
 * configured TimeSpanFormat pattern.
 */
using System;

namespace FirstFloor.XamlSpy.Converters
{
	internal class TimeSpanConverter : Converter<TimeSpan>
	{
		protected override TimeSpan FromString (string value, Settings settings)
		{
			if (value == null)
				return TimeSpan.Zero;

			return TimeSpan.Parse(value, settings.CultureInfo);
		}

		protected override string ToString (TimeSpan value, Settings settings)
		{
			return string.Format(settings.CultureInfo, settings.TimeSpanFormat, value);
		}
	}
}
