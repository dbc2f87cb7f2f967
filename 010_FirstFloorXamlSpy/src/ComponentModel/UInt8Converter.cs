/*
 * Parses and formats numbers using the invariant culture, with an optional hexadecimal input
 * syntax. ByteConverter is the byte implementation and has hex turned on. The sealed FromString
 * trims its input and dispatches to either the radix overload or the NumberFormatInfo overload
 * that subclasses implement. Formatting always uses the invariant format.
 */
using System;
using System.Globalization;

namespace FirstFloor.XamlSpy.ComponentModel
{
    internal abstract class NumberConverterBase<T> : ConverterBase<T>
    {
        private static NumberFormatInfo InvariantNumberFormat = (NumberFormatInfo)CultureInfo.InvariantCulture.GetFormat(typeof(NumberFormatInfo));

        private bool allowHex;

        protected NumberConverterBase(bool allowHex)
        {
            this.allowHex = allowHex;
        }

        public sealed override T FromString(string value)
        {
            value = value.Trim();
            // A leading '#' selects base 16, so "#FF" parses to 255.
            if ((value.Length > 0) && (allowHex && (value[0] == '#')))
                return this.FromString(value.Substring(1), 16);
        
            // "0x1A" and "&h1A" both parse to 26. A bare "0x" fails the length check and falls
            // through to decimal parsing.
            if ((value.Length > 2) && allowHex && (value.StartsWith("0x", StringComparison.OrdinalIgnoreCase) || value.StartsWith("&h", StringComparison.OrdinalIgnoreCase)))
                return this.FromString(value.Substring(2), 16);

            return this.FromString(value, InvariantNumberFormat);
        }

        public sealed override string ToString(T value)
        {
            return this.ToString(value, InvariantNumberFormat);
        }
        
        protected abstract T FromString(string value, int radix);
        protected abstract T FromString(string value, NumberFormatInfo format);
        
        protected abstract string ToString(T value, NumberFormatInfo format);
    }

    internal class ByteConverter : NumberConverterBase<Byte>
    {
        public ByteConverter()
            : base(true)
        {
        }

        protected override Byte FromString(string value, int radix)
        {
            return Convert.ToByte(value, radix);
        }

        protected override Byte FromString(string value, NumberFormatInfo format)
        {
            // Integer style allows surrounding whitespace and a leading sign. Values outside 0 to
            // 255 raise an OverflowException from Byte.Parse.
            return Byte.Parse(value, NumberStyles.Integer, format);
        }

        protected override string ToString(Byte value, NumberFormatInfo format)
        {
            // "G" writes plain decimal digits, such as 255, so output never uses the hex forms
            // accepted on input.
            return value.ToString("G", format);
        }
    }
}
