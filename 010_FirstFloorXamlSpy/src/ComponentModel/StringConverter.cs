/*
 * Identity converter: both directions return the input unchanged, null included.
 */
namespace FirstFloor.XamlSpy.ComponentModel
{
	internal class StringConverter : ConverterBase<string>
	{
		public override string FromString(string value)
		{
			return value;
		}

		public override string ToString(string value)
		{
			return value;
		}
	}
}
