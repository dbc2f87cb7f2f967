/*
 * Converts Thickness to and from text through the shared number-list parser. One number sets all
 * four sides, two set left/right then top/bottom, and four set left, top, right, bottom. A null
 * list gives a zero Thickness and any other count throws; output always lists all four sides.
 */
using System;
using System.Globalization;
using Windows.UI.Xaml;

namespace FirstFloor.XamlSpy.ComponentModel
{
	internal class ThicknessConverter : DoubleCollectionConverterBase<Thickness>
	{
		public override Thickness FromString(string value)
		{
			double[] values = FromString(value, null);
			if (values == null)
				return new Thickness();
			if (values.Length == 1)
				return new Thickness { Left = values[0], Top = values[0], Right = values[0], Bottom = values[0] };
			// Example: the values 4 and 8 give Left=4, Top=8, Right=4, Bottom=8.
			if (values.Length == 2)
				return new Thickness { Left = values[0], Top = values[1], Right = values[0], Bottom = values[1] };
			if (values.Length == 4)
				return new Thickness { Left = values[0], Top = values[1], Right = values[2], Bottom = values[3] };
			throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Value '{0}' is not a valid Thickness value", value));
		}

		public override string ToString(Thickness value)
		{
			return ToString(new[] { value.Left, value.Top, value.Right, value.Bottom });
		}
	}
}
