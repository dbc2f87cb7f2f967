/*
 * Parses a CornerRadius from one or four comma-separated numbers and always formats it back as
 * four, using the double list helpers of its base class.
 */
using System;
using System.Globalization;
using Windows.UI.Xaml;

namespace FirstFloor.XamlSpy.ComponentModel
{
    class CornerRadiusConverter : DoubleCollectionConverterBase<CornerRadius>
    {
        public override CornerRadius FromString(string value)
        {
            // Null input gives a null array and so the default CornerRadius.
            var doubles = FromString(value, null);
            if (doubles == null)
            {
                return default(CornerRadius);
            }

            // Example: "4" sets all four corners to 4, while "1,2,3,4" sets TopLeft, TopRight,
            // BottomRight and BottomLeft in that order; two or three values throw.
            if (doubles.Length == 1)
            {
                return new CornerRadius { TopLeft = doubles[0], TopRight = doubles[0], BottomRight = doubles[0], BottomLeft = doubles[0] };
            }
            if (doubles.Length == 4)
            {
                return new CornerRadius { TopLeft = doubles[0], TopRight = doubles[1], BottomRight = doubles[2], BottomLeft = doubles[3] };
            }

            throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "Value '{0}' is not a valid CornerRadius value", value));
        }

        public override string ToString(CornerRadius value)
        {
            return ToString(new[] { value.TopLeft, value.TopRight, value.BottomRight, value.BottomLeft });
        }
    }
}
