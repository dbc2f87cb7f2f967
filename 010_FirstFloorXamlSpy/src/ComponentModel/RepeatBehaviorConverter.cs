/*
 * Converts RepeatBehavior to and from text: parsing loads a Storyboard markup template that
 * carries the text in its RepeatBehavior attribute and reads the value back, while formatting uses
 * invariant culture.
 */
using System.Globalization;
using Windows.UI.Xaml.Media.Animation;

namespace FirstFloor.XamlSpy.ComponentModel
{
	internal class RepeatBehaviorConverter : ConverterBase<RepeatBehavior>
	{
		public override RepeatBehavior FromString(string value)
		{
			Storyboard storyboard = (Storyboard)XamlReaderEx.LoadXaml("<Storyboard xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' RepeatBehavior='{0}' />", value);
			return storyboard.RepeatBehavior;
		}

		public override string ToString(RepeatBehavior value)
		{
			return value.ToString(CultureInfo.InvariantCulture);
		}
	}
}
