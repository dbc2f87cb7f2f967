/*
 * Lets a property grid edit HostAddress values as strings. Addresses are shown by DisplayName and
 * parsed back with HostAddress.FromDisplayName. The choices come from HostAddress.GetAllAddresses
 * as an exclusive list, so the grid offers a dropdown and not a free text box.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using FirstFloor.XamlSpy.Networking;

namespace FirstFloor.XamlSpy.VisualStudio.Settings
{
    public class HostAddressConverter : TypeConverter
    {
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            // Exclusive means only listed values can be chosen, never typed text.
            return true;
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            return new StandardValuesCollection(HostAddress.GetAllAddresses());
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return destinationType == typeof(string);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                // Values that aren't a HostAddress, including null, fall through to the base
                // conversion.
                var x = value as HostAddress;
                if (x != null)
                {
                    return x.DisplayName;
                }
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            var x = value as string;
            // Non-string input goes to base.ConvertFrom, which on TypeConverter throws
            // NotSupportedException.
            return x != null
                       ? HostAddress.FromDisplayName(x)
                       : base.ConvertFrom(context, culture, value);
        }

        public override bool GetPropertiesSupported(ITypeDescriptorContext context)
        {
            // Reports no sub-properties, so a HostAddress isn't expandable in the grid.
            return false;
        }
    }
}
