using System;
using System.Globalization;

namespace FirstFloor.XamlSpy.Text
{
    /// <summary>
    /// The public name that the build tasks and the desktop side call: it hands on to 002's
    /// TextFormatter, which this assembly compiles by link.
    /// </summary>
    public static class TextFormatter
    {
        public static string Format(string value, params object[] args)
        {
            return FirstFloor.XamlSpy.TextFormatter.Format(value, args);
        }

        public static string FormatQuantity(int quantity, string singular, string plural)
        {
            return FirstFloor.XamlSpy.TextFormatter.FormatQuantity(quantity, singular, plural);
        }

        public static string TrimSingleLine(string value, int maxLength = int.MaxValue)
        {
            return FirstFloor.XamlSpy.TextFormatter.TrimSingleLine(value, maxLength);
        }

        /// <summary>
        /// A size in kilobytes, rounded up as Explorer shows it ("13 KB"), with the exact number of
        /// bytes after it where asked for ("13 KB (12,345 bytes)").
        /// </summary>
        public static string FormatKBytes(long bytes, bool includeBytes)
        {
            string text = string.Format(CultureInfo.CurrentCulture, "{0:N0} KB", Math.Ceiling(bytes / 1024.0));
            return includeBytes ? string.Format(CultureInfo.CurrentCulture, "{0} ({1:N0} bytes)", text, bytes) : text;
        }
    }
}
