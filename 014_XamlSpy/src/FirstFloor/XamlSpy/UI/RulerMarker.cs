/*
 * Keeps the state of one ruler marker as bindable data: its position, its label text with
 * alignment and visibility, its line visibility and its colours. Each settable property keeps a
 * backing field and raises PropertyChanged with its own name only when the new value differs, so
 * bindings refresh on real changes alone. The linked marker and the stretch and embed flags are
 * fixed by an internal constructor, so markers are created from within this assembly.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

namespace FirstFloor.XamlSpy.UI
{
    public class RulerMarker : INotifyPropertyChanged
    {
        double position;

        /// <summary>
        /// Starts with palette colours and centred, visible text; position stays 0, text null, and
        /// line visibility keeps the enum's zero value, Visible.
        /// </summary>
        internal RulerMarker(RulerMarker linkedMarker, bool stretchLine, bool embed)
        {
            this.LinkedMarker = linkedMarker;
            this.StretchLine = stretchLine;
            this.Embed = embed;

            Background = Palette.RulerMarkerBackground;
            Foreground = Palette.RulerMarkerForeground;
            TextAlignment = System.Windows.HorizontalAlignment.Center;
            TextVisibility = Visibility.Visible;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Each property passes its name as a literal string, so a renamed property needs its
        /// string changed too or bindings to it stop updating.
        /// </summary>
        private void RaisePropertyChanged(string p)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(p));
        }

        /// <summary>
        /// Set only in the constructor; the private setters are not called anywhere else in this
        /// class.
        /// </summary>
        public RulerMarker LinkedMarker { get; private set; }
        public bool StretchLine { get; private set; }
        public bool Embed { get; private set; }

        public double Position
        {
            get
            {
                return position;
            }
            set
            {
                // Exact double comparison: any difference, however small, raises an event, while
                // NaN never equals itself, so assigning NaN over NaN raises every time.
                if (position != value)
                {
                    position = value;
                    RaisePropertyChanged("Position");
                }
            }
        }

        string text;
        public string Text 
        { 
            get
            {
                return text;
            }
            set
            {
                // Strings compare by value, so an equal string raises nothing, but null and empty
                // count as different.
                if (text != value)
                {
                    text = value;
                    RaisePropertyChanged("Text");
                }
            }
        }

        HorizontalAlignment textAlignment;
        public HorizontalAlignment TextAlignment
        {
            get
            {
                return textAlignment;
            }
            set
            {
                if (textAlignment != value)
                {
                    textAlignment = value;
                    RaisePropertyChanged("TextAlignment");
                }
            }
        }

        Visibility textVisibility;
        public Visibility TextVisibility
        {
            get
            {
                return textVisibility;
            }
            set
            {
                if (textVisibility != value)
                {
                    textVisibility = value;
                    RaisePropertyChanged("TextVisibility");
                }
            }
        }

        Visibility lineVisibility;
        public Visibility LineVisibility
        {
            get
            {
                return lineVisibility;
            }
            set
            {
                if (lineVisibility != value)
                {
                    lineVisibility = value;
                    RaisePropertyChanged("LineVisibility");
                }
            }
        }

        Color background;
        public Color Background
        {
            get
            {
                return background;
            }
            set
            {
                if (background != value)
                {
                    background = value;
                    RaisePropertyChanged("Background");
                }
            }
        }

        Color foreground;
        public Color Foreground
        {
            get
            {
                return foreground;
            }
            set
            {
                if (foreground != value)
                {
                    foreground = value;
                    RaisePropertyChanged("Foreground");
                }
            }
        }
    }
}
