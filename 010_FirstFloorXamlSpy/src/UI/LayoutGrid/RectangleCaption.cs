/*
 * Caption positioned at 50% on both axes, with black text on a transparent background. Its
 * template shows format arguments 2 and 3 after "w:" and "h:".
 */
using Windows.UI.Xaml.Media;
using Windows.UI;

namespace FirstFloor.XamlSpy.UI.LayoutGrid
{
    class RectangleCaption : Caption
    {
        public RectangleCaption()
            : base()
        {
            PositionX = ExpressionValue.Parse("50%");
            PositionY = ExpressionValue.Parse("50%");
            Foreground = new SolidColorBrush(Colors.Black);
            Background = new SolidColorBrush(Colors.Transparent);
            Template = "w:{2} h:{3}";
        }

        public ExpressionValue PositionX { get; set; }
        public ExpressionValue PositionY { get; set; }
    }
}
