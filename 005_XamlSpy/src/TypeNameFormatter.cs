using System;
using FirstFloor.XamlSpy;

/// <summary>
/// Writes type names for messages sent to the other side, as TypeClassExtensions.GetDisplayName
/// writes them with their namespace.
/// </summary>
internal static class TypeNameFormatter
{
	/// <summary>
	/// The namespace-qualified name; with genericArguments, a generic type's arguments follow in
	/// angle brackets, e.g. System.Collections.Generic.List&lt;System.String&gt;.
	/// </summary>
	public static string GetFullName(Type type, bool genericArguments)
	{
		string name = type.GetDisplayName(true);
		int bracket = name.IndexOf('<');
		return genericArguments || bracket == -1 ? name : name.Substring(0, bracket);
	}
}
