/*
 * Converts Duration values. The keywords Automatic and Forever, matched without regard to case,
 * map to the special durations, and any other text is treated as a TimeSpan. The TimeSpan part is
 * handed to the ConverterService from ServiceProvider, so it follows whatever converter that
 * service uses for TimeSpan.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using FirstFloor.XamlSpy.Services;

namespace FirstFloor.XamlSpy.Converters.Windows
{
	internal class DurationConverter : Converter<Duration>
	{
		private const string Automatic = "Automatic";
		private const string Forever = "Forever";

		protected override Duration FromString (string value, Settings settings)
		{
			if (value == null)
				return default(Duration);

			if (value.Equals(Automatic, StringComparison.OrdinalIgnoreCase))
				return Duration.Automatic;
			if (value.Equals(Forever, StringComparison.OrdinalIgnoreCase))
				return Duration.Forever;

			// Text that is not a keyword, such as "0:0:2", is parsed by the service as a TimeSpan
			// and wrapped in a Duration.
			return new Duration(ServiceProvider.GetService<ConverterService>().ConvertFromString<TimeSpan>(value, settings));
		}

		protected override string ToString (Duration value, Settings settings)
		{
			if (value == Duration.Automatic)
				return Automatic;
			if (value == Duration.Forever)
				return Forever;

			if (!value.HasTimeSpan)
				throw CreateInvalidValueFormatException("[duration]");

			return ServiceProvider.GetService<ConverterService>().ConvertToString((object)value.TimeSpan, settings);
		}

		public override IEnumerable<string> StandardValues {
			get {
				yield return Automatic;
				yield return Forever;
			}
		}

		/// <summary>
		/// The list is not exclusive: the keywords are suggestions, and any time-span text is
		/// accepted as well.
		/// </summary>
		public override bool StandardValuesExclusive {
			get {
				return false;
			}
		}
	}
}
