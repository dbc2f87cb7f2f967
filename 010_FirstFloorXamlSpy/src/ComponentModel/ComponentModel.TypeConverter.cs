/*
 * Declares the contract for converting values to and from strings, with optional standard values
 * and Try methods that report success.
 */
namespace FirstFloor.XamlSpy.ComponentModel
{
    interface IConverter
    {
        string[] StandardValues { get; }
        bool StandardValuesExclusive { get; }
        bool CanConvertToString { get; }
        bool CanConvertFromString { get; }
        bool TryConvertToString(object value, out string result);
        bool TryConvertFromString(string value, out object result);
    }
}
