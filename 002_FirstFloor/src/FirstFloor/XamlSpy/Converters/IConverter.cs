using System.Collections.Generic;

namespace FirstFloor.XamlSpy.Converters
{
	/// <summary>
	/// Converts values of one type from and to their text form.
	/// </summary>
	internal interface IConverter
	{
		IEnumerable<string> StandardValues { get; }
		bool StandardValuesExclusive { get; }
		bool CanConvertToString { get; }
		bool CanConvertFromString { get; }
		string ConvertToString (object value, Settings settings = null);
		object ConvertFromString (string value, Settings settings = null);
	}

	/// <summary>
	/// Converts values of type T from and to their text form.
	/// </summary>
	internal interface IConverter<T>
	{
		string ConvertToString (T value, Settings settings);
		T ConvertFromString (string value, Settings settings);
	}
}
