/*
 * Converts short values. Base 10 text is parsed with NumberStyles.Integer, which allows
 * surrounding white space and a leading sign but no decimal point; out-of-range text throws
 * OverflowException.
 */
using System;
using System.Globalization;

namespace FirstFloor.XamlSpy.ComponentModel
{
    class Int16Converter : NumberConverterBase<short>
    {
        public Int16Converter()
            : base(true)
        {
        }

        protected override short FromString(string value, int radix)
        {
            // For bases 2, 8 and 16 the digits are read as a bit pattern: "FFFF" with radix 16
            // gives -1.
            return Convert.ToInt16(value, radix);
        }

        protected override short FromString(string value, NumberFormatInfo format)
        {
            return short.Parse(value, NumberStyles.Integer, format);
        }

        protected override string ToString(short value, NumberFormatInfo format)
        {
            return value.ToString("G", format);
        }
    }
}
