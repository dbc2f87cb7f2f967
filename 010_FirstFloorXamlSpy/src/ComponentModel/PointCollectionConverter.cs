using System;
using System.Globalization;
using System.Text;
using Windows.UI.Xaml.Media;

namespace FirstFloor.XamlSpy.ComponentModel {
    /// <summary>
    /// Converter which converts strings to <see cref="PointCollection" /> instances.
    /// </summary>
    internal class PointCollectionConverter : ConverterBase<PointCollection> {
        private static PointConverter converter = new PointConverter();

        /// <summary>
        /// Converts a string-based set of coordinates to a set
        /// of points.
        /// </summary>
        public override PointCollection FromString(string value) {
            if (value == null)
                return null;
            // Points are separated by spaces or tabs; runs of separators produce no empty points,
            // and an empty string gives an empty collection.
            var items = value.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            var points = new PointCollection();
            for (int i = 0; i < items.Length; i++)
                points.Add(converter.FromString(items[i]));
            return points;
        }

        /// <summary>
        /// Converts a set of points to a string of coordinates.
        /// </summary>
        public override string ToString(PointCollection value) {
            if (value == null)
                return null;
            var sb = new StringBuilder();
            for (int i = 0; i < value.Count; i++) {
                if (i > 0)
                    sb.Append(" ");
                // Coordinates use invariant culture with at most three decimals, e.g. (1.23456, 2)
                // becomes "1.235,2", matching the comma format the parser reads back.
                sb.AppendFormat(CultureInfo.InvariantCulture, "{0:0.###},{1:0.###}", value[i].X, value[i].Y);
            }
            return sb.ToString();            
        }       
    }
}
