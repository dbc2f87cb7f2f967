using System;
using System.Collections.Generic;
using System.Windows.Media.Media3D;

namespace FirstFloor.XamlSpy.Converters.Windows
{
    /// <summary>
    /// Converts <see cref="Matrix3D"/> from/to <see cref="String"/>.
    /// </summary>
    internal class Matrix3DConverter : CollectionConverter<Matrix3D, double>
    {
        private const string Identity = "Identity";

        /// <summary>
        /// Initializes a new instance of the <see cref="Matrix3DConverter"/> class.
        /// </summary>
        public Matrix3DConverter()
            : base(new DoubleConverter())
        {
        }

        /// <summary>
        /// Converts the string to the specified type.
        /// </summary>
        /// <param name="value">The string to convert.</param>
        /// <param name="settings">The settings used during converting.</param>
        /// <returns>
        /// Converted value.
        /// </returns>
        protected override Matrix3D FromString(string value, Settings settings)
        {
            // Null and a case-insensitive "Identity" both map to Matrix3D.Identity.
            if (value == null || value.Equals(Identity, StringComparison.OrdinalIgnoreCase)) return Matrix3D.Identity;

            // Exactly 16 numbers are required, in row-major order.
            var args = FromCollectionString(value, settings, 16);
            // Indices 12 to 14 fill OffsetX/Y/Z, the fourth row. For example,
            // "1,0,0,0,0,1,0,0,0,0,1,0,5,6,7,1" translates by (5,6,7).
            var m = new Matrix3D
                        {
                            M11 = args[0],
                            M12 = args[1],
                            M13 = args[2],
                            M14 = args[3],
                            M21 = args[4],
                            M22 = args[5],
                            M23 = args[6],
                            M24 = args[7],
                            M31 = args[8],
                            M32 = args[9],
                            M33 = args[10],
                            M34 = args[11],
                            OffsetX = args[12],
                            OffsetY = args[13],
                            OffsetZ = args[14],
                            M44 = args[15]
                        };
            return m;
        }

        /// <summary>
        /// Converts the value to a string.
        /// </summary>
        /// <param name="value">The value to convert.</param>
        /// <param name="settings">The format settings.</param>
        /// <returns>
        /// Converted value.
        /// </returns>
        protected override string ToString(Matrix3D value, Settings settings)
        {
            // Identity is written as its name, which matches the parsing shortcut so the value
            // round-trips.
            if (value.IsIdentity) return Identity;
            // This order must mirror the one in FromString, or a value written out and read back
            // would come back transposed.
            var args = new[]
                {
                    value.M11,
                    value.M12,
                    value.M13,
                    value.M14,
                    value.M21,
                    value.M22,
                    value.M23,
                    value.M24,
                    value.M31,
                    value.M32,
                    value.M33,
                    value.M34,
                    value.OffsetX,
                    value.OffsetY,
                    value.OffsetZ,
                    value.M44
                };
            return ToCollectionString(args, settings);
        }

        /// <summary>
        /// Gets a collection of the standard text values for this <see cref="T:System.ComponentModel.TypeConverter"/>.
        /// </summary>
        public override IEnumerable<string> StandardValues
        {
            // http://msdn.microsoft.com/en-us/library/ms748894.aspx
            // http://msdn.microsoft.com/en-us/library/ms748435.aspx
            get { yield return Identity; }
        }

        /// <summary>
        /// Gets a value indicating whether this <see cref="StandardValuesExclusive"/> is exclusive - only listed values are allowed.
        /// </summary>
        public override bool StandardValuesExclusive
        {
            get { return false; }
        }
    }
}
