/*
 * Converts uint values to and from text, either as digits in a radix or as integers in a given
 * number format.
 */
using System;
using System.Globalization;

namespace FirstFloor.XamlSpy.ComponentModel
{
	internal class UInt32Converter : NumberConverterBase<uint>
	{
		public UInt32Converter() : base(true)
		{
		}

		/// <summary>
		/// Convert.ToUInt32 accepts only radix 2, 8, 10 or 16 and throws ArgumentException for any
		/// other.
		/// </summary>
		protected override uint FromString(string value, int radix)
		{
			// Parses the value in the given radix.
			return Convert.ToUInt32(value, radix);
		}

		protected override uint FromString(string value, NumberFormatInfo format)
		{
			return uint.Parse(value, NumberStyles.Integer, format);
		}

		protected override string ToString(uint value, NumberFormatInfo format)
		{
			return value.ToString("G", format);
		}
	}
}
