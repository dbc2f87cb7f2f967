/// <summary>
/// Converts values of the listed type names to and from text through Try methods that report
/// success.
/// </summary>
internal interface StandardValueSet
{
    string[] HandledTypeNames { get; }

    bool SupportsStandardValuesSet { get; }

    bool TryConvertToString(object value, out string text);

    bool TryConvertFromString(string text, out object value);
}
