/*
 * Converts a DoubleCollection to and from a separated list, with DoubleConverter parsing and
 * formatting each element. Null text gives a null collection.
 */
using System.Windows.Media;

namespace FirstFloor.XamlSpy.Converters.Windows
{
	internal class DoubleCollectionConverter : CollectionConverter<DoubleCollection, double>
	{
		public DoubleCollectionConverter ()
			: base(new DoubleConverter())
		{
		}

		protected override DoubleCollection FromString (string value, Settings settings)
		{
			var components = FromCollectionString(value, settings);
			if (components == null)
				return null;

			var values = new DoubleCollection();
			foreach (var component in components)
				values.Add(component);
			return values;
		}

		protected override string ToString (DoubleCollection value, Settings settings)
		{
			return ToCollectionString(value, settings);
		}
	}
}
