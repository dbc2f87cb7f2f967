/*
 * Turns a Type into its full name for display only; parsing from text is switched off.
 */
using System;

namespace FirstFloor.XamlSpy.ComponentModel
{
	internal class TypeTypeConverter : ConverterBase<Type>
	{
		public override bool CanConvertFromString => false;

		public override string ToString(Type value)
		{
			return value.FullName;
		}
	}
}
