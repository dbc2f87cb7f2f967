/*
 * Negates a bound boolean in both directions. Any value that is not a boolean, null included, is
 * passed through unchanged.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace FirstFloor.XamlSpy.Windows.Converters
{
    public class InverseBooleanConverter : IValueConverter
    {
        public InverseBooleanConverter()
        {
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var boolValue = value as bool?;
            if (boolValue.HasValue)
            {
                return !boolValue.Value;
            }
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Negation undoes itself, so converting back is the same operation as converting.
            return Convert(value, targetType, parameter, culture);
        }
    }
}
