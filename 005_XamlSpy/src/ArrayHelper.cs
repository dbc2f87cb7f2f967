using System;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
internal static class ArrayHelper
{
	internal static bool HasItems<T>(T[] items)
	{
		if (items == null)
		{
			throw new ArgumentNullException();
		}
		return items.Length != 0;
	}
}
