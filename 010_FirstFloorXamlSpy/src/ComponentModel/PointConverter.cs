using Windows.Foundation;

namespace FirstFloor.XamlSpy.ComponentModel {
    /// <summary>
    /// Converter which can convert instances of the
    /// point struct.
    /// </summary>
    internal class PointConverter : DoubleCollectionConverterBase<Point> {
        /// <summary>
        /// Converts a string representation of a point.
        /// </summary>
        public override Point FromString(string value) {
            // Requires exactly two numbers, parsed as X then Y, e.g. "3,4" gives Point(3,4).
            var a = this.FromString(value, 2);
            return new Point(a[0], a[1]);
        }

        /// <summary>
        /// Converts a string representation of a point.
        /// </summary>
        public override string ToString(Point value) {
            // Written in the same X,Y order that FromString reads back.
            return this.ToString(new[] { value.X, value.Y });
        }
    }
}
