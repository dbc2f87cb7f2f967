/*
 * Turns a boolean into a strikethrough text decoration for binding. True gives Strikethrough and
 * false gives null, meaning no decoration. The parameter "Inverse" swaps these, and any
 * non-boolean value is returned unchanged.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace FirstFloor.XamlSpy.Windows.Converters
{
    public class BooleanToStrikethroughConverter : IValueConverter
    {
        public BooleanToStrikethroughConverter()
        {
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var boolValue = value as bool?;
            if (boolValue.HasValue)
            {
                bool isStruck = boolValue.Value;
                // Matched exactly and case-sensitively; any other parameter, null included, leaves
                // the value as it is.
                if (parameter as string == "Inverse")
                {
                    isStruck = !isStruck;
                }
                if (!isStruck)
                {
                    return null;
                }
                return TextDecorations.Strikethrough;
            }
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // One-way only; a two-way binding that writes back fails with this exception.
            throw new NotSupportedException();
        }
    }
}
