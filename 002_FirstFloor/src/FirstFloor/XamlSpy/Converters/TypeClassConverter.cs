/*
 * Converts Type objects one way only, to their display name with the true flag.
 * CanConvertFromString is false, so parsing throws NotSupportedException.
 */
using System;

namespace FirstFloor.XamlSpy.Converters
{
	internal class TypeClassConverter : Converter<Type>
	{
		public override bool CanConvertFromString {
			get {
				return false;
			}
		}

		protected override string ToString (Type value, Settings settings)
		{
			return value.GetDisplayName(true);
		}

		protected override Type FromString (string value, Settings settings)
		{
			throw new NotSupportedException();
		}
	}
}
