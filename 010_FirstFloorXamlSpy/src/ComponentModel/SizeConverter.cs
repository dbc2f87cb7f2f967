/*
 * Converts Size to and from text: the literal "Empty" maps to Size.Empty both ways, and otherwise
 * two numbers are read as width then height.
 */
using Windows.Foundation;

namespace FirstFloor.XamlSpy.ComponentModel
{
	internal class SizeConverter : DoubleCollectionConverterBase<Size>
	{
		public override Size FromString(string value)
		{
			if (value == "Empty")
				return Size.Empty;

			double[] values = FromString(value, 2);
			return new Size(values[0], values[1]);
		}

		public override string ToString(Size value)
		{
			if (value.IsEmpty)
				return "Empty";

			return ToString(new[] { value.Width, value.Height });
		}
	}
}
