// Stand-in for FirstFloor.ModernUI (not available here): holds only what this code base calls,
// written from its callers. It keeps the app's appearance settings and raises PropertyChanged when
// one changes; the library's theme dictionaries are not rebuilt.
using System;
using System.Windows.Media;

namespace FirstFloor.ModernUI.Presentation
{
    /// <summary>
    /// The app-wide appearance: accent color, font size and theme.
    /// </summary>
    public class AppearanceManager : NotifyPropertyChanged
    {
        public static readonly Uri DarkThemeSource = new Uri("/FirstFloor.ModernUI;component/Themes/Dark.xaml", UriKind.Relative);
        public static readonly Uri LightThemeSource = new Uri("/FirstFloor.ModernUI;component/Themes/Light.xaml", UriKind.Relative);

        private static readonly AppearanceManager current = new AppearanceManager();

        private Color accentColor;
        private FontSize fontSize;
        private Uri themeSource = LightThemeSource;

        public static AppearanceManager Current
        {
            get { return current; }
        }

        public Color AccentColor
        {
            get { return this.accentColor; }
            set
            {
                if (this.accentColor != value)
                {
                    this.accentColor = value;
                    OnPropertyChanged("AccentColor");
                }
            }
        }

        public FontSize FontSize
        {
            get { return this.fontSize; }
            set
            {
                if (this.fontSize != value)
                {
                    this.fontSize = value;
                    OnPropertyChanged("FontSize");
                }
            }
        }

        public Uri ThemeSource
        {
            get { return this.themeSource; }
            set
            {
                if (this.themeSource != value)
                {
                    this.themeSource = value;
                    OnPropertyChanged("ThemeSource");
                }
            }
        }
    }
}
