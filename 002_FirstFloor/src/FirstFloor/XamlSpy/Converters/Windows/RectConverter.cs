using System;
using System.Collections.Generic;
using System.Windows;

namespace FirstFloor.XamlSpy.Converters.Windows
{
    /// <summary>
    /// Converts <see cref="Rect"/> from/to <see cref="String"/>.
    /// </summary>
    internal class RectConverter : CollectionConverter<Rect, double>
    {
        /// <summary>
        /// The keyword for Rect.Empty, which has no numeric form because its size is negative
        /// infinity.
        /// </summary>
        private const string Empty = "Empty";

        /// <summary>
        /// Initializes a new instance of the <see cref="RectConverter"/> class.
        /// </summary>
        public RectConverter()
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
        protected override Rect FromString(string value, Settings settings)
        {
            // Null or "Empty" in any case maps to Rect.Empty.
            if (value == null || value.Equals(Empty, StringComparison.OrdinalIgnoreCase)) return Rect.Empty;

            // Four numbers: x, y, width, height. For example, "10,20,30,40" spans from (10,20) to
            // (40,60).
            double[] args = FromCollectionString(value, settings, 4);
            var result = new Rect(args[0], args[1], args[2], args[3]);
            return result;
        }

        /// <summary>
        /// Converts the value to a string.
        /// </summary>
        /// <param name="value">The value to convert.</param>
        /// <param name="settings">The format settings.</param>
        /// <returns>
        /// Converted value.
        /// </returns>
        protected override string ToString(Rect value, Settings settings)
        {
            // An empty rect is written as its keyword, because its numbers would not parse back
            // into a valid Rect.
            if (value.IsEmpty) return Empty;
            return ToCollectionString(new[] { value.X, value.Y, value.Width, value.Height }, settings);
        }

        /// <summary>
        /// Gets a collection of the standard text values for this <see cref="T:System.ComponentModel.TypeConverter"/>.
        /// </summary>
        public override IEnumerable<string> StandardValues
        {
            get
            {
                // http://msdn.microsoft.com/en-us/library/ms754178.aspx
                yield return Empty;
            }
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
