/*
 * Parses a GridLength by loading a ColumnDefinition from XAML with the text as its Width, so
 * XAML's own rules accept forms such as Auto or star sizes; formatting uses GridLength.ToString.
 */
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace FirstFloor.XamlSpy.ComponentModel
{
    class GridLengthConverter : ConverterBase<GridLength>
    {
        public override GridLength FromString(string value)
        {
            var column = (ColumnDefinition)XamlReaderEx.LoadXaml("<ColumnDefinition xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' Width='{0}' />", value);
            return column.Width;
        }

        public override string ToString(GridLength value)
        {
            return value.ToString();
        }
    }
}
