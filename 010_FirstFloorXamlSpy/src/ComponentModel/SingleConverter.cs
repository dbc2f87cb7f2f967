using System;
using System.Globalization;

namespace FirstFloor.XamlSpy.ComponentModel
{
	internal class SingleConverter : NumberConverterBase<float>
	{
		/// <summary>
		/// Passes true to the number base class, as the other numeric converters here do.
		/// </summary>
		public SingleConverter() : base(true)
		{
		}

		protected override float FromString(string value, int radix)
		{
			// Ignores the radix; parsing always uses the invariant culture.
			return Convert.ToSingle(value, CultureInfo.InvariantCulture);
		}

		protected override float FromString(string value, NumberFormatInfo format)
		{
			// NumberStyles.Float accepts a decimal point and an exponent, so text such as "1.5" parses.
			return float.Parse(value, NumberStyles.Float, format);
		}

		protected override string ToString(float value, NumberFormatInfo format)
		{
			return value.ToString("G", format);
		}
	}
}
