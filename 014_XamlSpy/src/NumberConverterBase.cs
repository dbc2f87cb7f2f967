using System.Globalization;

/// <summary>
/// Numbers as invariant text. A converter built with parseWithStyles reads text through
/// ConvertFromString(text, styles), the others through ParseWithFormat.
/// </summary>
abstract class NumberConverterBase<T> : ValueConverter<T>
{
    private readonly bool parseWithStyles;

    protected NumberConverterBase(bool parseWithStyles)
    {
        this.parseWithStyles = parseWithStyles;
    }

    protected abstract T ConvertFromString(string text, int styles);

    protected abstract T ParseWithFormat(string text, NumberFormatInfo format);

    protected abstract string FormatWithFormat(T value, NumberFormatInfo format);

    public override T ConvertFromString(string text)
    {
        return parseWithStyles ? ConvertFromString(text, (int)NumberStyles.Float) : ParseWithFormat(text, NumberFormatInfo.InvariantInfo);
    }

    public override string ConvertToString(T value)
    {
        return FormatWithFormat(value, NumberFormatInfo.InvariantInfo);
    }
}

/// <summary>
/// Time spans in the invariant "[-][d.]hh:mm:ss[.fffffff]" form.
/// </summary>
internal sealed class TimeSpanConverter : ValueConverter<System.TimeSpan>
{
    public override System.TimeSpan ConvertFromString(string text)
    {
        return System.TimeSpan.Parse(text, CultureInfo.InvariantCulture);
    }

    public override string ConvertToString(System.TimeSpan value)
    {
        return value.ToString("c", CultureInfo.InvariantCulture);
    }
}
