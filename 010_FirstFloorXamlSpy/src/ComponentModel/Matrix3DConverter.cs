/*
 * Converts a Matrix3D to the text "Identity" or to sixteen comma-separated numbers and back, using
 * the double list helpers of its base class.
 */
using Windows.UI.Xaml.Media.Media3D;

namespace FirstFloor.XamlSpy.ComponentModel
{
    class Matrix3DConverter : DoubleCollectionConverterBase<Matrix3D>
    {
        public override Matrix3D FromString(string value)
        {
            // Case-sensitive: only the exact text "Identity" takes this shortcut.
            if (value == "Identity")
            {
                return Matrix3D.Identity;
            }

            // Exactly sixteen values are required, and the base helper throws for any other count.
            // Values are read row by row, with OffsetX, OffsetY and OffsetZ in positions 13 to 15
            // and M44 last.
            var doubles = FromString(value, 16);
            return new Matrix3D
                       {
                           M11 = doubles[0],
                           M12 = doubles[1],
                           M13 = doubles[2],
                           M14 = doubles[3],
                           M21 = doubles[4],
                           M22 = doubles[5],
                           M23 = doubles[6],
                           M24 = doubles[7],
                           M31 = doubles[8],
                           M32 = doubles[9],
                           M33 = doubles[10],
                           M34 = doubles[11],
                           OffsetX = doubles[12],
                           OffsetY = doubles[13],
                           OffsetZ = doubles[14],
                           M44 = doubles[15]
                       };
        }

        public override string ToString(Matrix3D value)
        {
            if (value.IsIdentity)
            {
                return "Identity";
            }

            // Writes the fields in the same order FromString reads them, so the text reads back
            // into the same fields.
            return ToString(new[] { value.M11, value.M12, value.M13, value.M14, value.M21, value.M22, value.M23, value.M24, value.M31, value.M32, value.M33, value.M34, value.OffsetX, value.OffsetY, value.OffsetZ, value.M44 });
        }
    }
}
