/*
 * Base for converters whose values are fixed-length or free-length lists of doubles. It splits on
 * commas to parse and joins with ", " to format, and each number goes through a DoubleConverter.
 */
using System;
using Windows.Foundation;
using System.Globalization;
using System.Text;

namespace FirstFloor.XamlSpy.ComponentModel
{
    abstract class DoubleCollectionConverterBase<T> : ConverterBase<T>
    {
        /// <summary>
        /// Static in a generic class, so each closed type T gets its own instance.
        /// </summary>
        static DoubleConverter converter = new DoubleConverter();

        protected double[] FromString(string value, int? count)
        {
            if (value == null)
            {
                return null;
            }

            string[] items = value.Split(new char[] { ',' });
            // A count of null accepts any length; example: "1,2,3" with a count of 6 throws.
            if (count.HasValue && count.Value != items.Length)
            {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "Invalid double collection value '{0}'", value));
            }

            var result = new double[items.Length];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = converter.FromString(items[i]);
            }

            return result;
        }

        protected string ToString(params double[] values)
        {
            // Null gives null, and an empty array gives an empty string.
            if (values == null)
            {
                return null;
            }

            var sb = new StringBuilder();
            double d;
            foreach (var v in values)
            {
				d = (double)v;
				
				if (sb.Length > 0)
                {
                    sb.Append(", ");
                }

                sb.Append(converter.ToString(d));
            }

            return sb.ToString();
        }
    }
}
