/*
 * Turns a Type into its full name as text. CanConvertTo reports false.
 */
using System;

internal sealed class TypeNameConverter : ValueConverter<Type>
{
	public override bool CanConvertTo
	{
		get
		{
			return false;
		}
	}

	public override string ConvertToString(Type type)
	{
		return type.FullName;
	}
}
