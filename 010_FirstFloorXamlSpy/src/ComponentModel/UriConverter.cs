/*
 * Converts Uri through new Uri(text), which throws on relative text, and back through
 * Uri.ToString.
 */
using System;

namespace FirstFloor.XamlSpy.ComponentModel
{
	internal class UriConverter : ConverterBase<Uri>
	{
		public override Uri FromString(string value)
		{
			return new Uri(value);
		}

		public override string ToString(Uri value)
		{
			return value.ToString();
		}
	}
}
