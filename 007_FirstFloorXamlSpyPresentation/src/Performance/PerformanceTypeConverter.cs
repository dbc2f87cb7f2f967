/*
 * Formats counter values as text according to the monitor type. Byte usage becomes a byte size,
 * percentages keep one decimal, and anything else becomes a number with one decimal and group
 * separators in the invariant culture. Only conversion to string is advertised.
 */
namespace FirstFloor.XamlSpy.Presentation.Performance
{
    using System;
    using System.ComponentModel;
    using System.Globalization;

    using FirstFloor.XamlSpy.Text;

    public class PerformanceTypeConverter : TypeConverter
    {
        private PerformanceMonitorType type;

        public PerformanceTypeConverter(PerformanceMonitorType type)
        {
            this.type = type;
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return destinationType == typeof(string);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType != null && value is double)
            {
                var number = (double)value;
                if (destinationType == typeof(string))
                {
                    // A negative number marks an unavailable sample, the same rule the property
                    // collection uses to keep such values out of its statistics.
                    if (number < 0)
                    {
                        return "not available";
                    }

                    if (this.type == PerformanceMonitorType.ByteUsage)
                    {
                        // The cast to long drops any fractional bytes.
                        return TextFormatter.FormatBytes((long)number);
                    }

                    if (this.type == PerformanceMonitorType.Percentage)
                    {
                        return TextFormatter.FormatPercentage(number, 1);
                    }

                    // For example, 1234.56 becomes "1,234.6".
                    return string.Format(CultureInfo.InvariantCulture, "{0:N1}", number);
                }
            }

            // Anything that is not a double, such as an exception message string, goes to the base
            // converter, which is always given the invariant culture.
            return base.ConvertTo(context, CultureInfo.InvariantCulture, value, destinationType);
        }
    }
}
