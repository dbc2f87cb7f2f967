/*
 * Converts a DoubleCollection to and from comma-separated text, copying the parsed numbers into a
 * new collection and joining the collection's items through the base class helpers.
 */
using System.Linq;
using Windows.Foundation;
using Windows.UI.Xaml.Media;

namespace FirstFloor.XamlSpy.ComponentModel
{
    class DoubleCollectionConverter : DoubleCollectionConverterBase<DoubleCollection>
    {
        public override DoubleCollection FromString(string value)
        {
            var doubles = FromString(value, null);
            var result = new DoubleCollection();
			double d;
			foreach (var v in doubles)
			{
				d = (double)v;
				
				result.Add(d);
			}
            return result;
        }

        public override string ToString(DoubleCollection value)
        {
            return ToString(value.ToArray());
        }
    }
}
