/*
 * Converts ushort values to and from text, with one parser that reads digits in a given radix and
 * one that reads culture-formatted integers.
 */
using System;
using System.Globalization;

namespace FirstFloor.XamlSpy.ComponentModel
{
	internal class UInt16Converter : NumberConverterBase<ushort>
	{
		public UInt16Converter() : base(true)
		{
		}

		protected override ushort FromString(string value, int radix)
		{
			// Parses the digits in the given radix.
			return Convert.ToUInt16(value, radix);
		}

		protected override ushort FromString(string value, NumberFormatInfo format)
		{
			// Text outside 0..65535, such as "70000", throws OverflowException.
			return ushort.Parse(value, NumberStyles.Integer, format);
		}

		protected override string ToString(ushort value, NumberFormatInfo format)
		{
			return value.ToString("G", format);
		}
	}
}
