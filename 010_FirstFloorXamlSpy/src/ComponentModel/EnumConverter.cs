/*
 * Converts values of one enum type, given at construction, to and from member names, and lists
 * those names as the only allowed choices.
 */
using System.Globalization;
using System.Linq;
using System.Reflection;
using System;

namespace FirstFloor.XamlSpy.ComponentModel
{
    class EnumConverter : ConverterBase<Enum>
    {
        Type enumType;

        public EnumConverter(Type enumType)
        {
            if (enumType == null)
            {
                throw new ArgumentNullException("type");
            }

            if (!enumType.GetTypeInfo().IsEnum)
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Type {0} is not an enum type", enumType));
            }

            this.enumType = enumType;
        }

        public override Enum FromString(string value)
        {
            // Enum.Parse ignores case here and also accepts numeric strings and comma-separated
            // flag names.
            return (Enum)System.Enum.Parse(enumType, value, true);
        }

        public override string ToString(Enum value)
        {
            return value.ToString();
        }

        public override string[] StandardValues
        {
            get
            {
                // Filters out the special-name instance field that stores the enum's value,
                // leaving only the member constants.
                return enumType.GetTypeInfo().DeclaredFields.Where(field => !field.IsSpecialName).Select(field => field.Name).ToArray();
            }
        }

        public override bool StandardValuesExclusive
        {
            get { return true; }
        }
    }
}
