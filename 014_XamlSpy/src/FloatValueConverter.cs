/*
 * Converts float values to and from text for the NumberConverterBase pipeline. It parses with the
 * invariant culture or a supplied NumberFormatInfo, and formats with a format string read from
 * ResourceStringDecoder.
 */
using System;
using System.Globalization;

internal sealed class FloatValueConverter : NumberConverterBase<float>
{
	public FloatValueConverter()
		: base(true)
	{
	}

	/// <summary>
	/// The styles argument is ignored, and parsing here uses only the invariant culture.
	/// </summary>
	protected override float ConvertFromString(string value, int styles)
	{
		return Convert.ToSingle(value, CultureInfo.InvariantCulture);
	}

	protected override float ParseWithFormat(string value, NumberFormatInfo f)
	{
		return float.Parse(value, NumberStyles.Float, f);
	}

	protected override string FormatWithFormat(float value, NumberFormatInfo num)
	{
		return value.ToString(ResourceStringDecoder.GetString(-1878154454), num);
	}
}
