/*
 * Converts CornerRadius to and from a separated list of doubles in top-left, top-right,
 * bottom-right, bottom-left order.
 */
using System.Windows;

namespace FirstFloor.XamlSpy.Converters.Windows
{
	internal class CornerRadiusConverter : CollectionConverter<CornerRadius, double>
	{
		public CornerRadiusConverter ()
			: base(new DoubleConverter())
		{
		}

		protected override CornerRadius FromString (string value, Settings settings)
		{
			var values = FromCollectionString(value, settings);
			if (values == null)
				return default(CornerRadius);

			// A single value sets all four corners, so "5" gives 5 on each. Four values map in
			// order, and any other count throws.
			if (values.Length == 1)
				return new CornerRadius {
					TopLeft = values[0],
					TopRight = values[0],
					BottomRight = values[0],
					BottomLeft = values[0],
				};

			if (values.Length == 4)
				return new CornerRadius {
					TopLeft = values[0],
					TopRight = values[1],
					BottomRight = values[2],
					BottomLeft = values[3],
				};

			throw CreateInvalidValueFormatException(value);
		}

		protected override string ToString (CornerRadius value, Settings settings)
		{
			return ToCollectionString(new[] { value.TopLeft, value.TopRight, value.BottomRight, value.BottomLeft }, settings);
		}
	}
}
