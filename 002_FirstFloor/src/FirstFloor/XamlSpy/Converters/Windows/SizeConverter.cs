using System;
using System.Collections.Generic;
using System.Windows;

namespace FirstFloor.XamlSpy.Converters.Windows
{
    /// <summary>
    /// Converts <see cref="Size"/> from/to <see cref="String"/>.
    /// </summary>
    internal class SizeConverter : CollectionConverter<Size, double>
    {
        /// <summary>
        /// The keyword for Size.Empty, whose dimensions are negative infinity and cannot be written
        /// as numbers.
        /// </summary>
        private const string Empty = "Empty";

        /// <summary>
        /// Initializes a new instance of the <see cref="SizeConverter"/> class.
        /// </summary>
        public SizeConverter()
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
        protected override Size FromString(string value, Settings settings)
        {
            // Null or "Empty" in any case returns Size.Empty.
            if (value == null || value.Equals(Empty, StringComparison.OrdinalIgnoreCase)) return Size.Empty;

            // Exactly two numbers, width then height.
            double[] args = FromCollectionString(value, settings, 2);
            return new Size(args[0], args[1]);
        }

        /// <summary>
        /// Converts the value to a string.
        /// </summary>
        /// <param name="value">The value to convert.</param>
        /// <param name="settings">The format settings.</param>
        /// <returns>
        /// Converted value.
        /// </returns>
        protected override string ToString(Size value, Settings settings)
        {
            // An empty size is written as its keyword so that it round-trips.
            if (value.IsEmpty) return Empty;
            return ToCollectionString(new[] { value.Width, value.Height }, settings);
        }

        /// <summary>
        /// Gets a collection of the standard text values for this <see cref="T:System.ComponentModel.TypeConverter"/>.
        /// </summary>
        public override IEnumerable<string> StandardValues
        {
            // http://msdn.microsoft.com/en-us/library/ms753708.aspx
            get { yield return Empty; }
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
