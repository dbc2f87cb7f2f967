using System.Windows.Media;

namespace FirstFloor.XamlSpy
{
    /// <summary>
    /// Conversions between Color and a packed 32-bit value laid out as AARRGGBB.
    /// </summary>
    internal static class ColorHelper
    {
        /// <summary>
        /// Creates an <see cref="Color"/> from its <see cref="byte"/> components
        /// (alpha, red, green, and blue values).
        /// </summary>
        /// <param name="a">The alpha value.</param>
        /// <param name="r">The red value.</param>
        /// <param name="g">The green value.</param>
        /// <param name="b">The blue value.</param>
        /// <returns>A <see cref="Color"/> representing the specified components.</returns>
        public static Color FromArgb(byte a, byte r, byte g, byte b)
        {
            return Color.FromArgb(a, r, g, b);
        }

        /// <summary>
        /// Creates an <see cref="Color"/> from its <see cref="uint"/> components.
        /// </summary>
        /// <param name="argb">The argb value.</param>
        /// <returns>A <see cref="Color"/> representing the specified <see cref="uint"/> components.</returns>
        public static Color FromArgb(uint argb)
        {
            // Each cast keeps only the low 8 bits of the shifted value; for 0x80FF0000, a is 0x80
            // (128), r is 0xFF, and g and b are 0.
            byte a = (byte)(argb >> 24);
            byte r = (byte)(argb >> 16);
            byte g = (byte)(argb >> 8);
            byte b = (byte)(argb >> 0);
            return Color.FromArgb(a, r, g, b);
        }

        /// <summary>
        /// Gets the uint representation of the Color object.
        /// </summary>
        /// <returns>Returns a uint representing the color.</returns>
        public static uint ToArgb(Color color)
        {
            // Inverse of FromArgb(uint): A=255, R=0, G=128, B=0 packs to 0xFF008000.
            return ((uint)color.A << 24) | ((uint)color.R << 16) | ((uint)color.G << 8) | ((uint)color.B << 0);
        }
    }
}
