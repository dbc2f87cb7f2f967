using System.Xml.Linq;

namespace FirstFloor.XamlSpy.Platforms.Packaging {
    using Xaml;

    /// <summary>
    /// The out-of-browser app's window (the WindowSettings element); a size or place not given is
    /// null.
    /// </summary>
    public class WindowSettings {
        internal WindowSettings(XElement element) {
            Title = (string)element.Attribute("Title");
            Width = (double?)element.Attribute("Width");
            Height = (double?)element.Attribute("Height");
            Left = (double?)element.Attribute("Left");
            Top = (double?)element.Attribute("Top");
            WindowStartupLocation = element.GetEnumAttribute<WindowStartupLocation>("WindowStartupLocation");
            WindowStyle = element.GetEnumAttribute<WindowStyle>("WindowStyle");
        }

        public string Title { get; private set; }

        public double? Width { get; private set; }

        public double? Height { get; private set; }

        public double? Left { get; private set; }

        public double? Top { get; private set; }

        public WindowStartupLocation WindowStartupLocation { get; private set; }

        public WindowStyle WindowStyle { get; private set; }
    }
}
