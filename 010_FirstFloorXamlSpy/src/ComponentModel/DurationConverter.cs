/*
 * Converts Duration values, handling Automatic and Forever by name and handing the time span form
 * to a TimeSpanConverter created for each call.
 */
using System.Globalization;
using Windows.UI.Xaml;

namespace FirstFloor.XamlSpy.ComponentModel
{
    class DurationConverter : ConverterBase<Duration>
    {
        public override Duration FromString(string value)
        {
            // Both names match case-insensitively, so "forever" gives Duration.Forever.
            if ("Automatic".Equals(value, System.StringComparison.OrdinalIgnoreCase))
            {
                return Duration.Automatic;
            }

            if ("Forever".Equals(value, System.StringComparison.OrdinalIgnoreCase))
            {
                return Duration.Forever;
            }

            // The parsed TimeSpan is wrapped as is, and parse errors come from TimeSpanConverter.
            var converter = new TimeSpanConverter();
            return new Duration(converter.FromString(value));
        }

        public override string ToString(Duration value)
        {
            if (value == Duration.Automatic)
            {
                return "Automatic";
            }

            if (value == Duration.Forever)
            {
                return "Forever";
            }

            // Any other Duration without a time span cannot be written and throws.
            if (!value.HasTimeSpan)
            {
                throw new System.ArgumentException(string.Format(CultureInfo.InvariantCulture, "Invalid Duration value '{0}'", value));
            }

            var converter = new TimeSpanConverter();
            return converter.ToString(value.TimeSpan);
        }
    }
}
