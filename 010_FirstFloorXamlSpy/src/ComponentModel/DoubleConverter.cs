/*
 * Converts double values through NumberConverterBase, parsing with NumberStyles.Float; it passes
 * false to the base, and its radix overload throws.
 */
using System.Globalization;

namespace FirstFloor.XamlSpy.ComponentModel
{
    class DoubleConverter : NumberConverterBase<double>
    {
        public DoubleConverter()
            : base(false)
        {
        }

        protected override double FromString(string value, int radix)
        {
            throw new System.NotSupportedException();
        }

        protected override double FromString(string value, NumberFormatInfo format)
        {
            return double.Parse(value, NumberStyles.Float, format);
        }

        protected override string ToString(double value, NumberFormatInfo format)
        {
            // Rounds to at most three decimals: 3.14159 becomes "3.142" and 2.0 becomes "2".
            return string.Format(format, "{0:0.###}", value);
        }
    }
}
