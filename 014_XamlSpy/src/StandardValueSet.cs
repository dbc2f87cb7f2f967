internal interface StandardValueSet
{
    bool IsSupported();

    bool IsExclusive();

    bool TryConvert(object value, out string text);

    bool TryConvert(string text, out object value);
}
