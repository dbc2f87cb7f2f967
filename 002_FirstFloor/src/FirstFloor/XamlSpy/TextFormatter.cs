using System;
using System.Globalization;
using System.Text;

namespace FirstFloor.XamlSpy
{
    /// <summary>
    /// Provides helper methods for text formatting.
    /// </summary>
    internal static class TextFormatter
    {
        public static string Format(string value, params object[] args)
        {
            try
            {
                // The invariant culture makes numbers format the same on every machine.
                return String.Format(CultureInfo.InvariantCulture, value, args);
            }
            catch (FormatException)
            {
                // A malformed template such as "{x}" comes back unformatted instead of throwing. A
                // null template is not caught here.
                return value;
            }
        }

        public static Uri FormatRelativeUri(string value, params object[] o)
        {
            return new Uri(Format(value, o), UriKind.Relative);
        }

        /// <summary>
        /// Formats the quantity and the given singular form of a noun.
        /// For example, instead of "0 products", the resulting string will be "0 product".
        /// </summary>
        /// <param name="quantity">The quantity.</param>
        /// <param name="singular">The noun in singular form.</param>
        /// <returns>The formatted string containing the quantity and the noun.</returns>
        public static string FormatQuantity(int quantity, string singular)
        {
            // The plural is the singular plus "s", so irregular nouns need the three-argument
            // overload.
            return FormatQuantity(quantity, singular, singular + "s");
        }

        /// <summary>
        /// Formats the quantity and the given singular form of a noun.
        /// For example, instead of "0 products", the resulting string will be "0 product".
        /// </summary>
        /// <param name="quantity">The quantity.</param>
        /// <param name="singular">The noun in singular form.</param>
        /// <param name="plural">The noun in the plural form.</param>
        /// <returns>The formatted string containing the quantity and the noun.</returns>
        public static string FormatQuantity(int quantity, string singular, string plural)
        {
            // Only a quantity of exactly 1 takes the singular: 1 gives "1 product", while 0 and -1
            // give "0 products" and "-1 products".
            return String.Format(CultureInfo.InvariantCulture, "{0} {1}", quantity, quantity == 1 ? singular : plural);
        }

        /// <summary>
        /// Formats the given byte array as a continuous string of hex values, where each byte is prefixed with x (as in 0x).
        /// </summary>
        /// <param name="data">An array where the values will be formatted.</param>
        /// <returns>A string containing a continuous list of hex values.</returns>
        public static string FormatByteArray(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("data");
            var value = new StringBuilder();
            foreach (byte datum in data)
                value.AppendFormat(CultureInfo.InvariantCulture, "{0:x2}", datum);
            return value.ToString();
        }

        /// <summary>
        /// Trims the given multi-line text into single line, keeping only
        /// the first line and append ".." if the content contains multiple lines.
        /// </summary>
        /// <param name="value">The value to trim.</param>
        /// <param name="maxLength">The maximum length of the text.</param>
        /// <returns>The trimmed single-line string.</returns>
        public static string TrimSingleLine(string value, int maxLength = Int32.MaxValue)
        {
            if (value == null)
                throw new ArgumentNullException("value");
            // Cuts at the first line break of either kind, then trims. "  abc\r\ndef" with
            // maxLength 2 becomes "abc", then "ab..".
            int j = value.IndexOfAny(new[] { '\n', '\r' });
            if (j != -1)
                value = value.Substring(0, j);
            value = value.Trim();
            // The ".." marks length truncation only, so the result can be maxLength + 2 characters
            // long. A negative maxLength makes Substring throw.
            if (value.Length > maxLength)
                value = value.Substring(0, maxLength) + "..";
            return value;
        }
    }
}
