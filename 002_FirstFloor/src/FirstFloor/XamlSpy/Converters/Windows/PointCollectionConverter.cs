using System;
using System.Text;
using System.Windows;
using System.Windows.Media;

namespace FirstFloor.XamlSpy.Converters.Windows
{
    /// <summary>
    /// Converts a whitespace-separated list of points, each parsed by PointConverter.
    /// </summary>
    internal class PointCollectionConverter : Converter<PointCollection>
    {
        private IConverter<Point> converter = new PointConverter();

        /// <summary>
        /// Converts the string to the specified type.
        /// </summary>
        /// <param name="value">The XML string.</param>
        /// <param name="settings">The settings.</param>
        /// <returns>
        /// Converted value.
        /// </returns>
        protected override PointCollection FromString(string value, Settings settings)
        {
            // Null input gives a null collection, not an empty one.
            if (value == null) return null;

            const char Separator = ',';
            const char SeparatorPointSize = ';'; // separator in PointSize

            var separators = new[] { Separator, SeparatorPointSize };
            // Points are split on spaces and tabs, and runs of blanks collapse.
            string[] split = value.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            var result = new PointCollection();
            for (int i = 0; i < split.Length; i++)
            {
                string item = split[i];
                // Tokens are joined until one holds an inner separator. This lets "1, 2 3 ,4"
                // regroup into "1,2" and "3,4". A token lacking a separator at the end of the
                // input is passed on as it is.
                while (i < split.Length - 1)
                {
                    int idx = item.IndexOfAny(separators);
                    if (idx != -1 && idx != item.Length - 1) break;

                    // separator missing or space after separator
                    string next = split[++i];
                    if (idx == -1 && next.IndexOfAny(separators) != 0) item += Separator;
                    item += next;
                }
                result.Add(converter.ConvertFromString(item, settings));
            }
            return result;
        }

        /// <summary>
        /// Converts an object to a string. By default calls ToString() on the object (if not null)
        /// </summary>
        /// <param name="value">The object to convert</param>
        /// <param name="settings">The settings.</param>
        /// <returns>
        /// String representation of the value.
        /// </returns>
        protected override string ToString(PointCollection value, Settings settings)
        {
            if (value == null) return null;

            var sb = new StringBuilder();
            for (int i = 0; i < value.Count; i++)
            {
                if (i > 0) sb.Append(' ');
                // Points are joined by single spaces, which is the same form FromString splits on.
                sb.AppendFormat(converter.ConvertToString(value[i], settings));
            }

            return sb.ToString();
        }
    }
}
