/*
 * Parses and formats TimeSpan with invariant culture; "G" output always includes days and seven
 * fractional digits, e.g. 90 seconds becomes "0:00:01:30.0000000".
 */
using System;
using System.Globalization;

namespace FirstFloor.XamlSpy.ComponentModel
{
	internal class TimeSpanConverter : ConverterBase<TimeSpan>
	{
		public override TimeSpan FromString(string value)
		{
			return TimeSpan.Parse(value, CultureInfo.InvariantCulture);
		}

		public override string ToString(TimeSpan value)
		{
			return value.ToString("G", CultureInfo.InvariantCulture);
		}
	}
}
