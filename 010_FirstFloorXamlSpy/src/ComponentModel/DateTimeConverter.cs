/*
 * Parses and formats DateTime values with the invariant culture in both directions, so the text
 * does not depend on the current culture.
 */
using System;
using System.Globalization;

namespace FirstFloor.XamlSpy.ComponentModel
{
    class DateTimeConverter : ConverterBase<DateTime>
    {
        public override DateTime FromString(string value)
        {
            return DateTime.Parse(value, CultureInfo.InvariantCulture);
        }

        public override string ToString(DateTime value)
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }
    }
}
