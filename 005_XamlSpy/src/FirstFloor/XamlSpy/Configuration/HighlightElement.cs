/*
 * Holds the highlight settings and their constructor defaults: a thick border in Colors.Red with
 * the tooltip on, and both animation and fill off.
 */
using System.Windows.Media;

namespace FirstFloor.XamlSpy.Configuration
{
    public class HighlightElement
    {
        public HighlightElement()
        {
            Animate = false;
            Fill = false;
            BorderThickness = SelectionBorderThickness.Thick;
            Color = Colors.Red;
            Tooltip = true;
        }

        public bool Animate { get; set; }
        public bool Fill { get; set; }
        public SelectionBorderThickness BorderThickness { get; set; }
        public Color Color { get; set; }
        public bool Tooltip { get; set; }
    }
}
