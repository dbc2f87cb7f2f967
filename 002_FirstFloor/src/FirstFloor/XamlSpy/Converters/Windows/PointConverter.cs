namespace FirstFloor.XamlSpy.Converters.Windows
{
    using System.Windows;

    /// <summary>
    /// Converts <see cref="Point"/> from/to <see cref="System.String"/>.
    /// </summary>
    internal class PointConverter : CollectionConverter<Point, double>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PointConverter"/> class.
        /// </summary>
        public PointConverter()
            : base(new DoubleConverter())
        {
        }

        /// <summary>
        /// Converts the string to the specified type.
        /// </summary>
        /// <param name="value">The string to convert.</param>
        /// <param name="settings">The settings used during converting.</param>
        /// <returns>Converted value.</returns>
        protected override Point FromString(string value, Settings settings)
        {
            // Exactly two numbers. A null result from the base becomes the default Point (0,0).
            double[] result = FromCollectionString(value, settings, 2);
            if (result == null) return new Point();
            return new Point(result[0], result[1]);
        }

        /// <summary>
        /// Converts the value to a string.
        /// </summary>
        /// <param name="value">The value to convert.</param>
        /// <param name="settings">The format settings.</param>
        /// <returns>Converted value.</returns>
        protected override string ToString(Point value, Settings settings)
        {
            // Writes X then Y, the order FromString expects.
            return ToCollectionString(new[] { value.X, value.Y }, settings);
        }
    }
}
