using System;
using System.ComponentModel;
using System.Globalization;

namespace FirstFloor.XamlSpy.ComponentModel
{
    /// <summary>
    /// Reads and writes values as the inspected app sends them: the text of the given converter in
    /// the invariant culture ("1.5,2"), whatever the culture of this machine.
    /// </summary>
    public class InvariantTypeConverter : TypeConverter
    {
        private readonly TypeConverter converter;

        protected InvariantTypeConverter(TypeConverter converter)
        {
            this.converter = converter;
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return this.converter.CanConvertFrom(context, sourceType);
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return this.converter.CanConvertTo(context, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            return this.converter.ConvertFrom(context, CultureInfo.InvariantCulture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            return this.converter.ConvertTo(context, CultureInfo.InvariantCulture, value, destinationType);
        }
    }
}
