using System;
using System.Windows.Data;
using System.Windows.Media;

namespace FirstFloor.XamlSpy.UI.Converters {
    /// <summary>
    /// Converts a <see cref="Color"/> to a <see cref="Brush"/> using <see cref="SolidColorBrush"/>.
    /// </summary>
    public class ColorToBrushConverter : IValueConverter {
        /// <summary>
        /// Implements <see cref="IValueConverter.Convert"/>.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            // Anything that is not a Color, including null, becomes a null brush.
            var color = value as Color?;
            if (color != null) {
                return new SolidColorBrush(color.Value);
            }
            return null;
        }

        /// <summary>
        /// Implements <see cref="IValueConverter.ConvertBack"/>.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            // Only one-way bindings are supported.
            throw new NotSupportedException();
        }
    }
}
