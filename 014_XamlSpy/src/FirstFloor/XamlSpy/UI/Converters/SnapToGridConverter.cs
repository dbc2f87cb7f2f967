/*
 * One-way converter that truncates a double to its whole part and adds 0.5, plus an optional
 * double parameter as an offset; a value that is not a double gives null.
 */
using System;
using System.Windows.Data;
using System.Globalization;

namespace FirstFloor.XamlSpy.UI.Converters
{
    public class SnapToGridConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var v = value as double?;
            var offset = parameter as double?;

            if (v != null)
            {
                // The cast truncates toward zero: 12.7 gives 12.5 and -3.7 gives -2.5, and with an
                // offset of 1.0, 12.7 gives 13.5; a parameter that is not a double adds nothing.
                var r = (int)v.Value + 0.5;
                if (offset != null)
                    r += offset.Value;

                return r;
            }

            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
