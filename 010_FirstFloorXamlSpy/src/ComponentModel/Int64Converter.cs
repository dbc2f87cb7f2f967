/*
 * Converts long values. Base 10 text is parsed with NumberStyles.Integer, and a radix overload
 * reads other bases through Convert.ToInt64.
 */
using System;
using System.Globalization;

namespace FirstFloor.XamlSpy.ComponentModel
{
    class Int64Converter : NumberConverterBase<long>
    {
        public Int64Converter()
            : base(true)
        {
        }

        protected override long FromString(string value, int radix)
        {
            // Only bases 2, 8, 10 and 16 are accepted; "FFFFFFFFFFFFFFFF" with radix 16 gives -1.
            return Convert.ToInt64(value, radix);
        }

        protected override long FromString(string value, NumberFormatInfo format)
        {
            return long.Parse(value, NumberStyles.Integer, format);
        }

        protected override string ToString(long value, NumberFormatInfo format)
        {
            return value.ToString("G", format);
        }
    }
}
