/*
 * Converts ulong values to and from text, either as digits in a radix or as integers in a given
 * number format.
 */
using System;
using System.Globalization;

namespace FirstFloor.XamlSpy.ComponentModel
{
	internal class UInt64Converter : NumberConverterBase<ulong>
	{
		public UInt64Converter() : base(true)
		{
		}

		protected override ulong FromString(string value, int radix)
		{
			// Parses the value in the given radix.
			return Convert.ToUInt64(value, radix);
		}

		protected override ulong FromString(string value, NumberFormatInfo format)
		{
			// NumberStyles.Integer allows surrounding white space and a leading sign, but no
			// decimal point or group separators.
			return ulong.Parse(value, NumberStyles.Integer, format);
		}

		protected override string ToString(ulong value, NumberFormatInfo format)
		{
			return value.ToString("G", format);
		}
	}
}
