/*
 * Base for converters whose values are written as separated lists. Each element is handled by a
 * value converter that the subclass supplies. FromCollectionString splits text and converts each
 * piece, and ToCollectionString joins the converted elements. Both use a separator chosen from the
 * culture so that it cannot clash with the decimal point.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace FirstFloor.XamlSpy.Converters
{
	internal abstract class CollectionConverter<TCollection, TValue> : Converter<TCollection>
	{
		private IConverter<TValue> valueConverter;

		protected CollectionConverter (IConverter<TValue> valueConverter)
		{
			this.valueConverter = valueConverter;
		}

		/// <summary>
		/// Null text gives null. When count is set, any other number of parts throws a
		/// FormatException.
		/// </summary>
		protected TValue[] FromCollectionString (string value, Settings settings, int? count = null)
		{
			if (value == null)
				return null;

			var components = value.Split(GetNumericListSeparator(settings));
			if (count != null && count.Value != components.Length)
				throw CreateInvalidValueFormatException(value);

			var values = new TValue[components.Length];
			for (var i = 0; i < values.Length; i++)
				values[i] = valueConverter.ConvertFromString(components[i], settings);

			return values;
		}

		protected string ToCollectionString (IEnumerable<TValue> values, Settings settings)
		{
			var separator = GetNumericListSeparator(settings);

			var sb = new StringBuilder();
			foreach (var value in values) {
				if (sb.Length > 0)
					sb.Append(separator);

				sb.Append(valueConverter.ConvertToString(value, settings));
			}
			return sb.ToString();
		}

		/// <summary>
		/// A comma is used by default. Where the decimal separator starts with a comma, as in
		/// "1,5", a semicolon is used instead, so "1,5;2" splits into two values.
		/// </summary>
		private static char GetNumericListSeparator (Settings settings)
		{
			var sep = ',';

			var info = settings.CultureInfo.NumberFormat;
			if (info.NumberDecimalSeparator != null &&
				(info.NumberDecimalSeparator.Length > 0 && sep == info.NumberDecimalSeparator[0]))
				sep = ';';

			return sep;
		}
	}
}
