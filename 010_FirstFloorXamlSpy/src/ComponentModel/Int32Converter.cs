/*
 * Converts int values. Base 10 text is parsed with NumberStyles.Integer, and a radix overload
 * reads other bases through Convert.ToInt32.
 */
using System;
using System.Globalization;

namespace FirstFloor.XamlSpy.ComponentModel
{
    class Int32Converter : NumberConverterBase<int>
    {
        public Int32Converter()
            : base(true)
        {
        }

        protected override int FromString(string value, int radix)
        {
            // Only bases 2, 8, 10 and 16 are accepted; "80000000" with radix 16 gives
            // int.MinValue, because the digits are read as a 32-bit pattern.
            return Convert.ToInt32(value, radix);
        }

        protected override int FromString(string value, NumberFormatInfo format)
        {
            return int.Parse(value, NumberStyles.Integer, format);
        }

        protected override string ToString(int value, NumberFormatInfo format)
        {
            return value.ToString("G", format);
        }
    }
}
