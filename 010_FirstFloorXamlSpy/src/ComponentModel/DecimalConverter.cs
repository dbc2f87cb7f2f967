/*
 * Converts decimal values through NumberConverterBase, parsing with NumberStyles.Float, which
 * allows a sign, a decimal point and an exponent.
 */
using System.Globalization;

namespace FirstFloor.XamlSpy.ComponentModel
{
    class DecimalConverter : NumberConverterBase<decimal>
    {
        public DecimalConverter()
            : base(false)
        {
        }

        /// <summary>
        /// Unlike the integer converters, this one passes false to the base and does not parse with
        /// a radix.
        /// </summary>
        protected override decimal FromString(string value, int radix)
        {
            throw new System.NotSupportedException();
        }

        protected override decimal FromString(string value, NumberFormatInfo format)
        {
            return decimal.Parse(value, NumberStyles.Float, format);
        }

        protected override string ToString(decimal value, NumberFormatInfo format)
        {
            // Keeps at most three decimals and drops trailing zeros: 1.23456 becomes "1.235" and
            // 2.50 becomes "2.5".
            return string.Format(format, "{0:0.###}", value);
        }
    }
}
