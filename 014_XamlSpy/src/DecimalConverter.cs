/*
 * Converts decimals to and from text for NumberConverterBase, which receives false at
 * construction. Parsing uses NumberStyles.Float with the supplied NumberFormatInfo, and the
 * style-code conversion is not supported.
 */
using System;
using System.Globalization;

sealed class DecimalConverter : NumberConverterBase<decimal>
{
    public DecimalConverter()
        : base(false)
    {
    }

    protected override decimal ConvertFromString(string text, int style)
    {
        throw new NotSupportedException();
    }

    protected override decimal ParseWithFormat(string text, NumberFormatInfo format)
    {
        return decimal.Parse(text, NumberStyles.Float, format);
    }

    protected override string FormatWithFormat(decimal value, NumberFormatInfo format)
    {
        return string.Format(format, ResourceStringDecoder.GetString(-1878153573), value);
    }
}
