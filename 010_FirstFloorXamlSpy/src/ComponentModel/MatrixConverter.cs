/*
 * Converts a Matrix to "Identity" or to six comma-separated numbers and back, using the same field
 * order in both directions.
 */
using Windows.UI.Xaml.Media;

namespace FirstFloor.XamlSpy.ComponentModel
{
    class MatrixConverter : DoubleCollectionConverterBase<Matrix>
    {
        public override Matrix FromString(string value)
        {
            if (value == "Identity")
            {
                return Matrix.Identity;
            }

            // The order is M11, M12, M21, M22, OffsetX, OffsetY; example: "1,0,0,1,10,20" is a
            // translation by 10 and 20. Any other count of values throws.
            var doubles = FromString(value, 6);
            return new Matrix
                       {
                           M11 = doubles[0],
                           M12 = doubles[1],
                           M21 = doubles[2],
                           M22 = doubles[3],
                           OffsetX = doubles[4],
                           OffsetY = doubles[5],
                       };
        }

        public override string ToString(Matrix value)
        {
            if (value.IsIdentity)
            {
                return "Identity";
            }

            return ToString(new[] { value.M11, value.M12, value.M21, value.M22, value.OffsetX, value.OffsetY });
        }
    }
}
