using System;
using System.Linq;

/// <summary>
/// Writes type names for messages sent to the other side.
/// </summary>
internal static class TypeNameFormatter
{
	/// <summary>
	/// The namespace-qualified name; with genericArguments, a generic type's arguments follow in
	/// angle brackets, e.g. System.Collections.Generic.List&lt;System.String&gt;.
	/// </summary>
	public static string GetFullName(Type type, bool genericArguments)
	{
		string name = type.Namespace == null ? type.Name : type.Namespace + "." + type.Name;
		if (!type.IsGenericType)
		{
			return name;
		}
		int tick = name.IndexOf('`');
		if (tick != -1)
		{
			name = name.Substring(0, tick);
		}
		if (!genericArguments)
		{
			return name;
		}
		return name + "<" + string.Join(", ", type.GetGenericArguments().Select(t => GetFullName(t, true))) + ">";
	}
}
