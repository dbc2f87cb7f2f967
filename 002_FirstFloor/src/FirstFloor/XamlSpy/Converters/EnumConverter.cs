/*
 * Converts values of one enum type, fixed at construction, to and from their member names. Parsing
 * ignores case, and null gives the enum's zero value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace FirstFloor.XamlSpy.Converters
{
	internal class EnumConverter : Converter<Enum>
	{
		private Type enumType;

		public EnumConverter (Type enumType)
		{
			if (enumType == null)
				throw new ArgumentNullException("enumType");
			if (!enumType.IsEnum)
				throw new ArgumentException(TextFormatter.Format("Type {0} is not an enum type", enumType));

			this.enumType = enumType;
		}

		protected override Enum FromString (string value, Settings settings)
		{
			if (value == null)
				return (Enum)Activator.CreateInstance(enumType);

			// Enum.Parse also accepts comma-separated flag names and numeric text.
			return (Enum)Enum.Parse(enumType, value, true);
		}

		protected override string ToString (Enum value, Settings settings)
		{
			return value.ToString();
		}

		public override IEnumerable<string> StandardValues {
			get {
				return enumType
					.GetFields()
					.Where(field => !field.IsSpecialName)
					.Select(field => field.Name);
			}
		}

		public override bool StandardValuesExclusive {
			get {
				return true;
			}
		}
	}
}
