using System.ComponentModel;
using Windows.UI;
using Windows.UI.Xaml;

namespace FirstFloor.XamlSpy.UI
{
    /// <summary>
    /// A mark on a ruler: a line across the view at Position and a label with Text. A linked
    /// marker is joined to this one by a bar on the ruler. Setters raise PropertyChanged only on
    /// a real change, and the ruler redraws then.
    /// </summary>
    public class RulerMarker : INotifyPropertyChanged
    {
        private double position;
        private string text;
        private HorizontalAlignment textAlignment = HorizontalAlignment.Center;
        private Visibility lineVisibility = Visibility.Visible;
        private Color background = Colors.Transparent;
        private Color foreground = RulerVisual.DefaultForegroundColor;

        /// <summary>
        /// A marker whose line reaches across the view.
        /// </summary>
        public RulerMarker()
            : this(null)
        {
        }

        public RulerMarker(RulerMarker linkedMarker)
            : this(linkedMarker, true, false)
        {
        }

        /// <param name="embed">The label sits on the ruler (as the scale numbers do), not beside it.</param>
        public RulerMarker(RulerMarker linkedMarker, bool stretchLine, bool embed)
        {
            this.LinkedMarker = linkedMarker;
            this.StretchLine = stretchLine;
            this.Embed = embed;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public RulerMarker LinkedMarker { get; private set; }
        public bool StretchLine { get; private set; }
        public bool Embed { get; private set; }

        public double Position
        {
            get { return position; }
            set { if (position != value) { position = value; OnPropertyChanged("Position"); } }
        }

        public string Text
        {
            get { return text; }
            set { if (text != value) { text = value; OnPropertyChanged("Text"); } }
        }

        public HorizontalAlignment TextAlignment
        {
            get { return textAlignment; }
            set { if (textAlignment != value) { textAlignment = value; OnPropertyChanged("TextAlignment"); } }
        }

        public Visibility LineVisibility
        {
            get { return lineVisibility; }
            set { if (lineVisibility != value) { lineVisibility = value; OnPropertyChanged("LineVisibility"); } }
        }

        public Color Background
        {
            get { return background; }
            set { if (background != value) { background = value; OnPropertyChanged("Background"); } }
        }

        public Color Foreground
        {
            get { return foreground; }
            set { if (foreground != value) { foreground = value; OnPropertyChanged("Foreground"); } }
        }

        private void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
