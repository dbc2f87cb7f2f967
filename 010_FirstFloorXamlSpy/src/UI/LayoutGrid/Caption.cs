/*
 * Abstract base for caption display settings: an enabled flag, background and foreground brushes,
 * font size and a format template. The defaults are disabled, white text on black at size 11, and
 * the template "{0}".
 */
using Windows.UI.Xaml.Media;
using Windows.UI;

namespace FirstFloor.XamlSpy.UI.LayoutGrid
{
    abstract class Caption
    {
        public Caption()
        {
            Enabled = false;
            Background = new SolidColorBrush(Colors.Black);
            Foreground = new SolidColorBrush(Colors.White);
            FontSize = 11;
            Template = "{0}";
        }

        public bool Enabled { get; set; }
        public Brush Background { get; set; }
        public Brush Foreground { get; set; }
        public double FontSize { get; set; }
        public string Template { get; set; }
    }
}
