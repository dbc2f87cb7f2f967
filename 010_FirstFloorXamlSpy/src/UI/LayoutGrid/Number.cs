/*
 * Parses one term of a position expression. Surrounding spaces are trimmed, and a trailing '%'
 * marks the term as a percentage and is removed. The rest is read with invariant-culture float
 * rules, so " 12.5% " gives 12.5 Percentage while "12,5" throws ArgumentException. Anything
 * without '%' is a pixel value.
 */
using System;
using System.Globalization;

namespace FirstFloor.XamlSpy.UI.LayoutGrid
{
    internal struct Number
    {
        public double Value { get; set; }
        public NumberUnit Unit { get; set; }

        public static Number Parse(string value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            value = value.Trim();

            NumberUnit unit = NumberUnit.Pixel;
            if (value.EndsWith("%"))
            {
                unit = NumberUnit.Percentage;
                value = value.Substring(0, value.Length - 1);
            }

            double number;
            if (Double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
            {
                return new Number() { Value = number, Unit = unit };
            }

            throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Value '{0}' is not a valid number", value));
        }
    }
}
