using Windows.Foundation;

namespace FirstFloor.XamlSpy.ComponentModel {
    /// <summary>
    /// Converter which can convert instances of the
    /// rect struct.
    /// </summary>
    internal class RectConverter : DoubleCollectionConverterBase<Rect> {
        /// <summary>
        /// Converts a string representation of a rect.
        /// </summary>
        public override Rect FromString(string value) {
            // "Empty" is the round-trip form of Rect.Empty, whose size cannot be written as four
            // plain numbers.
            if (value == "Empty")
                return Rect.Empty;
            // Four numbers in X, Y, Width, Height order, e.g. "0,0,10,20".
            var a = this.FromString(value, 4);
            return new Rect(a[0], a[1], a[2], a[3]);
        }

        /// <summary>
        /// Converts a string representation of a rect.
        /// </summary>
        public override string ToString(Rect value) {
            if (value.IsEmpty)
                return "Empty";
            return this.ToString(new[] { value.X, value.Y, value.Width, value.Height });
        }
    }
}
