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

        public static string FormatQuantity(int quantity, string singular)
        {
            return FirstFloor.XamlSpy.TextFormatter.FormatQuantity(quantity, singular);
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

        /// <summary>
        /// Formats a number of bytes in the largest unit that keeps it at 1 or more: "512 bytes",
        /// "1.5 KB", "2.0 MB", "3.1 GB".
        /// </summary>
        public static string FormatBytes(long bytes)
        {
            string[] units = { "KB", "MB", "GB", "TB" };
            if (Math.Abs(bytes) < 1024)
            {
                return FormatQuantity((int)bytes, "byte");
            }
            double value = bytes;
            var unit = -1;
            do
            {
                value /= 1024;
                unit++;
            }
            while (Math.Abs(value) >= 1024 && unit < units.Length - 1);
            return string.Format(CultureInfo.InvariantCulture, "{0:N1} {1}", value, units[unit]);
        }

        /// <summary>
        /// Formats a percentage (0 to 100) with the given number of decimals: "25.5%".
        /// </summary>
        public static string FormatPercentage(double percentage, int decimals)
        {
            return percentage.ToString("F" + decimals, CultureInfo.InvariantCulture) + "%";
        }

        public static string FormatDegrees(double degrees)
        {
            return string.Format(CultureInfo.InvariantCulture, "{0:N1}\u00b0", degrees);
        }

        /// <summary>
        /// Formats a duration as hours, minutes and seconds: "1:05:09", or "2.01:05:09" past a day.
        /// </summary>
        public static string FormatTimeSpan(TimeSpan value)
        {
            return value.ToString(value.Days != 0 ? @"d\.h\:mm\:ss" : @"h\:mm\:ss", CultureInfo.InvariantCulture);
        }

        public static string FormatDateTime(DateTime value)
        {
            return value.ToString("G", CultureInfo.InvariantCulture);
        }
    }
}
