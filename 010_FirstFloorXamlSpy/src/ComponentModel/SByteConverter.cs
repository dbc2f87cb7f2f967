/*
 * Adds nothing of its own; ConverterBase<sbyte> supplies all conversion.
 */
namespace FirstFloor.XamlSpy.ComponentModel
{
	internal class SByteConverter : ConverterBase<sbyte>
	{
	}
}
