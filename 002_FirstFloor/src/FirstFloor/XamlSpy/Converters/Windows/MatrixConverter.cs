using System;
using System.Collections.Generic;
using System.Windows.Media;

namespace FirstFloor.XamlSpy.Converters.Windows
{
    /// <summary>
    /// Converts <see cref="Matrix"/> from/to <see cref="String"/>.
    /// </summary>
    internal class MatrixConverter : CollectionConverter<Matrix, double>
    {
        /// <summary>
        /// The same keyword is used by parsing, formatting and the standard values list.
        /// </summary>
        private const string Identity = "Identity";

        /// <summary>
        /// Initializes a new instance of the <see cref="MatrixConverter"/> class.
        /// </summary>
        public MatrixConverter()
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
        protected override Matrix FromString(string value, Settings settings)
        {
            // Null or "Identity" in any case returns Matrix.Identity without parsing numbers.
            if (value == null || value.Equals(Identity, StringComparison.OrdinalIgnoreCase)) return Matrix.Identity;

            // Exactly six numbers: M11, M12, M21, M22, OffsetX, OffsetY. For example,
            // "1,0,0,1,10,20" translates by (10,20).
            double[] args = FromCollectionString(value, settings, 6);
            var m = new Matrix { M11 = args[0], M12 = args[1], M21 = args[2], M22 = args[3], OffsetX = args[4], OffsetY = args[5] };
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
        protected override string ToString(Matrix value, Settings settings)
        {
            // Identity is written by name so that it round-trips through FromString.
            if (value.IsIdentity) return Identity;
            // The order must match the one FromString reads.
            var args = new[] { value.M11, value.M12, value.M21, value.M22, value.OffsetX, value.OffsetY };
            return ToCollectionString(args, settings);
        }

        /// <summary>
        /// Gets a collection of the standard text values for this <see cref="T:System.ComponentModel.TypeConverter"/>.
        /// </summary>
        public override IEnumerable<string> StandardValues
        {
            // http://msdn.microsoft.com/en-us/library/ms751771.aspx
            // http://msdn.microsoft.com/en-us/library/ms748376.aspx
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
