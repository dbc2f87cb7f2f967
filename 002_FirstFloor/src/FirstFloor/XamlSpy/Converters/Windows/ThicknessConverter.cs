using System.Windows;

namespace FirstFloor.XamlSpy.Converters.Windows
{
    /// <summary>
    /// Converts <see cref="Thickness"/> from/to <see cref="System.String"/>.
    /// </summary>
    internal class ThicknessConverter : CollectionConverter<Thickness, double>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ThicknessConverter"/> class.
        /// </summary>
        public ThicknessConverter()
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
        protected override Thickness FromString(string value, Settings settings)
        {
            // The number count is left open here, and the allowed counts are checked below.
            var args = FromCollectionString(value, settings);
            if (args == null) return new Thickness();

            // One number applies to all four sides. For example, "5" gives 5,5,5,5.
            if (args.Length == 1) return new Thickness() { Left = args[0], Top = args[0], Right = args[0], Bottom = args[0] };
            // Two numbers are horizontal then vertical. For example, "5,10" gives Left=5, Top=10,
            // Right=5, Bottom=10.
            if (args.Length == 2) return new Thickness() { Left = args[0], Top = args[1], Right = args[0], Bottom = args[1] };
            if (args.Length == 4) return new Thickness() { Left = args[0], Top = args[1], Right = args[2], Bottom = args[3] };
            // Counts of 3 or more than 4 are rejected.
            throw CreateInvalidValueFormatException(value);
        }

        /// <summary>
        /// Converts the value to a string.
        /// </summary>
        /// <param name="value">The value to convert.</param>
        /// <param name="settings">The format settings.</param>
        /// <returns>
        /// Converted value.
        /// </returns>
        protected override string ToString(Thickness value, Settings settings)
        {
            // All four sides are always written, even when they are equal. This form parses back
            // through the four-value branch.
            double[] args = new[] { value.Left, value.Top, value.Right, value.Bottom };
            return ToCollectionString(args, settings);
        }
    }
}
